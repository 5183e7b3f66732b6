/*
 * Holds the editable cell parameters for one matrix and lets the user choose how its content is
 * arranged. Changing the selected arrangement asks the factory for new content, subscribes to its
 * collection changes and rebuilds the parameter list as the content parameters followed by the
 * name parameter. Export turns the current content back into a references object with the name
 * attached. Import reads such an object, switches to the matching arrangement first and then gives
 * out its references to the rebuilt parameters by position.
 */
namespace NormeRex.Desktop.Wizard.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BuildMetadata;

    using GalaSoft.MvvmLight;

    using NormeRex.Common;
    using NormeRex.Data;
    using NormeRex.Data.Xml;

    public partial class CellsMatrixViewModel : ObservableObject
    {
        private readonly Matrix _matrix;
        private readonly string _color;
        private CellsParameterViewModel[] _parameters;
        private int _arrangement;
        private readonly MatrixContentType[] _arrangements;
        private int _index;
        private MatrixContentViewModel _content;
        private readonly MatrixNameParameterViewModel _nameParameter;
        private readonly MatrixContentFactory _parametersBuilder;

        public CellsMatrixViewModel(SupportedMeasurements measurements, Matrix matrix, string color)
        {
            if (measurements == null)
            {
                throw new ArgumentNullException("measurements");
            }

            // Content for every arrangement comes from this factory, so the measurements are
            // checked before it is built.
            _parametersBuilder = new MatrixContentFactory(measurements);

            _matrix = matrix ?? throw new ArgumentNullException("matrix");
            _color = color;

            // Kept outside any content so it survives arrangement switches; OnContentChanged
            // appends it as the last parameter.
            _nameParameter = new MatrixNameParameterViewModel("Matrix Name");

           _arrangements = GetArrangements(matrix);

            // RecreateContent needs _arrangements and the factory to be set before it runs, and it
            // starts from the first arrangement.
            _index = 0;

            RecreateContent();
        }

        private Matrix Matrix => _matrix;

        public string Color => _color;

        public string DisplayName => Matrix.Name.GetValueOrDefault(Matrix.Id);

        public IEnumerable<CellsParameterViewModel> Parameters => _parameters;

        public int SelectedParameterIndex
        {
            get
            {
                return _arrangement;
            }

            set
            {
                Set(ref _arrangement, value);
            }
        }

        /// <summary>
        /// ElementAtOrDefault yields null instead of throwing when the index is outside the current
        /// parameter array.
        /// </summary>
        public CellsParameterViewModel SelectedParameter => _parameters.ElementAtOrDefault(SelectedParameterIndex);

        public IEnumerable<MatrixContentType> Arrangements => _arrangements;

        public int SelectedArrangementIndex
        {
            get
            {
                return _index;
            }

            set
            {
                // Returning early stops a re-selection of the same arrangement from discarding the
                // current content and its parameters.
                if (_index == value)
                {
                    return;
                }

                Set(ref _index, value);

                // Listeners get ArrangementChanging after the index has changed but while the old
                // Content is still in place, and ArrangementChanged once the new content and
                // parameters exist.
                OnArrangementChanging();

                RecreateContent();

                OnArrangementChanged();
            }
        }

        private MatrixContentType SelectedArrangement => _arrangements.ElementAtOrDefault(SelectedArrangementIndex);

        public MatrixContentViewModel Content
        {
            get
            {
                return _content;
            }

            private set
            {
                Set(ref _content, value);
            }
        }

        private MatrixNameParameterViewModel NameParameter => _nameParameter;

        private MatrixContentFactory ParametersBuilder => _parametersBuilder;

        public event Action ArrangementChanging;

        public event Action ArrangementChanged;

        private void RecreateContent()
        {
            Content = ParametersBuilder.Create(SelectedArrangement);

            // Later collection changes in the new content rebuild Parameters through this
            // callback, and the direct call below fills Parameters right away.
            Content.SubscribeToCollectionChanged(OnContentChanged);

            OnContentChanged();
        }

        private void OnContentChanged()
        {
            var parameters = Content.Parameters.Concat(NameParameter.AsArray());

            // Passing nameof(Parameters) raises the change notification for the public property
            // rather than for the backing field.
            Set(ref _parameters, parameters.ToArray(), nameof(Parameters));
        }

        private void OnArrangementChanging()
        {
            ArrangementChanging?.Invoke();
        }

        private void OnArrangementChanged()
        {
            ArrangementChanged?.Invoke();
        }

        public MatrixReferencesBase Export()
        {
            var references = Content.Export();

            // The content does not carry the name parameter, so its reference is added after
            // export.
            references.NameReference = NameParameter.Reference;

            return references;
        }

        public void Import(MatrixReferencesBase references)
        {
            var arrangement = GetArrangement(references, out var names);

            // Selecting the arrangement first recreates Content and _parameters, so the loop below
            // fills the parameters of the imported arrangement; if the index is already selected,
            // the existing parameters are reused.
            SelectedArrangementIndex = _arrangements.IndexOf(contentType => contentType == arrangement);

            for (var i = 0; i < _parameters.Length; i++)
            {
                var parameter = _parameters[i];

                // Positions missing from the map are reset to null. The name parameter sits last
                // in the array and is overwritten afterwards from NameReference. For grid
                // references, only position 0 receives DataReference.
                parameter.Reference = names.TryGetValue(i, out var name)
                    ? name
                    : null;
            }

            NameParameter.Reference = references.NameReference;
        }

        private MatrixContentType GetArrangement(MatrixReferencesBase references, out IReadOnlyDictionary<int, string> names)
        {
            var gridReferences = references as GridMatrixReferences;

            if (gridReferences != null)
            {
                return GetArrangement(gridReferences, out names);
            }

            var rowsReferences = references as RowsMatrixReferences;

            if (rowsReferences != null)
            {
                return GetArrangement(rowsReferences, out names);
            }

            var columnsReferences = references as ColumnsMatrixReferences;

            if (columnsReferences != null)
            {
                return GetArrangement(columnsReferences, out names);
            }

            var positionsReferences = references as PositionsMatrixReferences;

            if (positionsReferences != null)
            {
                return GetArrangement(positionsReferences, out names);
            }

            // Types are tried in the order grid, rows, columns, positions, and any other subtype
            // ends here.
            throw new NotSupportedException(string.Format("The {0} references are not supported.", references.GetType()));
        }

        private MatrixContentType GetArrangement(GridMatrixReferences references, out IReadOnlyDictionary<int, string> names)
        {
            // A grid has a single data reference, mapped to position 0.
            names = new Dictionary<int, string> { { 0, references.DataReference } };

            return MatrixContentType.Grid;
        }

        private MatrixContentType GetArrangement(RowsMatrixReferences references, out IReadOnlyDictionary<int, string> names)
        {
            // ToDictionary throws ArgumentException if two rows share an Index.
            names = references.Rows.ToDictionary(r => r.Index, r => r.Reference);

            return MatrixContentType.Rows;
        }

        private MatrixContentType GetArrangement(ColumnsMatrixReferences references, out IReadOnlyDictionary<int, string> names)
        {
            names = references.Columns.ToDictionary(r => r.Index, r => r.Reference);

            return MatrixContentType.Columns;
        }

        private MatrixContentType GetArrangement(PositionsMatrixReferences references, out IReadOnlyDictionary<int, string> names)
        {
            names = references.Positions.ToDictionary(r => r.Index, r => r.Reference);

            return MatrixContentType.Positions;
        }
    }
}
