/*
 * Edits one qualification reference: an Id plus a choice of matrix and container, taken from lists
 * built from the protocol context. Loading from a stored reference selects the matching matrix and
 * container and keeps the first entry when nothing matches. GetDataModel writes the current
 * choices back.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls
{
    internal class QualificationReferenceModel : ContextualModelBase<QualificationColumnReference>
    {
        public QualificationReferenceModel(IProtocolContext context) : base(context)
        {
            // Only matrices that pass IsEndpoint are offered, and the first one is selected by
            // default. An empty list leaves no selection and a null MatrixId.
            _matrices = GetSelectableMatrices(IsEndpoint).ToList();
            SelectedMatrix = _matrices.FirstOrDefault();

            // A null context returns here, before the container choices and CanSelectContainerId
            // are set.
            if(context == null)
            {
                return;
            }

            var containerIds = context.ContainerIds;
            _containerIds = containerIds == null ? new List<ISelectableValue<int>>() : containerIds.ToList();
            SelectedContainerId = _containerIds.FirstOrDefault();
            CanSelectContainerId = context.Measurements.UsePlexContainers;
        }

        public QualificationReferenceModel(QualificationColumnReference reference, IProtocolContext context) : this(context)
        {
            // An unknown MatrixId or container keeps the default first entry instead of clearing
            // the selection.
            SelectedMatrix = _matrices.FirstOrDefault(m => m.Value == reference.MatrixId) ?? SelectedMatrix;
            SelectedContainerId = _containerIds.FirstOrDefault(c => c.Value == reference.Container) ?? SelectedContainerId;
            Id = reference.Id;
        }

        public IEnumerable<ISelectableBase> Matrices => _matrices;

        /// <summary>
        /// Index form of the private selection for the view. Out-of-range values are ignored.
        /// </summary>
        public int SelectedMatrixIndex
        {
            get
            {
                return _matrices.IndexOf(SelectedMatrix);
            }
            
            set
            {
                if(value < 0 || value >= _matrices.Count)
                {
                    return;
                }
                                
                SelectedMatrix = _matrices[value];
                RaisePropertyChanged(nameof(SelectedMatrixIndex));
            }
        }

        private ISelectableValue SelectedMatrix { get; set; }

        private string MatrixId => SelectedMatrix?.Value;

        public IEnumerable<ISelectableBase> ContainerIds => _containerIds;

        public int SelectedContainerIdIndex
        {
            get
            {
                return _containerIds.IndexOf(SelectedContainerId);
            }
            set
            {
                if(value < 0 || value >= _containerIds.Count)
                {
                    return;
                }

                SelectedContainerId = _containerIds[value];
                RaisePropertyChanged(nameof(SelectedContainerIdIndex));
            }
        }

        private ISelectableValue<int> SelectedContainerId { get; set; }

        /// <summary>
        /// When no container is selected this is 0, which GetDataModel treats as unspecified.
        /// </summary>
        private int ContainerIndex => SelectedContainerId?.Value ?? 0;

        public bool CanSelectContainerId { get; }

        public string Id
        {
            get { return _id; }
            set
            {
                if(_id == value)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so primary matrices always qualify, and imported ones
        /// qualify only when their field type is Endpoint.
        /// </summary>
        private bool IsEndpoint(IMatrixFacade matrix) =>
            matrix.Type == MatrixType.Primary ||
            matrix.Type == MatrixType.Imported && matrix.FieldType == MatrixFieldType.Endpoint;

        /// <summary>
        /// The Id must pass the base class's IsValidVariable check. The matrix and container are
        /// not validated.
        /// </summary>
        public override ValidationResult Validate() =>
            IsValidVariable(Id)
                ? ValidationResult.Success()
                : ValidationResult.Failed("Please specify a valid reference name.", ErrorType.General);

        /// <summary>
        /// ContainerSpecified is true only for an index above 0, so container 0 is written as not
        /// specified.
        /// </summary>
        public override QualificationColumnReference GetDataModel() =>
            new QualificationColumnReference
            {
                Id = Id,
                MatrixId = MatrixId,
                ContainerSpecified = ContainerIndex > 0,
                Container = ContainerIndex
            };
        
        private string _id;
        private readonly List<ISelectableValue> _matrices;

        private readonly List<ISelectableValue<int>> _containerIds;
    }
}
