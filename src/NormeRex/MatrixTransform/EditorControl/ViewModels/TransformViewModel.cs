/*
 * Presents one transform in the editor, showing its display name, a 1-based position, an editable
 * description, one selector per input matrix and one view model per output matrix. The constructor
 * builds these children from the transform's matrix lists and subscribes to their change events.
 * The handlers look up the sender's list position and re-raise the change as
 * TransformSummaryInputChanged or TransformSummaryOutputChanged, carrying that index.
 * UpdateRelevanceMatrices pushes new candidate lists to the inputs by position, and DisposeExecute
 * unsubscribes and disposes every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Notifications;
using Transform = NormeRex.Data.Xml.Transform;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal class TransformViewModel : SourcedViewModelBase
    {
        private int _zIndex;
        private string _description;
        /// <summary>
        /// Order follows transform.Matrices.Input, so a selector's list position is its input index
        /// in events and its slot in relevantMatrices.
        /// </summary>
        private readonly List<MatrixSelectorViewModel> _transformInputs;
        private readonly List<TransformOutputViewModel> _transformOutputs;

        public TransformViewModel(
            IDependencyContainer container,
            Transform transform,
            IReadOnlyList<IReadOnlyList<OutputMatrix>> relevantMatrices,
            int zIndex,
            string description,
            bool isReadOnly) : base(container)
        {
            Name = TransformsInformation.DictionaryInfo[transform.ClassName].DisplayName;
            // The setter stores the zero-based value as given; only the getter adds one.
            Index = zIndex;
            _description = description;
            // The i-th input gets the i-th entry of relevantMatrices, and ElementAtOrDefault gives
            // null when that list is shorter. For example, three inputs with two lists leave the
            // third selector with null.
            _transformInputs = new List<MatrixSelectorViewModel>(transform.Matrices.Input.Select((m, i) =>
                new MatrixSelectorViewModel(Container, m.Id, relevantMatrices.ElementAtOrDefault(i), isReadOnly)));
            _transformOutputs = new List<TransformOutputViewModel>(transform.Matrices.Output.Select(m =>
                new TransformOutputViewModel(Container, m.Id, m.Name, isReadOnly)));
            foreach (var input in _transformInputs)
            {
                input.SelectedMatrixChanged += OnInputMatrixChanged;
            }
            foreach (var output in _transformOutputs)
            {
                output.OutputMatrixNameChanged += OnOutputMatrixNameChanged;
            }
            OpenHelpForTransform = new RelayCommand(ShowHelp);
        }

        public string Name { get; }

        public int Index
        {
            // Stored 0-based and shown 1-based, so setting Index to 3 makes the getter return 4.
            get => _zIndex + 1;
            set
            {
                if (_zIndex == value)
                {
                    return;
                }
                _zIndex = value;
                RaisePropertyChanged(() => Index);
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (_description == value)
                {
                    return;
                }
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public IEnumerable<MatrixSelectorViewModel> TransformInputs => _transformInputs;

        public IEnumerable<TransformOutputViewModel> TransformOutputs => _transformOutputs;

        public void UpdateRelevanceMatrices(IReadOnlyList<IReadOnlyList<OutputMatrix>> relevantMatrices)
        {
            // Only existing inputs are updated: extra entries in relevantMatrices are ignored, and
            // missing ones reach the selector as null.
            for (var i = 0; i < _transformInputs.Count; i++)
            {
                _transformInputs[i].UpdateAvailableMatrices(relevantMatrices.ElementAtOrDefault(i));
            }
        }

        private void OnInputMatrixChanged(object sender, EventArgs eventArgs)
        {
            var matrixSelectorViewModel = (MatrixSelectorViewModel) sender;
            // The sender's position in the list equals its input slot in the transform.
            var inputIndex = _transformInputs.IndexOf(matrixSelectorViewModel);
            RaiseTransformSummaryInputChanged(matrixSelectorViewModel.SelectedMatrix.Id, inputIndex);
        }

        private void OnOutputMatrixNameChanged(object sender, EventArgs eventArgs)
        {
            var transformOutputViewModel = (TransformOutputViewModel) sender;
            var outputIndex = _transformOutputs.IndexOf(transformOutputViewModel);
            RaiseTransformSummaryOutputChanged(transformOutputViewModel.Name, outputIndex);
        }

        public event EventHandler<TransformMatrixViewModelChangedEventArgs> TransformSummaryInputChanged;

        private void RaiseTransformSummaryInputChanged(string id, int inputIndex)
        {
            // An OutputIndex of -1 and a null name mark the output side as unused for an input
            // change.
            var e = new TransformMatrixViewModelChangedEventArgs(id, null, inputIndex, -1);
            TransformSummaryInputChanged?.Invoke(this, e);
        }

        public event EventHandler<TransformMatrixViewModelChangedEventArgs> TransformSummaryOutputChanged;

        private void RaiseTransformSummaryOutputChanged(string name, int outputIndex)
        {
            // The mirror of the input case: InputIndex is -1 and InputId is null.
            var e = new TransformMatrixViewModelChangedEventArgs(null, name, -1, outputIndex);
            TransformSummaryOutputChanged?.Invoke(this, e);
        }

        public RelayCommand OpenHelpForTransform { get; set; }

        private void ShowHelp()
        {
            // Stays empty if the lookup fails, so after the warning the hub is still asked to open
            // a topic, just with an empty one.
            string topic = "";

            try
            {
                // Makes the topic relative to the help folder by taking the URI's local path,
                // removing the folder prefix and trimming leading backslashes. For example, the
                // prefix followed by \Sub\Page.htm becomes Sub\Page.htm.
                topic = new Uri(TransformHelpHelper.GetHelpPath(Name)).LocalPath.Replace(
                    TransformHelpHelper.HelpFolderLocation, "").TrimStart('\\');
                // Only parentheses are percent-encoded, as %28 and %29; all other characters are
                // left as they are.
                topic = topic.Replace("(", "%28").Replace(")", "%29");
            }
            catch (Exception e)
            {
                var exceptionMessage = "Failed to retrieve help topic for " + Name + " transform.";
                Logger.Error(exceptionMessage, e);
                NotificationService.Show(exceptionMessage, "Help Topic", NotificationType.Warning);
            }

            Hub.RequestOpenHelpTopic(topic);
        }

        public override void SetIsReadOnly(bool isReadOnly)
        {
            //Nothing to do here.
        }

        protected override void DisposeExecute()
        {
            // Handlers are detached before each child is disposed, so no later event from a child
            // reaches this view model.
            foreach (var input in _transformInputs)
            {
                input.SelectedMatrixChanged -= OnInputMatrixChanged;
                input.Dispose();
            }
            foreach (var output in _transformOutputs)
            {
                output.OutputMatrixNameChanged -= OnOutputMatrixNameChanged;
                output.Dispose();
            }
        }
    }
}
