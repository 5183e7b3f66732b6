/*
 * Edits a per-container parameter layout for one import target and keeps it in step with the data
 * hub. SubscribeToPermissions reads the current layout, derives the supported measurements, then
 * loads containers from the stored parameter string or builds defaults, and hooks the layout,
 * container-count and parameter-data events. User edits go through UserInputCommand, which formats
 * the containers back to a string and writes it to the hub. The isWritingParameterData flag stops
 * that write's change notification from reloading what was just written. The container count
 * follows the plate's container collection: extras are trimmed and missing ones are padded from
 * the defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Persistence;

namespace ImportWizard
{
    internal class ContainerParamSectionViewModel : AssaySectionViewModel, IModelProvider<LayoutImportTarget>, IConfigSection, NormeRex.Desktop.Analysis.Models.ITransformParameterSection, CalibrationCurve
    {
        /// <summary>
        /// Integer type codes taken from the details' comma-separated EditableTypes; stays empty
        /// when that string is missing or malformed.
        /// </summary>
        private readonly ObservableCollection<int> editableTypes = new ObservableCollection<int>();

        private readonly string description;

        private NormeRex.Data.SupportedMeasurements supportedMeasurements;

        private NormeRex.Data.Layout.LayoutDetails.Layout layout;

        private NormeRex.Data.Pmc.Containers<double> containers;

        /// <summary>
        /// Only updated in OnPlateDataContainerChanged, so it stays false until the plate's
        /// container collection changes.
        /// </summary>
        private bool isInMultipleContainerMode;

        private readonly LayoutImportTarget model;

        private readonly GalaSoft.MvvmLight.Command.RelayCommand userInputCommand;

        /// <summary>
        /// True only while OnUserInput writes, so OnTransformParameterDataChanged skips reparsing
        /// the string this object just produced.
        /// </summary>
        private bool isWritingParameterData;

        public ContainerParamSectionViewModel(NormeRex.PlugIns.IDependencyContainer dependencyContainer, LayoutImportTarget importTarget)
            : base(dependencyContainer, importTarget)
        {
            model = importTarget;
            description = importTarget.Details.Description;
            userInputCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OnUserInput);
            ParseEditableTypes();
        }

        public string Description
        {
            get
            {
                return description;
            }
        }

        public NormeRex.Data.SupportedMeasurements SupportedMeasurements
        {
            get
            {
                return supportedMeasurements;
            }
            private set
            {
                supportedMeasurements = value;
            }
        }

        public NormeRex.Data.Layout.LayoutDetails.Layout Layout
        {
            get
            {
                return layout;
            }
            private set
            {
                if (layout == value)
                {
                    return;
                }

                layout = value;
                RaisePropertyChanged(() => Layout);
            }
        }

        public NormeRex.Data.Pmc.Containers<double> Containers
        {
            get
            {
                return containers;
            }
            private set
            {
                if (containers == value)
                {
                    return;
                }

                containers = value;
                RaisePropertyChanged(() => Containers);
            }
        }

        public IEnumerable<int> EditableTypes
        {
            get
            {
                return editableTypes;
            }
        }

        public bool IsInMultipleContainerMode
        {
            get
            {
                return isInMultipleContainerMode;
            }
            private set
            {
                if (isInMultipleContainerMode == value)
                {
                    return;
                }

                isInMultipleContainerMode = value;
                RaisePropertyChanged(() => IsInMultipleContainerMode);
            }
        }

        public LayoutImportTarget Model
        {
            get
            {
                return model;
            }
        }

        public GalaSoft.MvvmLight.Command.RelayCommand UserInputCommand
        {
            get
            {
                return userInputCommand;
            }
        }

        private void ParseEditableTypes()
        {
            var types = Model.Details.EditableTypes;

            if (string.IsNullOrEmpty(types))
            {
                return;
            }

            // The whole string must be digits separated by single commas: "1,12,3" gives 1, 12 and
            // 3, while "1, 2" or "1,,2" is rejected outright, so int.Parse never sees an empty or
            // padded item.
            if (!Regex.IsMatch(types, "^[0-9]+(,[0-9]+)*$"))
            {
                return;
            }

            NormeRex.Common.CollectionExtensions.AddRange(editableTypes, types.Split(new[] {','}).Select(int.Parse));
        }

        /// <summary>
        /// Must run before the containers are used, because parsing and default building both
        /// depend on the Layout and SupportedMeasurements set here.
        /// </summary>
        public override void SubscribeToPermissions()
        {
            base.SubscribeToPermissions();

            Layout = DataHub.Layout.CurrentLayout;

            SupportedMeasurements = NormeRex.Data.SupportedMeasurements.GetParamLayoutMeasurements(Layout.Width, Layout.Height);

            LoadContainersFromParameterData();

            // Containers stays null when the stored data is absent or fails to parse, so defaults
            // sized to the active container collection are used; the field is set directly and the
            // change is raised once below.
            if (containers == null)
            {
                containers = CreateDefaultContainers(DataHub.Layout.ActiveContainerCollection.Count);
            }

            RaisePropertyChanged(() => Containers);

            // Removing before adding keeps each handler attached only once, even if this method
            // runs repeatedly.
            DataHub.Layout.UserLayoutChanged -= OnUserLayoutChanged;
            DataHub.Layout.UserLayoutChanged += OnUserLayoutChanged;

            DataHub.Layout.PlateDataContainerChanged -= OnPlateDataContainerChanged;
            DataHub.Layout.PlateDataContainerChanged += OnPlateDataContainerChanged;

            DataHub.TransformParameterDataChanged -= OnTransformParameterDataChanged;
            DataHub.TransformParameterDataChanged += OnTransformParameterDataChanged;
        }

        protected override bool ComputeReadOnly()
        {
            // Also read-only whenever the current permissions forbid modifying input data.
            return base.ComputeReadOnly() || !Permissions.CanModifyInputData;
        }

        private void OnTransformParameterDataChanged(object sender, NormeRex.Desktop.Analysis.Core.TransformParameterChangedEventArgs e)
        {
            if (isWritingParameterData)
            {
                return;
            }

            LoadContainersFromParameterData();
        }

        private void LoadContainersFromParameterData()
        {
            var record = DataHub.GetTransformParameterDataById(Model.Details.Id);

            if (record.Data == null)
            {
                return;
            }

            if (!record.Data.Any())
            {
                return;
            }

            // Only the first entry of the stored data is used, trimmed of surrounding whitespace.
            string paramString = record.Data[0].Trim();

            string currentString = string.Empty;

            if (Layout != null)
            {
                if (Containers != null)
                {
                    currentString = Containers.Format(DataHub.Measurements);
                }
            }

            // When the stored string equals the current containers' formatted text, parsing is
            // skipped and the instance is kept. A parse failure is only logged and leaves
            // Containers unchanged.
            if (!StringComparer.Ordinal.Equals(paramString, currentString))
            {
                try
                {
                    Containers = paramString.Parse(SupportedMeasurements, Layout, null);
                }
                catch (Exception e)
                {
                    Log.Debug("Param layout was not recognized.", e);
                }
            }
        }

        private void OnUserInput()
        {
            string paramString = Containers.Format(DataHub.Measurements);

            isWritingParameterData = true;

            DataHub.WriteRunDetailsTransformParameterData(Model.Details, paramString);

            isWritingParameterData = false;

            RaiseDataChanged(false);
        }

        /// <summary>
        /// Resizes the containers to the event's count. For example, 3 containers with a target of
        /// 1 drops items 1 and 2, and 1 container with a target of 4 appends 3 defaults.
        /// </summary>
        private void OnPlateDataContainerChanged(object sender, NormeRex.Desktop.Analysis.Core.PlateAllChangeEventArgs e)
        {
            int targetCount = e.Containers.Count;
            int currentCount = containers?.Count ?? 0;

            if (currentCount > targetCount)
            {
                containers.RemoveRange(targetCount, currentCount - targetCount);
            }

            if (currentCount < targetCount)
            {
                // This is null when no Layout is set, and then nothing is appended.
                NormeRex.Data.Pmc.Containers<double> d = CreateDefaultContainers(targetCount - currentCount);

                if (d != null)
                {
                    if (currentCount > 0)
                    {
                        // A parsed DefaultValues set can hold more containers than requested, so
                        // Take caps the appended items at the shortfall.
                        containers.AddRange(d.Take(targetCount - currentCount));
                    }
                    else
                    {
                        containers = d;
                    }
                }
            }

            IsInMultipleContainerMode = DataHub.Layout.IsInMultipleContainerMode;

            // The collection may have been changed in place rather than replaced, so the change is
            // raised explicitly.
            RaisePropertyChanged(() => Containers);
        }

        /// <summary>
        /// Returns null when there is no Layout or the count is below 1. Otherwise it pads the
        /// default set by adding its last container again until it holds at least count items: one
        /// default container and a count of 3 gives three entries.
        /// </summary>
        private NormeRex.Data.Pmc.Containers<double> CreateDefaultContainers(int count)
        {
            if (Layout == null)
            {
                return null;
            }

            if (count < 1)
            {
                return null;
            }

            NormeRex.Data.Pmc.Containers<double> d = BuildDefaultContainers();

            if (d == null || d.Any() == false)
            {
                // An empty default set cannot be padded, so it is treated as an error rather than
                // returned.
                throw new InvalidOperationException();
            }

            while (d.Count < count)
            {
                d.Add(d.Last());
            }

            return d;
        }

        /// <summary>
        /// In single mode a DefaultValues string is parsed as a full container set; otherwise one
        /// container with every well set to DefaultValue, or 0.0 if that does not parse in the
        /// invariant culture.
        /// </summary>
        private NormeRex.Data.Pmc.Containers<double> BuildDefaultContainers()
        {
            var defaultValue = 0.0;

            // Outside the Default mode, both DefaultValues and DefaultValue are ignored and every
            // well gets 0.0.
            if (Model.Details.Mode == NormeRex.Data.Xml.assaySectionParamLayoutMode.Default)
            {
                if (!string.IsNullOrEmpty(Model.Details.DefaultValues))
                {
                    return Model.Details.DefaultValues.Parse(SupportedMeasurements, Layout, null);
                }

                // NumberStyles.Float accepts a sign, a decimal point and an exponent such as
                // "1.5e-3", but not thousands separators.
                double.TryParse(Model.Details.DefaultValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out defaultValue);
            }

            var numWells = SupportedMeasurements.GetNumWells();
            var container = new NormeRex.Data.Pmc.Container<double>(new NormeRex.Data.Pmc.Matrix1D<double>(Enumerable.Repeat(defaultValue, numWells).Select(x => new NormeRex.Data.Pmc.Position1D<double>(x))));

            return new NormeRex.Data.Pmc.Containers<double>(container);
        }

        /// <summary>
        /// Layout is refreshed on every change, but defaults are built only when no containers
        /// exist yet; existing containers are not reparsed against the new layout.
        /// </summary>
        private void OnUserLayoutChanged(object sender, NormeRex.Desktop.Analysis.Core.PlateLayoutChangedEventArgs e)
        {
            int count = DataHub.Layout.ActiveContainerCollection.Count;

            Layout = DataHub.Layout.CurrentLayout;

            if (containers == null)
            {
                Containers = CreateDefaultContainers(count);
            }
        }

        public IEnumerable<NormeRex.Data.ITransformParameterHeader> GetParameters()
        {
            // The import target's details are the only transform parameter header this section
            // exposes.
            yield return Model.Details;
        }
    }
}
