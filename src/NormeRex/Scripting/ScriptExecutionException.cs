/*
 * Exception used when a failure has to travel in a serializable form; only a message is carried.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.Scripting
{
    [Serializable]
    public class ScriptExecutionException : Exception
    {
         /// <summary>
         /// Deserialization constructor needed so the exception can be rebuilt after crossing a
         /// serialization boundary.
         /// </summary>
         public ScriptExecutionException(SerializationInfo info, StreamingContext context) : base(info, context)
         {

         }

         public ScriptExecutionException(string message) : base(message)
         {

         }

         public ScriptExecutionException()
         {
         }
    }
}
