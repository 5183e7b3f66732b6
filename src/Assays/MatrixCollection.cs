/*
 * Keeps every registered matrix facade in one map keyed by ID and also sorts each into typed lists
 * that callers read directly. Register is the only way in: it rejects a repeated ID, files the
 * matrix under its ID, appends it to the raw list when it is raw and to either the field or the
 * numeric list, then hands the matrix a back reference to this collection. A raw matrix therefore
 * sits in two lists, and GetIndex reports its position only within its field or numeric list.
 * Per-matrix settings live in a separate map that is filled at construction and grows on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Assays
{
    /// <summary>
    /// Matrix collection contains all raw, cbd and field matrices.
    /// </summary>
    internal class MatrixCollection : MarshalByRefObject, IMatrixCollection, IEnumerable<IMatrixFacade>
    {
        /// <summary>
        /// Single owner of registered matrices keyed by ID; Count, Contains, the indexers and
        /// enumeration all read it, so each matrix counts once even when it also sits in two lists.
        /// </summary>
        private readonly Dictionary<string, MatrixFacade> dictionary = new Dictionary<string, MatrixFacade>();
        private readonly Dictionary<string, MatrixSettings> settings;

        /// <summary>
        /// Subset lists kept in registration order; raw overlaps the other two, while field and cbd
        /// never share a matrix.
        /// </summary>
        private readonly List<IMatrixFacade> raw = new List<IMatrixFacade>();
        private readonly List<IMatrixFacade> cbd = new List<IMatrixFacade>();
        private readonly List<IMatrixFacade> field = new List<IMatrixFacade>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MatrixCollection"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public MatrixCollection(MatrixSettings[] settings)
        {
            // A null array is treated as empty; ToDictionary throws an ArgumentException if two
            // settings share an Id, and an ArgumentNullException on a null Id.
            this.settings = (settings ?? Array.Empty<MatrixSettings>()).ToDictionary(i => i.Id);
        }

        /// <summary>
        /// Gets the dictionary.
        /// </summary>
        /// <value>
        /// The dictionary.
        /// </value>
        private Dictionary<string, MatrixFacade> Dictionary => this.dictionary;

        /// <summary>
        /// Gets the raw matrices.
        /// </summary>
        /// <value>
        /// The raw list.
        /// </value>
        public IReadOnlyList<IMatrixFacade> RawMatrices => this.raw;

        /// <summary>
        /// Gets the cbd matrices.
        /// </summary>
        /// <value>
        /// The cbd list.
        /// </value>
        public IReadOnlyList<IMatrixFacade> Numeric => this.cbd;

        /// <summary>
        /// Gets the field matrices.
        /// </summary>
        /// <value>
        /// The field list.
        /// </value>
        public IReadOnlyList<IMatrixFacade> Field => this.field;

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        private Dictionary<string, MatrixSettings> Settings => this.settings;

        /// <summary>
        /// Gets the <see cref="IMatrixFacade" /> with the specified matrix identifier.
        /// </summary>
        /// <value>
        /// The <see cref="IMatrixFacade" />.
        /// </value>
        /// <param name="matrixId">The matrix identifier.</param>
        /// <returns>IMatrixFacade.</returns>
        IMatrixFacade IMatrixCollection.this[string matrixId]
        {
            get
            {
                // Unlike the public indexer, a missing ID here surfaces as the dictionary's
                // KeyNotFoundException.
                return this.Dictionary[matrixId];
            }
        }

        /// <summary>
        /// Gets the <see cref="MatrixFacade" /> with the specified matrix identifier.
        /// </summary>
        /// <value>
        /// The <see cref="MatrixFacade" />.
        /// </value>
        /// <param name="matrixId">The matrix identifier.</param>
        /// <returns>Matrix.</returns>
        /// <exception cref="ArgumentException">The collection does not contain a matrix '{matrixId}'.</exception>
        public MatrixFacade this[string matrixId] =>
            this.Dictionary.ContainsKey(matrixId) ? this.Dictionary[matrixId] :
            throw new ArgumentException($"The collection does not contain a matrix '{matrixId}'.");

        /// <summary>
        /// Gets the matrix settings.
        /// </summary>
        /// <param name="matrixId">The matrix ID.</param>
        /// <returns>MatrixSettings.</returns>
        public MatrixSettings GetSettings(string matrixId)
        {
            // Missing settings are created with only the Id set and stored, so later calls return
            // the same instance and changes made to it persist.
            if (!this.Settings.ContainsKey(matrixId))
            {
                this.Settings[matrixId] = new MatrixSettings { Id = matrixId };
            }

            return this.Settings[matrixId];
        }

        /// <summary>
        /// Registers the specified matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <exception cref="InvalidOperationException">Matrix with the same ID {matrix.Id} already exists.</exception>
        public void Register(MatrixFacade matrix)
        {
            // The duplicate check comes before any change, so a rejected matrix leaves the map and
            // all lists untouched.
            if (this.Contains(matrix.Id))
            {
                throw new InvalidOperationException($"A matrix with the same ID {matrix.Id} already exists.");
            }

            this.Dictionary[matrix.Id] = matrix;
            this.Add(matrix);

            // The back reference is set last, once the matrix is already reachable by ID and
            // present in its lists.
            matrix.SetCollection(this);
        }

        /// <summary>
        /// Adds the specified matrix to the array list corresponding to its type.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        private void Add(IMatrixFacade matrix)
        {
            // Raw is a flag separate from the type, so a raw matrix is added here and again below;
            // for example, registering raw numeric A and then non-raw numeric B gives raw=[A] and
            // cbd=[A,B].
            if (matrix.IsRaw)
            {
                this.raw.Add(matrix);
            }

            this.ByType(matrix).Add(matrix);
        }

        /// <summary>
        /// Returns the correct array list depending on the matrix type.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <returns>Returns the correct array list depending on the matrix type.</returns>
        private List<IMatrixFacade> ByType(IMatrixFacade matrix)
        {
            // Every type other than Field falls into the numeric list.
            return matrix.Type == MatrixType.Field ? this.field : this.cbd;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<IMatrixFacade> GetEnumerator() => ((IEnumerable<IMatrixFacade>)Dictionary.Values).GetEnumerator();

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Gets the number of matrices.
        /// </summary>
        /// <value>
        /// The number of matrices.
        /// </value>
        public int Count => this.Dictionary.Count;

        /// <summary>
        /// Determines whether the collection contains a matrix with the specified id.
        /// </summary>
        /// <param name="matrixId">Matrix identifier.</param>
        /// <returns><c>true</c> if the collection contains a matrix with the specified id; otherwise, <c>false</c>.</returns>
        public bool Contains(string matrixId) => Dictionary.ContainsKey(matrixId);

        /// <summary>
        /// Tries to get a matrix with the specified identifier.
        /// </summary>
        /// <param name="matrixId">The matrix identifier.</param>
        /// <param name="value">The requested matrix.</param>
        /// <returns>Boolean value indicating the success.</returns>
        public bool TryGetValue(string matrixId, out IMatrixFacade value)
        {
            // On a miss the out value is null and false is returned.
            bool found = Dictionary.TryGetValue(matrixId, out MatrixFacade matrix);
            value = matrix;
            return found;
        }

        /// <summary>
        /// Gets the index of the matrix in the list of its type.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <returns>System.Int32.</returns>
        public int GetIndex(IMatrixFacade matrix)
        {
            // The index is within the field or numeric list, never the raw one; with cbd=[A,B]
            // above, GetIndex(B) is 1, and -1 means the matrix is not in that list.
            return ByType(matrix).IndexOf(matrix);
        }

        /// <summary>
        /// Builds the supported measurements from this matrix collection.
        /// </summary>
        /// <param name="raw">The base measurements.</param>
        /// <returns>Supported measurements with extensions.</returns>
        public SupportedMeasurements BuildExtended(SupportedMeasurements raw)
        {
            // Definitions are ordered numeric first, then field; raw matrices appear through their
            // type list rather than from the raw list, and width, height and the two flags are
            // copied unchanged from the given measurements.
            return new SupportedMeasurements(
                this.Numeric.Select(i => i.GetDefinition())
                .Concat(this.Field.Select(i => i.GetDefinition())).ToArray(),
                raw.Width, raw.Height, raw.UsePlexContainers, raw.IsRack
            );
        }
    }
}
