/*
 * Runs a protocol wizard step where the user picks a measurement layout and a detection
 * technology, and then chooses which step comes next. The constructor builds the list of
 * predefined layouts, each a set of assay matrix templates, appends an empty "Other/Combination"
 * entry, and preselects the first entry of each list. On Next, a predefined layout has its
 * templates copied into the shared builder, each stamped with the selected technology's
 * formatting, and the wizard moves to the data file step; the custom entry leads to the data grid
 * step instead. Going back clears the builder's measurements, and the index properties map list
 * positions to the selections for binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Desktop.Dialogs;
using GalaSoft.MvvmLight.Command;
using SpreadsheetGear;
using NormeRex.Data.Xml;
using NormeRex.Common.ObjectModel;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class DataTypeStepViewModel : ProtocolWizardStepViewModelBase
    {
        public DataTypeStepViewModel( ProtocolWizardContext context)
            : base( context)
        {
            // The iterator is enumerated once here, so IsExcelFileImport is read only at
            // construction and later changes to the context do not alter the list.
            _measurementTypes = new List<MeasurementsTypeDescription>( GetMeasurementTypes());

            // The custom entry carries zero matrices and is matched by reference in NextCommand,
            // so this exact instance must stay in the list. It is appended last: with all five
            // predefined layouts it sits at index 5, and with an Excel import (Endpoint only) it
            // sits at index 1.
            _customMeasurementType = new MeasurementsTypeDescription( "Other/Combination",
                new NormeRex.Data.Xml.assayMatrix[0]);

            _measurementTypes.Add( _customMeasurementType);

            // Endpoint is yielded unconditionally, so this always starts on Endpoint.
            SelectedMeasurementsType = _measurementTypes.FirstOrDefault();

            _detectionTechnologies = new List<ProtocolWizardSettingsTechnology>( _context.Settings.DetectionTechnologies);

            // If the settings list no technologies this is null; GetMatrices then falls back to
            // Value formatting with precision 3, and DataGridStepViewModel receives null.
            SelectedDetectionTechnology = _detectionTechnologies.FirstOrDefault();

            // Override base class proporties
            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;

            // Naviagation Commands
            NextCommand = new RelayCommand( delegate
            {
                // Reference comparison against the appended instance; every predefined layout
                // takes the else branch.
                if (SelectedMeasurementsType == _customMeasurementType)
                {
                    RaiseNavigatingTo( new DataGridStepViewModel( _context, SelectedDetectionTechnology));
                }
                else
                {
                    // GetMatrices creates new assayMatrix objects, so the templates held in
                    // _measurementTypes are not handed to the builder and can be reused on a later
                    // Next.
                    _context.Builder.Measurements = GetMatrices().ToArray();

                    RaiseNavigatingTo( new DataFileStepViewModel( _context, false));
                }
            });
        }

        private IEnumerable<MeasurementsTypeDescription> GetMeasurementTypes()
        {
            // The formatting on every template is replaced in GetMatrices by the selected
            // technology's settings; only Id, Name, Type and the x-axis fields carry through.
            yield return new MeasurementsTypeDescription( "Endpoint", 
                new[]
                {
                    new NormeRex.Data.Xml.assayMatrix
                    { 
                        Id = "Raw",
                        Type = NormeRex.Data.Xml.assayMatrixType.Values,
                        NumericalFormatting = new NormeRex.Data.Xml.assayMatrixNumericalFormatting()
                        {
                            Type = NormeRex.Data.Xml.assayMatrixNumericalFormattingType.Value,
                            Precision = 3
                        }
                    }
                });

            // Excel file imports are offered only Endpoint, plus the custom entry added by the
            // constructor.
            if (!_context.IsExcelFileImport)
            {
                // Two matrices, Raw1 and Raw2, so the builder receives two entries, each tagged
                // with the same technology.
                yield return new MeasurementsTypeDescription( "Dual Endpoint",
                    new[]
                    {
                        new NormeRex.Data.Xml.assayMatrix
                        { 
                            Id = "Raw1",
                            Type = NormeRex.Data.Xml.assayMatrixType.Values,
                            NumericalFormatting = new NormeRex.Data.Xml.assayMatrixNumericalFormatting()
                            {
                                Type = NormeRex.Data.Xml.assayMatrixNumericalFormattingType.Value,
                                Precision = 3
                            }
                        },
                        new NormeRex.Data.Xml.assayMatrix
                        { 
                            Id = "Raw2",
                            Type = NormeRex.Data.Xml.assayMatrixType.Values,
                            NumericalFormatting = new NormeRex.Data.Xml.assayMatrixNumericalFormatting()
                            {
                                Type = NormeRex.Data.Xml.assayMatrixNumericalFormattingType.Value,
                                Precision = 3
                            }
                        }
                    });

                yield return new MeasurementsTypeDescription( "Kinetic (no time values)",
                    new[]
                    {
                        new NormeRex.Data.Xml.assayMatrix
                        { 
                            // The two kinetic layouts differ only in XAxisType, Blank here and
                            // ZeroBased below; XAxisTypeSpecified is set so the axis type counts
                            // as present rather than omitted.
                            Id = "Raw",
                            Type = NormeRex.Data.Xml.assayMatrixType.RateOfChange,
                            XAxisTypeSpecified = true,
                            XAxisType =  NormeRex.Data.Xml.assayMatrixXAxisType.Blank,
                            NumericalFormatting = new NormeRex.Data.Xml.assayMatrixNumericalFormatting()
                            {
                                Type = NormeRex.Data.Xml.assayMatrixNumericalFormattingType.Value,
                                Precision = 3
                            }
                        }
                    }) ;

                yield return new MeasurementsTypeDescription( "Kinetic (with time values)",
                    new[]
                    {
                        new NormeRex.Data.Xml.assayMatrix
                        { 
                            Id = "Raw",
                            Type = NormeRex.Data.Xml.assayMatrixType.RateOfChange,
                            XAxisTypeSpecified = true,
                            XAxisType = NormeRex.Data.Xml.assayMatrixXAxisType.ZeroBased,
                            NumericalFormatting = new NormeRex.Data.Xml.assayMatrixNumericalFormatting()
                            {
                                Type = NormeRex.Data.Xml.assayMatrixNumericalFormattingType.Value,
                                Precision = 3
                            }
                        }
                    });

                yield return new MeasurementsTypeDescription( "Spectral",
                    new[]
                    {
                        new NormeRex.Data.Xml.assayMatrix
                        { 
                            Id = "Raw",
                            Type = NormeRex.Data.Xml.assayMatrixType.SpectralFrequency,
                            NumericalFormatting = new NormeRex.Data.Xml.assayMatrixNumericalFormatting()
                            {
                                Type = NormeRex.Data.Xml.assayMatrixNumericalFormattingType.Value,
                                Precision = 3
                            }
                        }
                    });
            }
        }

        public IEnumerable<MeasurementsTypeDescription> MeasurementTypes
        {
            get
            {
                return _measurementTypes;
            }
        }

        public MeasurementsTypeDescription SelectedMeasurementsType
        {
            get
            {
                return _selectedMesurementsType;
            }
            private set
            {
                // Skipping equal values avoids raising change notifications that would bounce back
                // through the index binding.
                if (_selectedMesurementsType == value) return;

                _selectedMesurementsType = value;
                RaisePropertyChanged(() => SelectedMeasurementsType);
                // The index is derived from the selection, so it must be announced whenever the
                // selection changes.
                RaisePropertyChanged(() => SelectedMeasurementsTypeIndex);
            }
        }

        public int SelectedMeasurementsTypeIndex
        {
            get
            {
                // Yields -1 when the selection is null or not in the list.
                return _measurementTypes.IndexOf( SelectedMeasurementsType );
            }
            set
            {
                // Out-of-range values, such as the -1 a list control sends when its selection is
                // cleared, are ignored so the previous choice stays in place.
                if ( value > -1 && value < _measurementTypes.Count)
                    this.SelectedMeasurementsType = _measurementTypes[ value ];
            }
        }

        public IEnumerable<NormeRex.Data.Xml.ProtocolWizardSettingsTechnology> DetectionTechnologies
        {
            get
            {
                return _detectionTechnologies;
            }
        }

        public NormeRex.Data.Xml.ProtocolWizardSettingsTechnology SelectedDetectionTechnology
        {
            get
            {
                return _selectedDetectionTechnology;
            }
            private set
            {
                if (_selectedDetectionTechnology == value) return;

                _selectedDetectionTechnology = value;
                RaisePropertyChanged(() => SelectedDetectionTechnology);
                RaisePropertyChanged(() => SelectedDetectionTechnologyIndex);
            }
        }

        public int SelectedDetectionTechnologyIndex
        {
            get
            {
                return _detectionTechnologies.IndexOf(SelectedDetectionTechnology);
            }
            set
            {
                // Same guard as the measurement type index: -1 or a value at or beyond Count
                // leaves the current technology selected.
                if (value > -1 && value < _detectionTechnologies.Count)
                    this.SelectedDetectionTechnology = _detectionTechnologies[value];
            }
        }

        private readonly MeasurementsTypeDescription _customMeasurementType;
        private readonly IList<MeasurementsTypeDescription> _measurementTypes;
        private MeasurementsTypeDescription _selectedMesurementsType;
        private readonly IList<NormeRex.Data.Xml.ProtocolWizardSettingsTechnology> _detectionTechnologies;
        private NormeRex.Data.Xml.ProtocolWizardSettingsTechnology _selectedDetectionTechnology;

        /// <summary>
        /// Pairs the display text shown to the user with the matrix templates that choice produces;
        /// the properties are set only through the constructor.
        /// </summary>
        public class MeasurementsTypeDescription
        {
            public MeasurementsTypeDescription( string description, NormeRex.Data.Xml.assayMatrix[] measurements)
            {
                Description = description;
                Measurements = measurements;
            }

            public string Description
            {
                get;
                private set;
            }

            public NormeRex.Data.Xml.assayMatrix[] Measurements
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Runs after the base navigation so that measurements written by an earlier Next do not
        /// remain in the builder when the user returns to this step.
        /// </summary>
        protected override void BackCommandExecute()
        {
            base.BackCommandExecute();

            // Clear out matrices
            _context.Builder.Measurements = new MatrixWithDetectionTechnology[0];
        }

        private MatrixWithDetectionTechnology[] GetMatrices()
        {
            // The cast to a nullable enum lets ?? apply, so a null technology yields Value
            // formatting.
            var numericalFormattingType = (NormeRex.Data.Xml.assayMatrixNumericalFormattingType?)SelectedDetectionTechnology?.Formatting ??
                NormeRex.Data.Xml.assayMatrixNumericalFormattingType.Value;

            // A null technology gives precision 3; for example, a technology with precision 2
            // gives every produced matrix precision 2 whatever its template said.
            var precision = SelectedDetectionTechnology?.Precision ?? 3;

            // Copies only these members of each template, and all resulting matrices share one
            // formatting type, one precision and one technology reference; Dual Endpoint therefore
            // yields two entries with identical formatting.
            var matrices = SelectedMeasurementsType.Measurements.Select( m => new MatrixWithDetectionTechnology()
            {
                Matrix = new NormeRex.Data.Xml.assayMatrix()
                {
                    Id = m.Id,
                    Name = m.Name,
                    Type = m.Type,
                    XAxisTypeSpecified = m.XAxisTypeSpecified,
                    XAxisType = m.XAxisType,
                    NumericalFormatting = new NormeRex.Data.Xml.assayMatrixNumericalFormatting()
                    {
                        Type = numericalFormattingType,
                        Precision = precision
                    }
                },
                Technology = SelectedDetectionTechnology
            }).ToArray();

            return matrices;
        }
	}
}
