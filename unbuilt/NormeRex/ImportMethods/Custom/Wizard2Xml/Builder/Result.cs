/*
 * Turns a Wizard2Xml measurement model and a chosen set of matrix names into labelled matrices and
 * the descriptions that go with them. The internal constructor takes the lists from MatrixBuilder,
 * and Build asks the parser for every matrix, per isotope and per measurement, keeping only those
 * it returns non-null. Afterwards BuildSupportedMeasurements, BuildContainers and
 * BuildFieldContainers read the same stored lists in the same order, so a matrix's position and
 * name agree across the three outputs. BuildMetaData only forwards to the data.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Parser;
using MeasurmentMatrix = NormeRex.ImportMethods.Custom.Wizard2Xml.Builder.IsotopeMatrices.MeasurmentMatrix<double>;
using FieldDataMatrix = NormeRex.ImportMethods.Custom.Wizard2Xml.Builder.IsotopeMatrices.MeasurmentMatrix<string>;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Builder
{
    public class Result
    {
        readonly List<string> _doublePropertyNames = new List<string>();
        readonly List<string> _stringPropetryNames = new List<string>();
        readonly List<string> _customMatrices      = new List<string>();
        readonly List<string> _isStringMeasurementMatrix   = new List<string>();

        readonly WizardMeasurementData _data;
        readonly IDataParser _dataParser;

        /// <summary>
        /// Filled by Build and its two helpers and read by the three output methods; nothing else
        /// adds to them.
        /// </summary>
        readonly List<IsotopeMatrices> _isotopMatrices             = new List<IsotopeMatrices>();
        readonly List<MeasurmentMatrix> _spectrumMatrices          = new List<MeasurmentMatrix>();
        readonly List<FieldDataMatrix> _fieldDataMatrices          = new List<FieldDataMatrix>();

        /// <summary>
        /// With no spectrum, isotope or field matrix at all, reports the
        /// layout with an empty matrix list.
        /// </summary>
        public SupportedMeasurements BuildSupportedMeasurements()
        {
            int rows, cols;
            _data.GetLayoutSize(out rows, out cols);

            // Every isotope and the field data are checked; the empty path is taken only when no
            // matrix of any kind was built.
            if (_spectrumMatrices.Count == 0 && _fieldDataMatrices.Count == 0 && _isotopMatrices.All(m => m.MeasurmentMatrices.Count == 0 && m.FieldDataMatrices.Count == 0))
                return new SupportedMeasurements(
                    new assayMatrix[0],
                    rows,
                    cols,
                    false,
                    true);

            var assayMatrixList = new List<assayMatrix>();


            // Spectrum and per-isotope numeric matrices share one counter. With one spectrum and
            // two isotopes of two matrices each, the Ids run Raw1 for the spectrum, then Raw2 to
            // Raw5, which is the same order BuildContainers uses.
            var i=0;
            foreach (var spectrumMatrix in _spectrumMatrices)
            {
                assayMatrixList.Add(
                    new assayMatrix()
                    {
                        Id = "Raw" + (i+=1),
                        Name = GetMatrixName(string.Empty, spectrumMatrix),
                        Type = spectrumMatrix.Type,
                        XAxisTitle = "Spectrum Channel",
                        YAxisTitle = "Counts"
                    });
            }

            foreach (var isotope in _isotopMatrices)
            {
                foreach (var measurementMatrix in isotope.MeasurmentMatrices)
                {
                    assayMatrixList.Add(
                        new assayMatrix()
                        {
                            Id = "Raw" + (i+=1),
                            Name = GetMatrixName(isotope.IsotopeName, measurementMatrix),
                            Type = measurementMatrix.Type,
                        });
                }
            }

            // The counter restarts, so string matrices are numbered Field1, Field2 and so on:
            // first the per-measurement ones, then each isotope's, matching BuildFieldContainers.
            i=0;
            foreach (var fieldDataMatrix in _fieldDataMatrices)
            {
                assayMatrixList.Add(
                    new assayMatrix()
                    {
                        Id = "Field" + (i+=1),
                        Name = GetMatrixName(string.Empty, fieldDataMatrix),
                        Type = fieldDataMatrix.Type,
                    });
            }
            foreach (var isotope in _isotopMatrices)
            {
                foreach (var fielDataMatrix in isotope.FieldDataMatrices)
                {
                    assayMatrixList.Add(
                        new assayMatrix()
                        {
                            Id = "Field" + (i+=1),
                            Name = GetMatrixName(isotope.IsotopeName, fielDataMatrix),
                            Type = fielDataMatrix.Type,
                        });
                }
            }

            return new SupportedMeasurements(
                assayMatrixList.ToArray(),
                rows,
                cols,
                false,
                true);
        }

        /// <summary>
        /// Collects only the numeric matrices, the spectrum first and then each isotope's in Build
        /// order, alongside names from GetMatrixName. String matrices go to BuildFieldContainers
        /// instead.
        /// </summary>
        public Containers<double> BuildContainers()
        {
            var matrices = new List<IMatrix<double>>();
            var names = new List<string>();

            foreach (var spectrumMatrix in _spectrumMatrices)
            {
                matrices.Add(spectrumMatrix.Matrix);
                names.Add(GetMatrixName(string.Empty, spectrumMatrix));
            }

            foreach (var isotop in _isotopMatrices)
            {
                foreach (var measurmentMatrix in isotop.MeasurmentMatrices)
                {
                    matrices.Add(measurmentMatrix.Matrix);
                    names.Add(GetMatrixName(isotop.IsotopeName, measurmentMatrix));
                }
            }

            return
                new Containers<double>(
                    new NormeRex.Data.Pmc.Container<double>(matrices),
                    names);
        }

        /// <summary>
        /// Uses the same order as the Field Ids in BuildSupportedMeasurements: per-measurement
        /// string matrices first, then each isotope's string matrices.
        /// </summary>
        public FieldContainers BuildFieldContainers()
        {
            var matrices = new List<IMatrix<string>>();
            var names = new List<string>();

            foreach (var stringMatrix in _fieldDataMatrices)
            {
                matrices.Add(stringMatrix.Matrix);
                names.Add(GetMatrixName(string.Empty, stringMatrix));
            }

            foreach (var isotop in _isotopMatrices)
            {
                foreach (var stringMatrix in isotop.FieldDataMatrices)
                {
                    matrices.Add(stringMatrix.Matrix);
                    names.Add(GetMatrixName(isotop.IsotopeName, stringMatrix));
                }
            }

            return
                new FieldContainers(
                    new NormeRex.Data.Pmc.Container<string>(matrices),
                    names);
        }

        public IEnumerable<MetaData> BuildMetaData(string filePath)
        {
            return _data.GetMetaData(filePath);
        }

        /// <summary>
        /// Keeps a Result from being created without data; instances come from the internal
        /// constructor through MatrixBuilder.Build.
        /// </summary>
        Result()
        {
        }

        /// <summary>
        /// Stores the caller's list instances in place of the empty ones from the field
        /// initialisers, so the names are those selected on the builder at the time Build runs.
        /// </summary>
        internal Result(
            WizardMeasurementData data, 
            List<string> doublePropNames,
            List<string> stringPropNames,
            List<string> customMatrices, 
            List<string> isStringMeasurementMatrix,
            IDataParser dataParser)
        {
            _data = data;
            _dataParser = dataParser;
            _doublePropertyNames = doublePropNames;
            _stringPropetryNames = stringPropNames;
            _customMatrices      = customMatrices;
            _isStringMeasurementMatrix = isStringMeasurementMatrix;
        }

        internal Result Build()
        {
            // IsotopeList must be non-null. Each isotope gets its own IsotopeMatrices, and an
            // isotope for which the parser returns nothing still stays in the list with empty
            // matrix lists.
            foreach (var isotop in _data.IsotopeList)
            {
                _isotopMatrices.Add(new IsotopeMatrices(isotop.Name));

                // Last() is the entry just added, so the helpers fill the matrices of the current
                // isotope.
                var isotopMatrices = _isotopMatrices.Last();

                BuildDoubleMatrices(isotop, isotopMatrices);
                BuildStringMatrices(isotop, isotopMatrices);
            }

            // Per-measurement names are built once for the whole run, not once per isotope.
            foreach (var customMatrix in _customMatrices)
            {
                if (customMatrix == Builder.MatrixBuilder.SpectrumChannelCountsMatrixName)
                {
                    var matrix = _dataParser.GetSpectralMatrix(_data);
                    // A null spectral matrix is skipped without adding anything. The continue also
                    // skips the string check, which the spectrum name never passes because its Add
                    // method does not mark it.
                    if (matrix == null)
                        continue;
                    _spectrumMatrices.Add(new MeasurmentMatrix(customMatrix, matrix, assayMatrixType.SpectralMatrix));
                }
                // Not else-if: routing depends on membership in _isStringMeasurementMatrix, so any
                // custom name other than the spectrum is built only when it is marked there.
                if (_isStringMeasurementMatrix.Contains(customMatrix))
                {
                    var matrix = _dataParser.GetStringMeasurementMatrix(_data, customMatrix);
                    if (matrix != null)
                        _fieldDataMatrices.Add(new NormeRex.ImportMethods.Custom.Wizard2Xml.Builder.IsotopeMatrices.MeasurmentMatrix<string>(customMatrix, matrix, assayMatrixType.StringMatrix));   
                }
            }
            return this;
        }

        void BuildStringMatrices(WizardMeasurementDataIsotope dataIsotope, IsotopeMatrices isotop)
        {
            foreach (var stringProp in _stringPropetryNames)
            {
                // The parser receives the isotope name and the property name; a null result means
                // that matrix is left out for this isotope.
                var matrix = _dataParser.GetStringMatrix(_data, dataIsotope.Name, stringProp);
                if (matrix != null)
                    isotop.FieldDataMatrices.Add(new NormeRex.ImportMethods.Custom.Wizard2Xml.Builder.IsotopeMatrices.MeasurmentMatrix<string>(stringProp, matrix, assayMatrixType.StringMatrix));
            }
        }

        /// <summary>
        /// Numeric per-isotope matrices are created without a type argument, so their Type is the
        /// default of assayMatrixType, while spectrum and string matrices set theirs explicitly.
        /// </summary>
        void BuildDoubleMatrices(WizardMeasurementDataIsotope dataIsotope, IsotopeMatrices isotop)
        {
            foreach (var stringProp in _doublePropertyNames)
            {
                var matrix = _dataParser.GetEndpointMatrix(_data, dataIsotope.Name, stringProp);
                if (matrix != null)
                    isotop.MeasurmentMatrices.Add(new IsotopeMatrices.MeasurmentMatrix<double>(stringProp, matrix));
            }
        }

        /// <summary>
        /// Prefixes the isotope name with a space, e.g. isotope Iso1 and matrix CPM give Iso1 CPM.
        /// A null or empty isotope name, as passed for spectrum and per-measurement matrices, gives
        /// just the matrix name.
        /// </summary>
        static string GetMatrixName<T>(string isotopeName, IsotopeMatrices.MeasurmentMatrix<T> matrix)
        {
            return !string.IsNullOrEmpty(isotopeName) ? isotopeName + " " + matrix.Name : matrix.Name;
        }
    }
}
