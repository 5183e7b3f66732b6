/*
 * Resolves the standard concentrations for one container of a standard curve fit, choosing a
 * source by the runtime type of the settings item. Multiplate and plain settings parse a CSV
 * string. Multiplex settings first parse the container's CSV and, if that yields nothing, build a
 * dilution series from a start value, a factor and the number of standard samples in the layout.
 * ZContainerIndex selects the container entry, and ZTransformIndex appears one-based in
 * configuration errors.
 */
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Concentrations
{
    internal class ConcentrationResolver
    {
        public ConcentrationResolver(StandardCurveFitSettings settings, Layout layout, int zContainerIndex, int zTransformIndex, ICalculationLoggerBase logger)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            Layout = layout ?? throw new ArgumentNullException(nameof(layout));
            ZContainerIndex = zContainerIndex;
            ZTransformIndex = zTransformIndex;
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        private StandardCurveFitSettings Settings { get; }
        private Layout Layout { get; }
        private int ZContainerIndex { get; }
        private int ZTransformIndex { get; }
        private ICalculationLoggerBase Logger { get; }

        /// <summary>
        /// Multiplate and plain settings return false when no values are found, but the multiplex
        /// branch never returns false: it throws when both the CSV and the generated series fail.
        /// </summary>
        public bool TryGetConcentrations(out double[] concentrations)
        {
            switch (Settings.Item)
            {
                case MultiplateSettings multiplateSettings:
                    return TryGetConcentrations(multiplateSettings, out concentrations);

                case MultiplexSettings multiplexSettings:
                    if (TryGetConcentrations(multiplexSettings, out concentrations))
                        return true;
                    throw EmptyConcentrationsException();

                default:
                    return TryGetConcentrations(Settings.Concentrations, out concentrations);
            }
        }

        private InvalidTransformConfigurationException EmptyConcentrationsException()
        {
            var exception = EmptyConcentrationsException("Concentration values have not been specified for all analytes. <a>Click here</a> to specify concentration values and then recalculate.");
            exception.PropertyName = nameof(Settings.Concentrations);
            return exception;
        }

        private InvalidTransformConfigurationException EmptyConcentrationsException(string message)
        {
            // ZTransformIndex is zero-based, so index 0 is reported to the user as transform 1.
            return new InvalidTransformConfigurationException(message, TransformsInformation.DictionaryInfo[ClassName.StandardCurveFit].DisplayName, ZTransformIndex + 1);
        }

        private bool TryGetConcentrations(MultiplateSettings multiplateSettings, out double[] concentrations)
        {
            // This overload leaves an empty array rather than null when the container index is out
            // of range, unlike the other overloads.
            concentrations = Array.Empty<double>();
            // With 2 container entries and ZContainerIndex 2, Count() is 2, which is less than or
            // equal to 2, so this returns false.
            if (multiplateSettings.Container.Count() <= ZContainerIndex)
                return false;
            return TryGetConcentrations(multiplateSettings.Container[ZContainerIndex].Concentrations, out concentrations);
        }

        private bool TryGetConcentrations(MultiplexSettings multiplexSettings, out double[] concentrations)
        {
            concentrations = null;
            if (multiplexSettings.Container.Count() <= ZContainerIndex)
                return false;
            var str = multiplexSettings.Container[ZContainerIndex].Concentrations;
            if (TryGetConcentrations(str, out concentrations))
                return true;
            return TryGetAutoconcentrations(multiplexSettings, out concentrations);
        }

        private bool TryGetAutoconcentrations(MultiplexSettings multiplexSettings, out double[] concentrations)
        {
            concentrations = null;
            var startConcentration = multiplexSettings.Container[ZContainerIndex].StartConcentration;
            // A non-finite start value cannot seed a series, so this returns false and the public
            // method then throws.
            if (double.IsNaN(startConcentration) || double.IsInfinity(startConcentration))
                return false;
            // ZContainerIndex is passed through GetContainerIndexByPlateIndex before the layout
            // lookup. If there are no standard samples, the result is an empty array and the
            // method still returns true.
            var standardsCount = Layout.SampleGroups(Layout.GetContainerIndexByPlateIndex(ZContainerIndex)).Count(sample => sample.TypeId == Settings.StandardType);
            var concentrationsList = new List<double>();
            for (var i = 0; i < standardsCount; i++)
            {
                concentrationsList.Add(startConcentration);
                // Each value is recorded before the step is applied. With a start of 100, a factor
                // of 2, Divide and 3 standards, the result is 100, 50, 25. Any operation other
                // than Multiply divides.
                startConcentration = multiplexSettings.Operation == PlexesOperation.Multiply ? startConcentration * multiplexSettings.Factor : startConcentration / multiplexSettings.Factor;
            }
            concentrations = concentrationsList.ToArray();
            return true;
        }

        private bool TryGetConcentrations(string concentrationsString, out double[] concentrations)
        {
            concentrations = null;
            // Blank or whitespace input returns false without logging, so an empty multiplex
            // container falls through to the generated series.
            if (string.IsNullOrWhiteSpace(concentrationsString))
                return false;
            try
            {
                // Any exception from parsing is caught. The input text is logged as an error, the
                // logger's return value is discarded, and concentrations is left null with false
                // returned.
                concentrations = CsvFormatter.ReadCsvToDoubles(concentrationsString, null);
                return true;
            }
            catch
            {
                _ = Logger.Write(concentrationsString + " does not represent a valid CSV of Concentrations.", CalculationLogLevel.Error);
                return false;
            }
        }
    }
}
