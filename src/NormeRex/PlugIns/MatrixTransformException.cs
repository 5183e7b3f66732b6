/*
 * Matrix transform failure, with an optional inner exception.
 */
using System;

namespace NormeRex.PlugIns
{
    [Serializable]
    public class MatrixTransformException : Exception
    {
        public MatrixTransformException(string message, Exception innerExeption = null) : base(message, innerExeption)
        {
        }
    }
}
