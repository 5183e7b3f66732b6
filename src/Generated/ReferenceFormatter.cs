/*
 * Formats numbers for column references using the numerical formatting of the matrix each
 * reference points to. At construction the references are matched to matrices by id, and only
 * non-default formattings are kept, in a list built once. Format then looks up a reference id in
 * that list and hands the value, the formatting and the current culture to DoubleFormatting. Ids
 * with no kept entry get DoubleFormatting's default matrix formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
namespace Generated
{
    internal class ReferenceFormatter : IValueFormatter
    {
        /// <summary>
        /// Holds one entry per reference whose matrix formatting differs from the holder default;
        /// it is fixed after construction.
        /// </summary>
        private readonly IReadOnlyList<ReferenceFormatting> referenceNumericalFormattings;

        private readonly IMatrixCollection matrixCollection;

        private readonly IEnumerable<QualificationColumnReference> references;

        public ReferenceFormatter(IMatrixCollection matrixCollection, IEnumerable<QualificationColumnReference> references)
        {
            IMatrixCollection collection = matrixCollection;
            
            // Checked before anything else because the formatting list built below walks this
            // collection.
            if (matrixCollection == null)
            {
                throw new ArgumentNullException("matrixCollection");
            }
            
            this.matrixCollection = collection;
            // A null reference set is treated as empty, which gives an empty formatting list.
            this.references = references ?? Enumerable.Empty<QualificationColumnReference>();
            // ToArray runs the lazy iterator now, so matrices added or changed later are not seen
            // by Format.
            referenceNumericalFormattings = CreateReferenceNumericalFormattings().ToArray();
        }

        private IReadOnlyList<ReferenceFormatting> ReferenceNumericalFormattings
        {
            get
            {
                return referenceNumericalFormattings; 
            }
        }
        
        private IMatrixCollection MatrixCollection
        {
            get
            {
                return matrixCollection; 
            }
        }
        
        private IEnumerable<QualificationColumnReference> References
        {
            get
            {
                return references; 
            }
        }

        public string Format(string id, double value)
        {
            MatrixNumericalFormatting formatting = GetNumericalFormatting(id);
            return DoubleFormatting.Format(value, formatting, CultureHolder.Culture);
        }
        
        private MatrixNumericalFormatting GetNumericalFormatting(string id)
        {
            // When several references share an id, the first one in reference order wins.
            ReferenceFormatting match = ReferenceNumericalFormattings.FirstOrDefault((candidate) => StringEqualityComparer.AreEqual(candidate.Id, id));
            MatrixNumericalFormatting formatting;
            
            if (match == null)
            {
                formatting = null;
            }
            else
            {
                formatting = match.NumericalFormatting;
            }
            
            // Covers both an unknown id and a kept entry with a null formatting.
            return formatting ?? DoubleFormatting.DefaultMatrixFormatting;
        }

        private IEnumerable<ReferenceFormatting> CreateReferenceNumericalFormattings()
        {
            foreach (var reference in References)
            {
                IMatrixCollection collection = MatrixCollection;
                // Matrices are matched by id with StringEqualityComparer; a reference that names
                // no matrix falls back to the holder default and is therefore skipped.
                IMatrixFacade matrix = collection.FirstOrDefault((candidate) => StringEqualityComparer.AreEqual(candidate.Id, reference.MatrixId));
                MatrixNumericalFormatting matrixFormatting;
                
                if (matrix == null)
                {
                    matrixFormatting = MatrixNumericalFormattingHolder.Value;
                }
                else
                {
                    matrixFormatting = matrix.NumericalFormatting;
                }
                
                MatrixNumericalFormatting numericalFormatting = matrixFormatting;
                // Default formattings are dropped. For example, a reference to a matrix with
                // default formatting produces no entry, so Format uses
                // DoubleFormatting.DefaultMatrixFormatting for that id.
                bool isDefault = MatrixNumericalFormattingComparer.AreEqual(numericalFormatting, MatrixNumericalFormattingHolder.Value);
                
                if (isDefault)
                {
                    continue;
                }
                
                string referenceId = reference.Id;
                ReferenceFormatting referenceFormatting = new ReferenceFormatting(referenceId, numericalFormatting);
                yield return referenceFormatting;
            }
        }

        /// <summary>
        /// Pairs a reference id with its matrix's formatting; it does not change once built.
        /// </summary>
        private class ReferenceFormatting
        {
            private readonly string id;
            
            private readonly MatrixNumericalFormatting numericalFormatting;
            
            public ReferenceFormatting(string id, MatrixNumericalFormatting numericalFormatting)
            {
                this.id = id;
                this.numericalFormatting = numericalFormatting;
            }
            
            public string Id
            {
                get
                {
                    return id; 
                }
            }
            
            public MatrixNumericalFormatting NumericalFormatting
            {
                get
                {
                    return numericalFormatting; 
                }
            }
        }
    }
}
