/*
 * Edits a qualification column: its target type, a list of reference models and a list of rule
 * models, with commands to add and remove entries. Loading builds one child model per stored
 * reference and rule, each subscribed with this column as its observer. GetDataModel turns the
 * lists back into a new QualificationColumn. Every list change is forwarded to this column's own
 * observer through RaiseUpdated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls
{
    internal class QualificationColumnModel : ColumnModelBase<QualificationColumn>, IDataObserver
    {
        public QualificationColumnModel(IProtocolContext context) : base(context)
        {
            // Fills the selectable target types with every value of the enum in declaration order,
            // so an index from the view maps straight to an enum value.
            _targetTypes.AddRange(Enum.GetValues(typeof(QualificationTargetType)).OfType<QualificationTargetType>());
            // Reads Measurements from the context with no null check, so this model needs a
            // non-null context.
            CanSelectReferenceContainerId = context.Measurements.UsePlexContainers;

            AddReferenceCommand = new RelayCommand(AddReferenceCommandExecute);
            // The remove commands get a can-execute check, so the view disables them unless a
            // valid entry is selected and more than one remains.
            RemoveReferenceCommand = new RelayCommand(RemoveReferenceCommandExecute, CanRemoveReference);
            
            AddRuleCommand = new RelayCommand(AddRuleCommandExecute);
            RemoveRuleCommand = new RelayCommand(RemoveRuleCommandExecute, CanRemoveRule);
        }

        public QualificationColumnModel(QualificationColumn qc, IProtocolContext context) : this(context)
        {
            Name = qc.Name;
            TargetType = qc.Evaluate;

            InitReferences(qc);
            InitRules(qc);
        }

        public IEnumerable<QualificationTargetType> TargetTypes => _targetTypes;

        /// <summary>
        /// Maps between the private TargetType and its position in TargetTypes. Out-of-range
        /// indices are ignored, and unlike the other selected indices, setting this one raises no
        /// change notification.
        /// </summary>
        public int SelectedTargetTypeIndex
        {
            get => _targetTypes.IndexOf(TargetType);
            set
            {
                if(value < 0 || value >= _targetTypes.Count)
                {
                    return;
                }

                TargetType = _targetTypes[value];
            }
        }

        private QualificationTargetType TargetType { get; set; }

        public IEnumerable<QualificationReferenceModel> References => _references;

        public int SelectedReferenceIndex
        {
            get => _selectedReferenceIndex;
            set
            {
                if(_selectedReferenceIndex == value)
                {
                    return;
                }

                _selectedReferenceIndex = value;
                RaisePropertyChanged(nameof(SelectedReferenceIndex));
            }
        }

        public bool CanSelectReferenceContainerId { get; }

        public IEnumerable<QualificationRuleModel> Rules => _rules;

        public int SelectedRuleIndex
        {
            get => _selectedRuleIndex;
            set
            {
                if(_selectedRuleIndex == value)
                {
                    return;
                }

                _selectedRuleIndex = value;
                RaisePropertyChanged(nameof(SelectedRuleIndex));
            }
        }
        
        public override ColumnType ColumnType => ColumnType.Qualification;

        public RelayCommand AddReferenceCommand { get; }

        public RelayCommand RemoveReferenceCommand { get; }

        public RelayCommand AddRuleCommand { get; }

        public RelayCommand RemoveRuleCommand { get; }

        private void InitReferences(QualificationColumn qc)
        {
            foreach(QualificationColumnReference reference in qc.References)
            {
                AddReference(reference);
            }
        }

        /// <summary>
        /// Wraps the stored reference in a model, subscribes this column to it and notifies the
        /// observer. Both loading and the add command use it.
        /// </summary>
        private void AddReference(QualificationColumnReference reference)
        {
            var model = new QualificationReferenceModel(reference, Context);
            model.Subscribe(this);
            _references.Add(model);

            RaiseUpdated(this);
        }

        private void InitRules(QualificationColumn qc)
        {
            foreach(QualificationRule rule in qc.SampleReportLabel)
            {
                AddRule(rule);
            }
        }

        private void AddRule(QualificationRule rule)
        {
            var model = new QualificationRuleModel(rule, Context);
            model.Subscribe(this);
            _rules.Add(model);

            RaiseUpdated(this);
        }

        /// <summary>
        /// Only checks the selection itself. The more-than-one limit lives in CanRemoveRule, which
        /// the command uses to enable itself.
        /// </summary>
        private void RemoveRuleCommandExecute()
        {
            if(!IsRuleSelected())
            {
                return;
            }

            _rules.RemoveAt(SelectedRuleIndex);
            RaiseUpdated(this);
            // Clamps the selection after removal. With three rules and index 2 selected, removing
            // one leaves two rules and the index becomes Math.Min(2, 1) = 1. Removing the last
            // rule gives -1.
            SelectedRuleIndex = Math.Min(SelectedRuleIndex, _rules.Count - 1);
        }

        private bool CanRemoveRule() => IsRuleSelected() && _rules.Count > 1;

        private bool IsRuleSelected() => SelectedRuleIndex > -1 && SelectedRuleIndex < _rules.Count;

        private bool CanRemoveReference() => IsReferenceSelected() && _references.Count > 1;

        private bool IsReferenceSelected() => SelectedReferenceIndex > -1 && SelectedReferenceIndex < _references.Count;

        private void AddRuleCommandExecute()
        {
            AddRule(new QualificationRule());
            SelectedRuleIndex = _rules.Count - 1;
        }
        
        private void AddReferenceCommandExecute()
        {
            var reference = new QualificationColumnReference
            {
                Id = GenerateReferenceId()
            };

            AddReference(reference);
            SelectedReferenceIndex = _references.Count - 1;
        }

        /// <summary>
        /// Walks the candidate ids lazily and returns the first one that no existing reference
        /// uses: with "a" and "b" taken, it returns "c". Returns an empty string only if the
        /// candidates run out.
        /// </summary>
        private string GenerateReferenceId()
        {
            foreach(string referenceId in EnumerateDefaultReferenceIds())
            {
                if(IsUnique(referenceId))
                {
                    return referenceId;
                }
            }

            return string.Empty;
        }

        private bool IsUnique(string referenceId) => _references.All(r => r.Id != referenceId);

        /// <summary>
        /// Produces lower-case letter ids from a counter, building each string from its last letter
        /// backwards with j % 26 + 97 as the character code. 0 gives "a", 2 gives "c" and 25 gives
        /// "z".
        /// </summary>
        private IEnumerable<string> EnumerateDefaultReferenceIds()
        {
            for(int i = 0; i < int.MaxValue; ++i)
            {
                int j = i;
                var referenceId = string.Empty;

                do
                {
                    referenceId = ((char) (j % 26 + 97)) + referenceId;
                }
                while((j /= 26) / 26 > 0);

                yield return referenceId;
            }
        }

        private void RemoveReferenceCommandExecute()
        {
            if(!IsReferenceSelected())
            {
                return;
            }

            _references.RemoveAt(SelectedReferenceIndex);
            RaiseUpdated(this);
            SelectedReferenceIndex = Math.Min(SelectedReferenceIndex, _references.Count - 1);
        }

        public override QualificationColumn GetDataModel() =>
            new QualificationColumn
            {
                Name = Name,
                Evaluate = TargetType,
                References = _references.Select(r => r.GetDataModel()).ToArray(),
                SampleReportLabel = _rules.Select(r => r.GetDataModel()).ToArray()
            };

        /// <summary>
        /// Clones by round-tripping through the data model, so the copy gets fresh child models and
        /// its selections start at their defaults.
        /// </summary>
        public override IColumnModel Clone() => new QualificationColumnModel(GetDataModel(), Context);

        /// <summary>
        /// Forwards any update to this column's observer with the column itself as the argument,
        /// whatever model is passed in. Nothing is raised while no observer is set.
        /// </summary>
        public void RaiseUpdated(IDataModel model) => Observer?.RaiseUpdated(this);

        /// <summary>
        /// Returns the first failure found, checking references before rules. It succeeds only when
        /// both lists are non-empty and every child validates.
        /// </summary>
        public override ValidationResult Validate() => GetReferenceError() ?? GetRuleError() ?? ValidationResult.Success();

        private ValidationResult GetReferenceError() => GetError(_references, "reference");

        private ValidationResult GetRuleError() => GetError(_rules, "rule");

        /// <summary>
        /// A null result means no error. An empty list yields the at-least-one message; otherwise
        /// the first failing child result is returned, or null when all children pass.
        /// </summary>
        private static ValidationResult GetError(IReadOnlyCollection<IDataModel> models, string modelName) =>
            ValidateAny(models, modelName) ??
            models
                .Select(r => r.Validate())
                .FirstOrDefault(vr => !vr.IsSuccess);

        private static ValidationResult ValidateAny(IEnumerable<IDataModel> models, string modelName) =>
            models.Any()
                ? null
                : ValidationResult.Failed("At least one " + modelName + " must be defined.", ErrorType.General);

        private readonly ObservableCollection<QualificationTargetType> _targetTypes = new ObservableCollection<QualificationTargetType>();
        private readonly ObservableCollection<QualificationReferenceModel> _references = new ObservableCollection<QualificationReferenceModel>();
        private int _selectedReferenceIndex;

        private readonly ObservableCollection<QualificationRuleModel> _rules = new ObservableCollection<QualificationRuleModel>();
        private int _selectedRuleIndex;
    }
}
