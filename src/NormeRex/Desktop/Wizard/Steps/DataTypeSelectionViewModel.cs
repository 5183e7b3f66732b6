/*
 * Lets the user pick a measurement type and a detection technology, then builds the matching
 * measurements. The constructor takes the types from MeasurementsBuilder.GetTypes, adds one extra
 * "Other/Combination" entry at the end, and pre-selects the first item of each list. The index
 * properties convert between list positions and the selected items, and each selection setter
 * re-raises its index so both stay in step. GetMeasurements passes both selections to
 * MeasurementsBuilder.Build.
 */
using GalaSoft.MvvmLight;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class DataTypeSelectionViewModel : ObservableObject
    {
        /// <summary>
        /// Created once in the constructor. IsCombinationSelected compares the current selection
        /// against this one instance.
        /// </summary>
        private readonly MeasurementsTypeDescription m_combinationMeasurementsType;
        private readonly MeasurementsTypeDescription[] m_measurementTypes;
        private MeasurementsTypeDescription m_selectedMeasurementsType;
        private readonly ProtocolWizardSettingsTechnology[] m_technologies;
        private ProtocolWizardSettingsTechnology m_selectedTechnology;

        public DataTypeSelectionViewModel(bool isExcelSupportedOnly, ProtocolWizardSettingsTechnology[] technologies)
        {
            m_combinationMeasurementsType = new MeasurementsTypeDescription("Other/Combination");
            // The combination entry always goes last. For example, if GetTypes returns three
            // types, it sits at index 3.
            m_measurementTypes = MeasurementsBuilder.GetTypes(isExcelSupportedOnly).Concat(new[] { CombinationMeasurementsType }).ToArray();
            // The array always contains at least the combination entry, so there is always a first
            // item to select.
            SelectedMeasurementsType = m_measurementTypes.FirstOrDefault();
            m_technologies = technologies;
            // An empty technologies array leaves the selection null and its index at -1.
            SelectedDetectionTechnology = m_technologies.FirstOrDefault();
        }

        private MeasurementsTypeDescription CombinationMeasurementsType => m_combinationMeasurementsType;

        public IEnumerable<MeasurementsTypeDescription> MeasurementTypes => m_measurementTypes;

        public MeasurementsTypeDescription SelectedMeasurementsType
        {
            get => m_selectedMeasurementsType;
            private set
            {
                // Set returns true only when the value actually changes, so the index notification
                // is raised only then.
                if (Set(ref m_selectedMeasurementsType, value))
                    RaisePropertyChanged(() => SelectedMeasurementsTypeIndex);
            }
        }

        public int SelectedMeasurementsTypeIndex
        {
            // Returns -1 when nothing is selected.
            get => Array.IndexOf(m_measurementTypes, SelectedMeasurementsType);
            set
            {
                // Out-of-range indexes, such as the -1 a list sends when its selection is cleared,
                // are ignored and the previous selection is kept.
                if (value <= -1)
                    return;
                if (value >= m_measurementTypes.Length)
                    return;
                SelectedMeasurementsType = m_measurementTypes[value];
            }
        }

        public IEnumerable<ProtocolWizardSettingsTechnology> DetectionTechnologies => m_technologies;

        public ProtocolWizardSettingsTechnology SelectedDetectionTechnology
        {
            get => m_selectedTechnology;
            private set
            {
                if (Set(ref m_selectedTechnology, value))
                    RaisePropertyChanged(() => SelectedDetectionTechnologyIndex);
            }
        }

        public int SelectedDetectionTechnologyIndex
        {
            get => Array.IndexOf(m_technologies, SelectedDetectionTechnology);
            set
            {
                if (value <= -1)
                    return;
                if (value >= m_technologies.Length)
                    return;
                SelectedDetectionTechnology = m_technologies[value];
            }
        }

        /// <summary>
        /// True only when the appended combination entry is the current selection.
        /// </summary>
        public bool IsCombinationSelected => SelectedMeasurementsType == CombinationMeasurementsType;

        public MatrixWithDetectionTechnology[] GetMeasurements()
        {
            return MeasurementsBuilder.Build(SelectedMeasurementsType, SelectedDetectionTechnology).ToArray();
        }
    }
}
