using System;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods
{
    /// <summary>
    /// Object that represents import results.
    /// </summary>
    /// <typeparam name="T">Type of NormeRex object (e.g. Item).</typeparam>
    public class CustomImportMessageResult<T> : ImportResult<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:CustomImportMessageResult`1"/> class.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        public CustomImportMessageResult(string errorMessage) : base(errorMessage, ImportMethod.Custom) { }
    }
}
