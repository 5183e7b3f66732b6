/*
 * Base view model for editing a list of evaluations: each TEvaluation is wrapped in an editor view
 * model, kept in an observable collection, and exposed with add and remove commands and an
 * index-based selection. LoadEvaluations replaces the list from an array, ToEvaluationArray
 * rebuilds an array from the editors, and GetValidationError and GetCountSummary report on the
 * current editors. Derived classes supply the wrapping and may adjust new default evaluations.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvaluationViewModels
{
    abstract class EvaluationCollectionViewModelBase<TEvaluation, TEvaluationEditorViewModel> : ViewModelBase
        where TEvaluation : IEvaluation, new()
        where TEvaluationEditorViewModel : EvaluationViewModelBase<TEvaluation>
    {
        private readonly IEvaluationContext _evaluationContext;
        private TEvaluationEditorViewModel _selectedEvaluation;
        /// <summary>
        /// Protected so derived classes can reach the editors directly; Evaluations exposes it only
        /// as a plain sequence.
        /// </summary>
        protected readonly ObservableCollection<TEvaluationEditorViewModel> evaluations = new ObservableCollection<TEvaluationEditorViewModel>();
        private readonly RelayCommand _addEvaluationCommand;
        private readonly RelayCommand _removeEvaluationCommand;

        protected abstract TEvaluationEditorViewModel WrapEvaluation(TEvaluation evaluation);

        protected EvaluationCollectionViewModelBase(IEvaluationContext evaluationContext)
        {
            if (evaluationContext is null) throw new ArgumentNullException(nameof(evaluationContext));

            _evaluationContext = evaluationContext;

            _addEvaluationCommand = new RelayCommand(AddEvaluation);
            // Remove is enabled only while an editor is selected; SelectedEvaluationIndex
            // re-queries this after each selection change.
            _removeEvaluationCommand = new RelayCommand(RemoveEvaluation, HasSelectedEvaluation);
        }

        protected IEvaluationContext EvaluationContext => _evaluationContext;

        public IEnumerable<TEvaluationEditorViewModel> Evaluations => evaluations;

        public TEvaluationEditorViewModel SelectedEvaluation
        {
            get => _selectedEvaluation;
            // Assigning here raises no change notification and does not update the remove command;
            // SelectedEvaluationIndex does both.
            set => _selectedEvaluation = value;
        }

        public int SelectedEvaluationIndex
        {
            get => evaluations.IndexOf(SelectedEvaluation);
            set
            {
                // Any out-of-range index, such as -1 when the list is empty, clears the selection.
                SelectedEvaluation = value >= 0 && value < evaluations.Count ? evaluations[value] : null;
                RaisePropertyChanged(nameof(SelectedEvaluationIndex));
                RaisePropertyChanged(nameof(SelectedEvaluation));
                SelectedEvaluation?.RefreshState();
                _removeEvaluationCommand.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand AddEvaluationCommand => _addEvaluationCommand;

        public RelayCommand RemoveEvaluationCommand => _removeEvaluationCommand;

        public void SelectFirst()
        {
            SelectedEvaluationIndex = 0;
            var selectedEvaluation = SelectedEvaluation;
            if (selectedEvaluation is null) return;
            selectedEvaluation.RefreshState();
        }

        private bool HasSelectedEvaluation() => SelectedEvaluation != null;

        private void RemoveEvaluation()
        {
            var selectedIndex = SelectedEvaluationIndex;
            _ = evaluations.Remove(SelectedEvaluation);
            // Keeps the same position where possible: removing index 2 of three editors leaves
            // two, so index 1 is selected; removing the only editor gives -1 and clears the
            // selection.
            SelectedEvaluationIndex = selectedIndex >= evaluations.Count ? evaluations.Count - 1 : selectedIndex;
        }

        private void AddEvaluation()
        {
            // The new editor is appended and then selected.
            evaluations.Add(WrapEvaluation());
            SelectedEvaluationIndex = evaluations.Count - 1;
        }

        private TEvaluationEditorViewModel WrapEvaluation() => WrapEvaluation(CreateDefaultEvaluation());

        protected virtual TEvaluation CreateDefaultEvaluation()
        {
            var evaluation = new TEvaluation();
            string name = GetNewEvaluationName();
            evaluation.Name = name;
            return evaluation;
        }

        private string GetNewEvaluationName()
        {
            int count = 1;
            string name;
            // Tries numbered names from 1 upward until one is unused: with Evaluation_1 and
            // Evaluation_2 present the result is Evaluation_3, and after Evaluation_1 is removed
            // the next name is Evaluation_1 again.
            do
            {
                name = string.Format("Evaluation_{0}", count++);
            }
            while (evaluations.Any(e => e.Name == name));
            return name;
        }

        public string GetValidationError()
        {
            var evaluation = GetErrors();
            if (evaluation is null)
            {
                return null;
            }

            string name = GetEvaluationName(evaluation);

            // Only the first editor with errors is reported, and its Error text follows the header
            // line.
            return "Evaluation \"" + name + "\" is not valid:\r\n" + evaluation.Error;
        }

        private TEvaluationEditorViewModel GetErrors() => Evaluations.FirstOrDefault(evaluation => evaluation.HasErrors);

        private string GetEvaluationName(TEvaluationEditorViewModel evaluation)
        {
            if (!string.IsNullOrEmpty(evaluation.Name))
            {
                return evaluation.Name;
            }

            if (!string.IsNullOrEmpty(evaluation.Description))
            {
                return evaluation.Description;
            }

            // Falls back to the editor's 1-based position in the list.
            return (Array.IndexOf(Evaluations.ToArray(), evaluation) + 1).ToString();
        }

        public void LoadEvaluations(TEvaluation[] evaluations)
        {
            this.evaluations.Clear();
            // Cleared before the null check, so a null or empty array leaves an empty list with
            // nothing selected.
            SelectedEvaluation = default(TEvaluationEditorViewModel);

            if (evaluations is null || !evaluations.Any())
            {
                return;
            }

            foreach (var evaluation in evaluations)
            {
                this.evaluations.Add(WrapEvaluation(evaluation));
            }

            SelectedEvaluationIndex = 0;
        }

        /// <summary>
        /// Each editor builds a new evaluation from its current state.
        /// </summary>
        public TEvaluation[] ToEvaluationArray() => evaluations.Select(e => e.CreateEvaluation()).ToArray();

        public string GetCountSummary()
        {
            int count = Evaluations.Count();
            // For example, 1 gives "1 Evaluation", 3 gives "3 Evaluations", and 0 gives "(None)".
            return count > 0 ? string.Format("{0} Evaluation{1}", count, count > 1 ? "s" : string.Empty) : "(None)";
        }
    }
}
