/*
 * Collects imported matrices into numeric and text container lists, grouped by a container index.
 * Each AddMatrix overload either appends a new container around the matrix or adds the matrix to
 * the container at that index.
 */
using NormeRex.Data.Pmc;
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public class ParsedData
    {
        private readonly List<Container<double>> _containers = new List<Container<double>>();
        private readonly List<Container<string>> _fieldContainers = new List<Container<string>>();

        public IReadOnlyList<Container<double>> Containers => _containers;
        public IReadOnlyList<Container<string>> FieldContainers => _fieldContainers;

        /// <summary>
        /// If the index is past the end, a new container is appended at position Count, not at
        /// zContainerIndex. With an empty list and index 2, the matrix lands in container 0.
        /// </summary>
        public void AddMatrix(IMatrix<double> matrix, int zContainerIndex = 0)
        {
            if (_containers.Count <= zContainerIndex)
            {
                _containers.Add(new Container<double>(matrix));
                return;
            }

            _containers[zContainerIndex].Add(matrix);
        }

        /// <summary>
        /// Same placement rule as the numeric overload, applied to the text (field) containers.
        /// </summary>
        public void AddMatrix(IMatrix<string> matrix, int zContainerIndex = 0)
        {
            if (_fieldContainers.Count <= zContainerIndex)
            {
                _fieldContainers.Add(new Container<string>(matrix));
                return;
            }

            _fieldContainers[zContainerIndex].Add(matrix);
        }
    }
}
