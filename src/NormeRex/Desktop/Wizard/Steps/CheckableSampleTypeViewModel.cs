/*
 * Wraps one SampleType for a wizard step so the user can pick it, rename it, recolour it and
 * change its inherent type. The constructor clones the passed SampleType, and the name, inherent
 * type and colour setters write straight through to that clone while raising property-changed
 * notifications. Name validation rules are registered once per instance, while duplicate-name
 * checks and before/after change texts are static helpers over whole lists. The advanced and bulk
 * mode flags are static and set by UpdateMode; each instance then needs RaiseUpdateMode to refresh
 * its bindings. Removal only raises SampleTypeRemoving, leaving the actual removal to a listener.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;
using Syncfusion.Calculate;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class CheckableSampleTypeViewModel : DataValidationViewModel
    {
        /// <summary>
        /// Inherent type collection.
        /// </summary>
        static readonly List<InherentType> inherentTypes = Enum.GetValues(typeof(InherentType)).OfType<InherentType>().ToList();

        /// <summary>
        /// Built once, when the type is first used, from the function names, the calculation
        /// engine's library function keys and the word "Unused". Union drops exact duplicates only;
        /// lookups against this set are case-insensitive.
        /// </summary>
        static readonly IEnumerable<string> unsupportedNames = GetUnsupportedNames();

        /// <summary>
        /// Static, so one UpdateMode call changes these flags for every instance at once.
        /// </summary>
        private static bool _isAdvancedMode;
        private static bool _isBulk;

        private InherentType _inherentType;
        /// <summary>
        /// A private clone; edits made through the setters never reach the SampleType the caller
        /// passed in.
        /// </summary>
        private readonly SampleType _original;
        private string _sampleTypeName;
        private bool _isSelected;
        private Brush _sampleTypeColor;
        private bool _isSelectable;

        private static IEnumerable<string> GetUnsupportedNames()
        {
            // ToArray materialises the result, so the engine is created and queried only once
            // rather than on every enumeration.
            return FunctionNames.GetNames().Union(GetEngineFunctionsNames()).Union(new[] { "Unused" }).ToArray();
        }

        private static IEnumerable<string> GetEngineFunctionsNames()
        {
            // A new engine is created only to read its function table; OfType keeps just the keys
            // that are strings.
            return new CalcQuickBase().Engine.LibraryFunctions.Keys.OfType<string>();
        }

        public static void UpdateMode(bool isAdvancedMode, bool isMultiple)
        {
            _isAdvancedMode = isAdvancedMode;
            // Bulk mode needs both flags: UpdateMode(false, true) leaves _isBulk false, so
            // CanRemove stays false.
            _isBulk = isAdvancedMode && isMultiple;
        }

        private static Color GetColor(string arg)
        {
            try
            {
                // A null result from the converter and any parse exception both fall back to the
                // unused-sample-type colour.
                return (Color?)ColorConverter.ConvertFromString(arg) ?? UserLayoutExtensions.UnusedSampleTypeColor;
            }
            catch (Exception)
            {
                return UserLayoutExtensions.UnusedSampleTypeColor;
            }
        }

        /// <summary>
        /// On failure the error is logged and defaultColour is returned, so the SampleTypeColor
        /// setter keeps the clone's previous colour string.
        /// </summary>
        private string ConvertColorToString(Brush ColourBrush, string defaultColour)
        {
            try
            {
                var converter = new BrushConverter();
                return converter.ConvertToString(ColourBrush);
            }
            catch (Exception e)
            {
                Log.Error($"Unable to convert {ColourBrush} to ARGB string.", e);
                return defaultColour;
            }
        }

        /// <summary>
        /// The list of inherent sample types.
        /// </summary>
        public IEnumerable<InherentType> InherentTypes => inherentTypes;

        /// <summary>
        /// The inherent type (dependent).
        /// </summary>
        public InherentType SelectedInherentType
        {
            get => _inherentType;
            set
            {
                if (_inherentType == value)
                {
                    return;
                }
                _inherentType = value;
                // Marks the clone's inherent type as specified whenever it is changed here, even
                // if it was unspecified before.
                _original.InherentTypeSpecified = true;
                _original.InherentType = value;
                this.RaisePropertyChanged(() => SelectedInherentType);
                // The index is derived from the type, so both bindings must refresh together.
                this.RaisePropertyChanged(() => SelectedInherentTypeIndex);
            }
        }

        /// <summary>
        /// The inherent type index in the inherent type list for creation of the sample type in the control.
        /// </summary>
        public int SelectedInherentTypeIndex
        {
            // IndexOf gives -1 for an enum value that is not among the declared values.
            get => inherentTypes.IndexOf(SelectedInherentType);
            set
            {
                // Out-of-range indices, such as -1 from an empty selector, are ignored and leave
                // the type unchanged.
                if (value > -1 && value < inherentTypes.Count)
                {
                    SelectedInherentType = inherentTypes[value];
                }
            }
        }

        /// <summary>
        /// The original sample type.
        /// </summary>
        public SampleType SampleType => _original;

        /// <summary>
        /// Gets or sets the sample type name.
        /// </summary>
        public string SampleTypeName
        {
            get => _sampleTypeName;
            set
            {
                // Static Equals copes with a null current or new name.
                if (Equals(_sampleTypeName, value))
                {
                    return;
                }
                _sampleTypeName = value;
                _original.Name = value;
                this.RaisePropertyChanged(() => SampleTypeName);
            }
        }

        /// <summary>
        /// Gets or sets whether the sample type is selected for the analysis.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                this.RaisePropertyChanged(() => IsSelected);
                // Raised only on a real change and after the property notification, so handlers
                // already see the new value.
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the sample type background brush (identifier for the bar charts).
        /// </summary>
        public Brush SampleTypeColor
        {
            get => _sampleTypeColor;
            set
            {
                // There is no equality check here, so every assignment rewrites the colour string
                // and raises a notification.
                _sampleTypeColor = value;
                _original.Colour = ConvertColorToString(value, _original.Colour);
                this.RaisePropertyChanged(() => SampleTypeColor);
            }
        }

        public bool IsAdvancedMode => _isAdvancedMode;

        public bool CanRemove => _isBulk;

        /// <summary>
        /// Gets or sets whether the sample type can be selected for the analysis (false for system sample types).
        /// </summary>
        public bool IsSelectable
        {
            get => _isSelectable;
            // Raises no change notification, so a binding only sees the value it had at
            // construction.
            set => _isSelectable = value;
        }

        /// <summary>
        /// Gets whether this is a freshly created sample type for the protocol (false if demo sample is provided; the user should not edit the inherent type then).
        /// </summary>
        public bool IsNew { get; }

        public RelayCommand RemoveCommand { get; }

        public event EventHandler IsSelectedChanged;

        public event EventHandler IdChanged;

        public event EventHandler SampleTypeRemoving;

        public static CheckableSampleTypeViewModel Copy(CheckableSampleTypeViewModel original)
        {
            if (original == null)
            {
                throw new ArgumentNullException(nameof(original));
            }
            // The constructor clones original._original again, so the copy does not share its
            // SampleType. Because the setters write through, the copy picks up the current name
            // and inherent type.
            return new CheckableSampleTypeViewModel(original.Container, original._original, original._isSelected, original.IsSelectable, original.IsNew);
        }

        public static CheckableSampleTypeViewModel Create(IDependencyContainer container, SampleType sampleType, bool isSelected, bool isSelectable, bool isNew)
        {
            if (sampleType == null)
            {
                throw new ArgumentNullException(nameof(sampleType));
            }

            return new CheckableSampleTypeViewModel(container, sampleType, isSelected, isSelectable, isNew);
        }

        public static CheckableSampleTypeViewModel Create(IDependencyContainer container, ProtocolWizardSettingsSampleType sampleType, bool isSelectable)
        {
            if (sampleType == null)
            {
                throw new ArgumentNullException(nameof(sampleType));
            }

            // The item starts selected only when Default is both specified and true; these items
            // are always marked new.
            return new CheckableSampleTypeViewModel(container, sampleType.ToSampleType(),
                sampleType.DefaultSpecified && sampleType.Default, isSelectable, true);
        }

        /// <summary>
        /// Builds a fresh SampleType from the current view-model state. SampleTypeColor must be a
        /// SolidColorBrush, as the constructor creates; opaque red, for example, becomes
        /// "#FFFF0000".
        /// </summary>
        public SampleType GetDataModel()
        {
            return new SampleType
            {
                Id = _original.Id,
                Name = SampleTypeName,
                Colour = ((SolidColorBrush)SampleTypeColor).Color.ToString(),
                InherentTypeSpecified = true,
                InherentType = SelectedInherentType
            };
        }

        /// <summary>
        /// Call this on each instance after UpdateMode so the bindings reread the static flags.
        /// </summary>
        public void RaiseUpdateMode()
        {
            this.RaisePropertyChanged(() => IsAdvancedMode);
            this.RaisePropertyChanged(() => CanRemove);
        }

        private CheckableSampleTypeViewModel(IDependencyContainer container, SampleType sampleType, bool isSelected, bool isSelectable, bool isNew)
            : base(container)
        {
            _original = sampleType.Clone();
            _sampleTypeName = sampleType.Name;
            _inherentType = sampleType.InherentType;
            _isSelected = isSelected;
            IsSelectable = isSelectable;
            IsNew = isNew;
            var colour = GetColor(sampleType.Colour);
            _sampleTypeColor = new SolidColorBrush(colour);
            RemoveCommand = new RelayCommand(DoRemove, false);
            // Registered last, because the rule messages read SampleTypeName and
            // SelectedInherentType.
            ApplyRules();
        }

        private void DoRemove()
        {
            SampleTypeRemoving?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null when both lists select the same names in the same order; otherwise it
        /// returns the old and new texts.
        /// </summary>
        public static Tuple<string, string> GetSelectChanges(IEnumerable<CheckableSampleTypeViewModel> samplesOne, IEnumerable<CheckableSampleTypeViewModel> samplesTwo)
        {
            string oldString = GetSampleSelectText(samplesOne);
            string newString = GetSampleSelectText(samplesTwo);

            if (oldString.Equals(newString))
                return null;
            else
                return new Tuple<string, string>(oldString, newString);
        }

        /// <summary>
        /// Joins the selected names with single spaces. Selected "A", unselected "B" and selected
        /// "C" give "A C"; with nothing selected the result is "".
        /// </summary>
        public static string GetSampleSelectText(IEnumerable<CheckableSampleTypeViewModel> samples)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var s in samples)
            {
                if (s.IsSelected)
                    sb.Append(s.SampleType.Name + " ");
            }
            // Removes the trailing space left by the last append.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        /// <summary>
        /// Compares the full text of every entry in order, so reordering the same sample types also
        /// counts as a change.
        /// </summary>
        public static Tuple<string, string> GetChanges(List<CheckableSampleTypeViewModel> samplesOne, List<CheckableSampleTypeViewModel> samplesTwo)
        {
            string oldString = StringBuilderForSampleTypeView(samplesOne);
            string newString = StringBuilderForSampleTypeView(samplesTwo);

            if (oldString.Equals(newString))
                return null;
            else
                return new Tuple<string, string>(oldString, newString);
        }

        private static string StringBuilderForSampleTypeView(List<CheckableSampleTypeViewModel> samples)
        {
            StringBuilder sb = new StringBuilder();
            for (int cellNumber = 0; cellNumber < samples.Count; cellNumber++)
            {
                // A line break comes before each entry, so the text starts with a newline, and an
                // empty list gives "".
                sb.AppendLine();
                sb.Append(samples[cellNumber].SampleType.ToCustomString());
            }
            return sb.ToString();
        }

        private void ApplyRules()
        {
            // The regex rejects leading or trailing spaces and any characters other than letters,
            // digits, spaces and underscores: "My Type_1" passes, " A" fails. A name such as "1e5"
            // passes the regex but fails the number check. The reserved check ignores case, so
            // "unused" is rejected.
            this.AddRule(() => SampleTypeName,
                new ValidationRule(() => !string.IsNullOrEmpty(SampleTypeName), () => $"The sample type name must not be empty. " +
                                $"Please provide a valid name for a sample type with `{SelectedInherentType}` inherent type."),
                new ValidationRule(() => Regex.IsMatch(SampleTypeName, "^[a-zA-Z0-9_]([a-zA-Z0-9_ ]*[a-zA-Z0-9_])?$"), () => $"Please provide a valid name for `{SampleTypeName}` sample type (only letters, digits, spaces and underscores are allowed, must not start or end with a space)."),
                new ValidationRule(() => !double.TryParse(SampleTypeName, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _), () =>
                    $"Please provide a valid name for `{SampleTypeName}` sample type (numbers are not allowed)."),
                new ValidationRule(() => !unsupportedNames.Contains(SampleTypeName, StringComparer.OrdinalIgnoreCase), () => $"The name `{SampleTypeName}` is reserved by the system. Please provide another valid name for this sample type."));
        }

        public static bool ValidateSampleTypeCollection(IEnumerable<CheckableSampleTypeViewModel> sampleTypes, out string errorMessage)
        {
            errorMessage = null;
            // On success errorMessage stays null.
            if (ValidateSampleTypeCollectionUnique(sampleTypes))
            {
                return true;
            }

            errorMessage = $"All sample type names should be unique. Please make sure that there is no duplication.";
            return false;
        }

        private static bool ValidateSampleTypeCollectionUnique(IEnumerable<CheckableSampleTypeViewModel> sampleTypes)
        {
            List<string> names = sampleTypes.Select(t => t.SampleTypeName).ToList();

            // O(n^2) would do for the small collections of sample types.
            for (int i = 0; i < names.Count; i++)
            {
                string name = names[i];
                // Compares each name with every other name, ignoring case, so "Blood" and "blood"
                // count as duplicates. An empty or single-item list always passes.
                if (names.Take(i).Union(names.Skip(i + 1)).Contains(name, StringComparer.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
