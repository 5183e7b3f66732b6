/*
 * Builds a matrix definition in two steps: a subclass creates the raw Matrix, then the base sets
 * its id, name and axes from the subclass's configured values. Every step works on the single
 * _matrix field, so CreateMatrix must run before ApplyRootProperties. The name falls back from the
 * configured name to the matrix's existing name and then to the id. Axes already on the created
 * matrix are reused by position, and missing ones are generated.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assays
{
    abstract internal class MatrixDefinitionBuilder
    {
        private readonly MatrixCollection _collection;
        private Matrix _matrix;

        protected abstract string MatrixId { get; }
        protected abstract string ConfiguredName { get; }
        protected abstract string ConfiguredUnits { get; }
        protected abstract Matrix CreateMatrix();

        protected MatrixDefinitionBuilder(MatrixCollection collection) => _collection =
            collection ?? throw new ArgumentNullException(nameof(collection));

        protected MatrixCollection Collection => _collection;
        private Matrix Matrix { get => _matrix; set => _matrix = value; }

        protected Matrix BuildMatrix()
        {
            Matrix = CreateMatrix();
            ApplyRootProperties();

            return Matrix;
        }

        protected MatrixSettings LoadSettings() => Collection.GetSettings(MatrixId);

        private void ApplyRootProperties()
        {
            Matrix.Id = MatrixId;
            Matrix.Name = ApplyName();
            // CreateAxes is lazy, and ToArray runs it before the assignment, so GetXAxis and
            // GetYAxis still read the axes the created matrix came with.
            Matrix.Axes = CreateAxes().ToArray();
        }

        private string ApplyName()
        {
            // Example: a ConfiguredName of "  " becomes null, so the matrix keeps its own name, or
            // takes MatrixId if it has none.
            var name = NullIfBlank(ConfiguredName);

            if(name == null)
            {
                name = Matrix.Name ?? MatrixId;
            }

            return name;
        }

        protected string NullIfBlank(string matrixTitle)
        {
            if (!string.IsNullOrWhiteSpace(matrixTitle))
            {
                return matrixTitle;
            }
            else
            {
                return null;
            }
        }

        private IEnumerable<MatrixAxis> CreateAxes()
        {
            // Only the two 2D types and Vector get an X axis; every type gets a Y axis.
            switch(Matrix.Type)
            {
                case MatrixType.Cojoined2DMatrix:
                case MatrixType.Independent2DMatrix:
                case MatrixType.Vector:
                    yield return GetXAxis();
                    break;
            }

            yield return GetYAxis();
        }

        private MatrixAxis GetXAxis() => Matrix.Axes?.ElementAtOrDefault(0) ?? CreateXAxis();

        private MatrixAxis CreateXAxis() => new()
        {
            Name = Matrix.XAxisTitle.GetValueOrDefault(Matrix.GenerateXAxisName()),
            Type = Matrix.XAxisType,
            TypeSpecified = true,
            Units = ConfiguredUnits
            ?? Matrix.XAxisUnits
            ?? Matrix.GenerateXAxisUnits(),
        };

        private MatrixAxis GetYAxis() => Matrix.Axes?.ElementAtOrDefault(1) ?? CreateYAxis();

        /// <summary>
        /// ApplyName has already run, so Matrix.Name here holds the resolved name rather than the
        /// created one.
        /// </summary>
        private MatrixAxis CreateYAxis() => new()
        {
            Name = Matrix.YAxisTitle
            ?? NullIfBlank(ConfiguredName)
            ?? Matrix.Name
            ?? Matrix.GenerateYAxisName(),
        };
    }
}
