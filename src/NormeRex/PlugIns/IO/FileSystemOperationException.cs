/*
 * Exception thrown by the copy helpers when a source file is missing or a target already exists.
 */
using System;

namespace NormeRex.PlugIns.IO

{
    public class FileSystemOperationException : Exception
    {
        public FileSystemOperationException (string message) : base(message) { }
        public FileSystemOperationException (string message, Exception innerException) : base(message, innerException) { }

    }
}
