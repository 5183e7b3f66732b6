/*
 * An exception that records which kind of package it concerns, alongside the message and optional
 * inner exception.
 */
using System;

namespace NormeRex
{
    public class AssayPackageIOException : Exception
    {
        readonly string _packageType;
        /// <summary>
        /// Only an omitted argument yields "Protocol"; an explicit null is stored as null.
        /// </summary>
        public AssayPackageIOException(string message, string packageType = "Protocol", Exception innerException = null) : base(message, innerException)
        {
            _packageType = packageType;
        }
        public string PackageType => _packageType;
    }
}
