using System;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;

namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// Makes no sense to have a non abstract implementation of this column so just derive from the 
    /// data and discard this class
    /// </summary>
    public abstract class MatrixFunctionColumnBase : MatrixColumn
    {
        private readonly MatrixFunction _func;

        /// <summary>
        /// The function is required; a null one throws at construction, so Func is never null.
        /// </summary>
        protected MatrixFunctionColumnBase(MatrixFunction func)
        {
            if (func == null)
                throw new ArgumentNullException("func");

            _func = func;
        }

        public string FlagLabel { get; set; }

        public NumericalFormatting Formatting { get; set; }

        public MatrixFunction Func
        {
            get { return _func; }
        }
    }
}
