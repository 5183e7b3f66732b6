/*
 * An exception type for an undefined matrix. It offers the standard constructor set, including the
 * serialization constructor, each forwarding to the base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.Analysis.Expressions
  {
   [Serializable]
   internal class UndefinedMatrixException : Exception
     {
      public UndefinedMatrixException()
        {
        }

      public UndefinedMatrixException(string message) : base(message)
        {
        }

      public UndefinedMatrixException(string message, Exception innerException) : base(message, innerException)
        {
        }

      /// <summary>
      /// Used when the exception is deserialized, restoring its state from the serialization data.
      /// </summary>
      protected UndefinedMatrixException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
     }
  }
