/*
 * Builds the checkable list of sample types shown during the protocol wizard and writes the user's
 * choice back. The list starts with the layout's own types with id above 1. It then adds types
 * from the protocol wizard settings file, or a fallback array when that file yields nothing, whose
 * ids the layout lacks. Saving stores the selected types, always including the Unused type, in the
 * config, then rewrites the settings file's sample types. Changes to the selection or to the
 * managed list are written to the audit trail.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;

namespace ImportWizard
{
    class SampleTypeSelectionViewModel : AnalysisViewModelBase, ISampleTypeSelection
    {
        private readonly ObservableCollection<CheckableSampleTypeViewModel> _sampleTypes;
        private readonly string _selectedSampleTypes;

        public SampleTypeSelectionViewModel(IDependencyContainer containerContext)
            : base(containerContext)
        {
            var sampleTypes = DataHub.Layout.LayoutDetails.SampleTypes;
            _sampleTypes = new ObservableCollection<CheckableSampleTypeViewModel>();
            // Only ids greater than 1 are offered; for example, layout types with ids 0 and 1
            // never appear in the list.
            foreach (var sampleType in sampleTypes.Where(st => st.Id > 1))
            {
                var model = CheckableSampleTypeViewModel.Create(Container, sampleType, true, false, false);
                _sampleTypes.Add(model);
            }

            var pws = ModelSerializer.DeserializeFile<ProtocolWizardSettings>(
                Path.Combine(AssayData.SettingsFolderPath, "pws.config.xml"));
            // A null deserialization result, such as from a missing file, switches to the fallback
            // array.
            var upws = pws == null ? SampleTypeArrayHolder.Value : pws.SampleTypes;
            // The permission is checked once, and every extra type added below shares the result.
            var canSelectSampleTypes = EnhancedSecurity.CanPerformOperation(Operations.SelectSampleTypes, false, false);
            if(upws != null)
            {
                for (var i = 0; i < upws.Length; ++i)
                {
                    var pwsSampleType = upws[i];

                    // This is true when no layout type has the same id, so only types not already
                    // listed from the layout are appended.
                    var uInTargetLayout = sampleTypes.All(u => u.Id != pwsSampleType.Id);

                    if (uInTargetLayout)
                        _sampleTypes.Add(CheckableSampleTypeViewModel.Create(Container, pwsSampleType.ToSampleType(),
                            false, canSelectSampleTypes,
                             false));                        
                }
            }

            // Snapshot of the selection text at construction; SaveSampleTypes compares against it
            // to decide whether to audit.
            _selectedSampleTypes = CheckableSampleTypeViewModel.GetSampleSelectText(_sampleTypes);
        }

        public IEnumerable<CheckableSampleTypeViewModel> SampleTypes
        {
            get { return _sampleTypes; }
        }

        public bool CanManageSampleTypes
        {
            get { return EnhancedSecurity.CanPerformOperation(Operations.ManageSampleTypes, false, false); }
        }

        public void SaveSampleTypes()
        {
            var newSampleTypes = _sampleTypes.Where(u => u.IsSelected).Select(u => u.SampleType).ToList();
            var selectedSampleTypes = CheckableSampleTypeViewModel.GetSampleSelectText(_sampleTypes);

            // The audit entry is written only when the text differs; UpdateSampleTypes does not
            // refresh this snapshot.
            if (_selectedSampleTypes != selectedSampleTypes)
            {
                EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SelectSampleTypes,
                    string.Format("Selected sample types changed\nFrom: {0}\nTo: {1}", _selectedSampleTypes,
                        selectedSampleTypes));
            }

            // The config must contain the Unused type, so it is appended with its default colour
            // when no selected type carries that id.
            if (!newSampleTypes.Any(u => u.Id == LayoutDetails.UnusedType))
            {
                newSampleTypes.Add(new SampleType
                {
                    Id = LayoutDetails.UnusedType,
                    Colour = UserLayoutExtensions.UnusedSampleTypeColorName,
                    Name = "Unused",
                });
            }

            // Convert color back to old XAML style color keywords 
            foreach(var nst in newSampleTypes)
            {
                // Runs over every entry, including an added Unused type, just before the config
                // write.
                nst.Colour = NormeRex.Data.Helpers.ColorsHelper.ConvertToBackwardCompatibleString(nst.Colour);
            }

            DataHub.UpdateConfigSampleTypes(newSampleTypes);

            // Runs after the config update, and its failures are only logged, so a settings-file
            // error does not undo the config change.
            UpdateProtocolWizardSettings();
        }

        private void UpdateProtocolWizardSettings()
        {            
            var pwsPath = Path.Combine(AssayData.SettingsFolderPath, "pws.config.xml");

            try
            {
                var pws = ModelSerializer.DeserializeFile<ProtocolWizardSettings>(pwsPath);
                if(pws == null)
                {
                    // Without an existing settings file nothing is written; this method never
                    // creates one.
                    return;
                }

                // Every listed type except Unused is included, whether selected or not.
                var selectedSampleTypes = _sampleTypes.
                                        Where(u => u.SampleType.Id != LayoutDetails.UnusedType).
                                        Select(u => u.SampleType.ToPwsSampleType()).
                                        ToArray();

                // Default values are carried over from entries with a matching id; types new to
                // the file keep whatever the conversion produced.
                for (var i = 0; i < pws.SampleTypes.Length; ++i)
                {
                    var pst = pws.SampleTypes[i];                    
                    var selectedtype = selectedSampleTypes.FirstOrDefault(u => u.Id == pst.Id);

                    if (selectedtype != null)
                    {
                        selectedtype.DefaultSpecified = pst.DefaultSpecified;
                        selectedtype.Default = pst.Default;
                    }
                }

                pws.SampleTypes = selectedSampleTypes;
                bool result = ModelSerializer.SerializeToFile(pws, pwsPath);
            }
            catch (Exception e)
            {
                // Any failure while reading or writing the file is logged and swallowed, so
                // callers are not told about it.
                Log.Error("Failed to overwrite PWS sample types.", e);
            }
        }

        public void UpdateSampleTypes(IEnumerable<CheckableSampleTypeViewModel> sampleTypes)
        {
            var sampleTypeViewModels = sampleTypes.ToList();
            // A null result means no difference was found and no audit entry is written; otherwise
            // Item1 and Item2 hold the old and new descriptions.
            var changes = CheckableSampleTypeViewModel.GetChanges(_sampleTypes.ToList(), sampleTypeViewModels);
            if (changes != null)
            {
                EnhancedSecurity.AddAuditTrailEntryOperation(Operations.ManageSampleTypes, "Sample types changed from:" +
                    changes.Item1 + "\nTo:" + changes.Item2);
            }

            // The list is replaced with the caller's instances, not copies, so later edits to them
            // show in this list.
            _sampleTypes.Clear();

            foreach (var sampleType in sampleTypeViewModels)
            {
                _sampleTypes.Add(sampleType);
            }
        }
    }
}
