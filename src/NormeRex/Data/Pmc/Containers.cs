/*
 * Holds matrix data as a list of containers, each of which is a list of matrices with one shared
 * set of names. Construction first runs Validate, which requires at least one container, the same
 * number of matrices in each, at least one matrix, equal position counts within each container and
 * the same sequence of matrix data types as container 0. It then builds the matrix names from the
 * custom names, filling gaps with defaults. FieldContainers holds string matrices and adds an
 * emptiness check. Containers<T> also restricts T to a fixed set of numeric types. Each DeepClone
 * rebuilds through the constructors, so the clone is validated again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Pmc
{
    [Serializable]
    public abstract class ContainersBase<T> : List<Container<T>>, IContainers
    {
        protected ContainersBase(IEnumerable<Container<T>> containers, IEnumerable<string> namesOfMatrices = null) : base(containers)
        {
            // Must run before the names are built, because CreateMatrixNames reads this[0] and
            // would fail on an empty list.
            Validate(this);

            this.CustomMatrixNames = namesOfMatrices?.ToArray() ?? Array.Empty<string>();

            // ToList forces the lazy iterator now, so NamesOfMatrices is a fixed snapshot taken
            // after validation.
            this.NamesOfMatrices = CreateMatrixNames(this.CustomMatrixNames).ToList();
        }

        protected ContainersBase(Container<T> container, IEnumerable<string> namesOfMatrices = null) : this(new[] { container }, namesOfMatrices)
        {
        }

        public int NumContainers => this.Count;

        /// <summary>
        /// Validation guarantees at least one container and the same matrix count in each, so the
        /// first container is enough.
        /// </summary>
        public int NumMatrices => this[0].Count;

        /// <summary>
        /// Reads only the first matrix of the first container.
        /// </summary>
        public int NumPositions => this[0][0].NumPositions;

        public List<string> NamesOfMatrices { get; }

        /// <summary>
        /// Keeps the names exactly as passed, or an empty array, while NamesOfMatrices also holds
        /// the generated defaults.
        /// </summary>
        public IReadOnlyList<string> CustomMatrixNames { get; }

        IContainer IContainers.this[int zContainerIndex] => this[zContainerIndex];

        /// <summary>
        /// Uses custom names by position and fills the rest with defaults. With three matrices and
        /// custom names ["A"] the result is A, Raw2, Raw3. With a single matrix the default is just
        /// "Raw", because the format holds no placeholder.
        /// </summary>
        private IEnumerable<string> CreateMatrixNames(IReadOnlyList<string> customMatrixNames)
        {
            int matrixCount = this[0].Count;
            string defaultFormat = matrixCount > 1 ? "{0}" : "";

            string defaultName = $"Raw{defaultFormat}";

            for (int mIndex = 0; mIndex < matrixCount; mIndex++)
            {
                // ElementAtOrDefault yields null past the end of the custom list, and a null entry
                // in it also falls back to the default.
                var name = customMatrixNames.ElementAtOrDefault(mIndex) ?? string.Format(defaultName, mIndex + 1);
                yield return name;
            }
        }

        public static void Validate(ContainersBase<T> containers)
        {
            if (containers.Count < 1)
            {
                throw new ArgumentException("At least one container must be present.");
            }

            // A single distinct value means every container has the same matrix count.
            var numMatricesInWells = containers.Select(c => c.Count).Distinct().ToArray();

            if (numMatricesInWells.Length != 1)
            {
                throw new ArgumentException("All containers must have the same number of matrices.");
            }
            if(numMatricesInWells[0] < 1)
            {
                throw new ArgumentException("All containers must contain at least one matrix.");
            }

            // Container 0 sets the reference type order that later containers must match element
            // by element.
            var matrixTypes = containers[0].Select(m => m.DataType).ToArray();
            for (int c = 0; c < containers.Count; c++)
            {
                var matricesInWells = containers[c];

                // Check if the matrices have the same number of positions.
                if (matricesInWells.Select(m => m.NumPositions).Distinct().Count() != 1)
                {
                    throw new ArgumentException(
                        $"All matrices must have the same number of positions. This is not the case in container index [{c}].");
                }

                // Check if the matrices in every container have the same type
                if (c > 0)
                {
                    var typesInWells = matricesInWells.Select(m => m.DataType);

                    if (!matrixTypes.SequenceEqual(typesInWells))
                    {
                        throw new ArgumentException(
                            $"The matrix types in container index [{c}] do not match container index [0].");
                    }
                }
            }
        }
    }

    [Serializable]
    public class FieldContainers : ContainersBase<string>
    {
        public FieldContainers(IEnumerable<Container<string>> containers, IEnumerable<string> namesOfMatrices = null) : base(containers, namesOfMatrices)
        {
        }

        public FieldContainers(Container<string> container, IEnumerable<string> namesOfMatrices = null) : base(container, namesOfMatrices)
        {
        }

        /// <summary>
        /// Returns true as soon as a container has no matrix at this index. Returns false only when
        /// it finds a point that has a value that is neither null nor an empty string. A matrix
        /// made only of empty strings counts as empty.
        /// </summary>
        public bool IsMatrixEmpty(int zMatrixIndex)
        {
            foreach (var container in this)
            {
                if (container.Count <= zMatrixIndex)
                {
                    return true;
                }

                foreach (var wPos in container[zMatrixIndex].ToPositionsOfFields())
                {
                    if (wPos.HasPoints)
                    {
                        foreach (var wPoint in wPos)
                        {
                            if (wPoint.HasValue)
                            {
                                if (!string.IsNullOrEmpty(wPoint.Value))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Passes the full NamesOfMatrices, including generated defaults, as custom names, so the
        /// clone's CustomMatrixNames equals the original's full name list.
        /// </summary>
        public FieldContainers DeepClone() => new FieldContainers(this.Select(c => c.DeepClone()), this.NamesOfMatrices.Select(name => name).ToList());
    }

    [Serializable]
    public class Container<T> : List<IMatrix<T>>, IContainer<T>
    {
        public Container(IEnumerable<IMatrix<T>> matrices)
        {
            foreach (var matrix in matrices)
            {
                this.Add(matrix);
            }
        }

        public Container(IMatrix<T> matrix)
        {
            this.Add(matrix);
        }

        /// <summary>
        /// Each matrix is copied through CloneMatrix, so the new container shares no matrix
        /// instances with this one.
        /// </summary>
        public Container<T> DeepClone() => new Container<T>(this.Select(c => c.CloneMatrix<IMatrix<T>, T>()));

        IMatrix IContainer.this[int zMatrixIndex] => this[zMatrixIndex];
    }

    [Serializable]
    public class Containers<T> : ContainersBase<T>
    {
        public Containers(IEnumerable<Container<T>> containers, IEnumerable<string> namesOfMatrices = null) : base(containers, namesOfMatrices)
        {
            // Runs after the base constructor, so structural validation errors are thrown before a
            // non-numeric type is rejected.
            ValidateParameterType();
        }
        public Containers(Container<T> container, IEnumerable<string> namesOfMatrices = null) : base(container, namesOfMatrices)
        {
            ValidateParameterType();
        }

        /// <summary>
        /// Accepts only the built-in integer types, float, double and decimal. Types such as char,
        /// bool or string throw.
        /// </summary>
        private static void ValidateParameterType()
        {
            Type parameterType = typeof(T);

            if (parameterType == typeof(sbyte))
                return;

            if (parameterType == typeof(byte))
                return;

            if (parameterType == typeof(int))
                return;

            if (parameterType == typeof(float))
                return;

            if (parameterType == typeof(double))
                return;

            if (parameterType == typeof(decimal))
                return;

            if (parameterType == typeof(short))
                return;

            if (parameterType == typeof(long))
                return;

            if (parameterType == typeof(ulong))
                return;

            if (parameterType == typeof(uint))
                return;

            if (parameterType == typeof(ushort))
                return;

            throw new ArgumentException(
                "Parameter type must be numeric");
        }

        /// <summary>
        /// Passes the full NamesOfMatrices, including defaults, as the clone's custom names.
        /// </summary>
        public Containers<T> DeepClone() => new Containers<T>(this.Select(c => c.DeepClone()), this.NamesOfMatrices.Select(name => name).ToList());
    }
}
