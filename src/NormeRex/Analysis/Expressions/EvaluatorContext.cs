/*
 * Holds mutable state for an expression evaluation: three indices, a numeric-field flag, a current
 * XML document, and case-insensitive name lookups for scalar values, numeric sequences and named
 * XML documents.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace NormeRex.Analysis.Expressions
{
    public class EvaluatorContext
    {
        private int mContainerIndex;
        private int mMatrixIndex;
        private int mPositionIndex;
        private bool mIsFieldNumeric;
        private XDocument mXml;

        /// <summary>
        /// Keys compare with OrdinalIgnoreCase, so "Rate" and "RATE" address the same entry. Adding
        /// both with Add throws, while the indexer overwrites the existing entry.
        /// </summary>
        private readonly Dictionary<string, double> mScalars = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, IEnumerable<double>> mVectors = new Dictionary<string, IEnumerable<double>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, XDocument> mXmls = new Dictionary<string, XDocument>(StringComparer.OrdinalIgnoreCase);

        public int UContainerIndex
        {
            get => mContainerIndex;
            set => mContainerIndex = value;
        }

        public int UMatrixIndex
        {
            get => mMatrixIndex;
            set => mMatrixIndex = value;
        }

        public int UPositionIndex
        {
            get => mPositionIndex;
            set => mPositionIndex = value;
        }

        public bool IsFieldNumeric
        {
            get => mIsFieldNumeric;
            set => mIsFieldNumeric = value;
        }

        /// <summary>
        /// Exposed directly without copying, so callers fill and clear the shared dictionaries in
        /// place.
        /// </summary>
        public Dictionary<string, double> Scalars => mScalars;
        public Dictionary<string, IEnumerable<double>> Vectors => mVectors;

        public XDocument Xml
        {
            get => mXml;
            set => mXml = value;
        }

        public Dictionary<string, XDocument> Xmls => mXmls;
    }
}
