namespace NormeRex.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;

    /// <summary>
    /// Holds helper methods for generating a Matrix1D. 
    /// </summary>
    public static class FieldDataHelper
    {
        public static Position1D<string> GenerateFieldDataPosition(NormeRex.Data.Xml.Matrix matrix)
        {
            // Uses the default value that matches the matrix field type.
            return GenerateFieldDataPosition(matrix.GetFieldDataDefaultValue());
        }

        /// <summary>
        /// Returns a default initialized Position1D. 
        /// </summary>
        public static Position1D<string> GenerateFieldDataPosition(string fieldDefaultValue)
        {
            return new Position1D<string>(fieldDefaultValue);
        }

        public static IMatrix<string> GenerateFieldDataMatrix(int count, NormeRex.Data.Xml.Matrix matrix)
        {
            return GenerateFieldDataMatrix(count, matrix.GetFieldDataDefaultValue());
        }


        /// <summary>
        /// Initializes a Matrix1D, used for storing field input data, with a default
        /// set of empty field strings.
        /// </summary>
        /// <param name="count">How much empty field strings to generate</param>
        /// <param name="fieldDefaultValue">The value each generated field string is initialized with</param>
        /// <returns>A matrix of field input data initialized with <paramref name="count"/> empty space
        /// field strings</returns>
        public static Matrix1D<string> GenerateFieldDataMatrix(int count, string fieldDefaultValue = "")
        {
            // A count of zero gives an empty matrix.
            IEnumerable<string> defaultFieldValues = Enumerable.Repeat(fieldDefaultValue, count);

            return new Matrix1D<string>(defaultFieldValues.Select(x => new Position1D<string>(x)));
        }
        
        /// <summary>
        /// Initializes a collection of Matrix1Ds, used to storing field input data, with a default
        /// set of empty field strings
        /// </summary>
        /// <param name="fieldMatrices">The field set of matrices that will define the dimensions</param>
        /// <param name="positionCount">How much empty field strings each matrix will contain</param>
        /// <returns>An IEnumerable of Matrix1D containing empty space fields for field input</returns>
        public static IEnumerable<IMatrix<string>> GenerateFieldDataMatrices(
            Matrix[] fieldMatrices, int positionCount)
        {
            var matrices = new List<IMatrix<string>>();

            // One matrix per field definition, in the same order, so later index-based lookups
            // line up.
            foreach (var fm in fieldMatrices)
            {
                matrices.Add(GenerateFieldDataMatrix(positionCount, fm));
            }

            // Wrapped in a Container so callers can pass it straight to a Container constructor.
            return new Container<string>(matrices);
        }

        /// <summary>
        /// Initializes a collection of Matrix1Ds where each item is initialized to set of empty field 
        /// strings.
        /// </summary>
        /// <param name="fieldMatrices">The kind of default matrices to generate</param>
        /// <param name="positionCount">How much empty field strings to inititalize all matrices on all plates with</param>
        /// <param name="containersNumber">The total plates on the plate set to contain the induvidual matrices</param>
        /// <returns>A collection of containers that contain collections of Matrix1D filled with empty 
        /// space field strings</returns>
        public static FieldContainers GenerateFieldDataContainers(
            Matrix[] fieldMatrices, int positionCount, int containersNumber)
        {
            var containers = new List<Container<string>>();

            // Each plate gets its own Container instance.
            containers.AddRange(Enumerable.Range(0, containersNumber).Select(_ =>
                new Container<string>(GenerateFieldDataMatrices(fieldMatrices, positionCount))));

            // Each matrix is labelled with its Name, or its Id when the Name is null or empty.
            var fieldMatrixNames = fieldMatrices.Select(
                fm => string.IsNullOrEmpty(fm.Name) ? fm.Id : fm.Name).ToList();

            return new FieldContainers(containers, fieldMatrixNames);
        }
    }
}
