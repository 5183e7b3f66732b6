/*
 * Validates a deserialized measurement file and turns its per-sample measurement records into flat
 * Matrix1D lists. Every matrix getter first requires one consistent integer rack width and
 * non-empty isotope and measurement lists, then builds a skeleton with GetMatrixDataModel holding
 * each rack number with a single repeat 1, fills that repeat's position dictionary measurement by
 * measurement, and flattens it with FormatMatrixFromDataStructure. Measurements whose rack or
 * repeat is not an integer, or whose repeat is not 1, are skipped, so later repeats never reach
 * the output. IsCompatible uses the compatibility parser to compare the file's supported
 * measurements with those of the import context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Builder;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Parser;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public static class Wizard2XmlExtentions
    {
        #region Private Variables

        /// <summary>
        /// Fallback layout width used by GetLayoutSize when the measurements do not share one
        /// integer rack width.
        /// </summary>
        private const int LayoutWidthDefault = 12;
        /// <summary>
        /// Layout height; GetLayoutSize returns this whatever the file holds.
        /// </summary>
        private const int LayoutHeightDefault = 8;

        #endregion

        #region Public Methods

        /// <summary>
        /// Determine whether the XML data file is compatible with the file structure
        /// </summary>
        public static bool IsCompatible(string methodName, string path, ImportContext context, Func<WizardMeasurementData, IDataParser, Result> getBuilderResult)
        {
            // Any failure other than MeasurementsIncompatibleException, such as a read or
            // deserialization error, ends in the general catch and yields false.
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                    return false;

                var measurementData = NormeRexObjectSerializer.DeserializeFile<WizardMeasurementData>(path, true);
                if (measurementData == null)
                    return false;

                // -1 means no measurements, an unparseable RackSize or racks of differing widths;
                // such files are rejected.
                if (measurementData.IdentifyRackWidth() == -1)
                    return false;

                // With no context or no measurement list to compare against, a file passing the
                // checks above is accepted by the final return true.
                if (context?.Measurements != null)
                {
                    // The compatibility parser gives the real layout size but empty value
                    // matrices, so only the file's structure reaches the builder.
                    var result = getBuilderResult(measurementData, ParserManager.CompatibilityParser);
                    var supportedMeasurements = result.BuildSupportedMeasurements();
                    
                    var compareResult = context.Measurements.Compare(supportedMeasurements);

                    if (compareResult.AreEqual)
                        return true;

                    // This means that the file may or may not be compatible, but missing measurement data - let Import method decide what to do
                    if (compareResult.IsMissingFieldData)
                        return true;

                    // Differences other than missing field data are reported by throwing; the
                    // first catch lets this escape to the caller instead of turning it into false.
                    throw new MeasurementsIncompatibleException(compareResult.ErrorMessage, supportedMeasurements, methodName);
                }
            }
            catch (MeasurementsIncompatibleException)
            {
                // This is just to make sure that it doesn't allow it to go into the return false catch block below
                throw;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the RackSize shared by every measurement, or -1. Example: sizes "12","12" give
        /// 12; "12","10" or "12","x" give -1; an empty list also gives -1 because width is never
        /// set.
        /// </summary>
        public static int IdentifyRackWidth(this WizardMeasurementData measurementData)
        {
            if (measurementData?.MeasurementList?.Measurement == null)
                return -1;

            var width = -1;

            foreach (var measurement in measurementData.MeasurementList.Measurement)
            {
                if (!int.TryParse(measurement.RackSize, out int rackWidth))
                    return -1;

                // The first measurement fixes the width that all later ones must match.
                if (width == -1)
                {
                    width = rackWidth;
                }
                else if (rackWidth != width)
                {
                    return -1;
                }
            }

            return width;
        }

        /// <summary>
        /// Lazy iterator: the default metadata for the path comes first, even when the data is
        /// null, followed by eight properties read by name; nothing runs until the sequence is
        /// enumerated.
        /// </summary>
        public static IEnumerable<MetaData> GetMetaData(this WizardMeasurementData measurementData, string path)
        {
            foreach (var item in MetaDataHelper.GetDefaultMetaData(path))
                yield return item;

            if (measurementData == null)
                yield break;

            yield return measurementData.GetMetaDataByName(nameof(WizardMeasurementData.WizardSoftwareVersion));
            yield return measurementData.GetMetaDataByName(nameof(WizardMeasurementData.MeasuredBy));
            yield return measurementData.GetMetaDataByName(nameof(WizardMeasurementData.InstrumentSerialNumber));
            yield return measurementData.GetMetaDataByName(nameof(WizardMeasurementData.ProtocolName));
            yield return measurementData.GetMetaDataByName(nameof(WizardMeasurementData.ProtocolID));
            yield return measurementData.GetMetaDataByName(nameof(WizardMeasurementData.ProtocolCustomRunId));
            yield return measurementData.GetMetaDataByName(nameof(WizardMeasurementData.CpmAssayRunId));
            yield return measurementData.GetMetaDataByName(nameof(WizardMeasurementData.AssayMeasurementId));
        }

        private static MetaData GetMetaDataByName(this WizardMeasurementData measurementData, string name)
        {
            // Reads the property by reflection; a missing property or a null value gives an empty
            // string rather than failing.
            var value = measurementData?.GetType().GetProperty(name)?.GetValue(measurementData, null)?.ToString() ?? "";

            // The property name is passed as both of the first two arguments.
            return new MetaData(name, name, value);
        }

        /// <summary>
        /// Builds one entry per sample position from the named property of the named isotope, using
        /// repeat 1 only; returns null for an empty property name or for data failing
        /// IsMeasurementsDataValid.
        /// </summary>
        public static Matrix1D<double> GetEndpointMatrix(this WizardMeasurementData measurementData, string isotopName, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return null;

            var width = measurementData.IdentifyRackWidth();
            if (!measurementData.IsMeasurementsDataValid(width))
                return null;

            var model = measurementData.GetMatrixDataModel<double>();

            foreach (var measurement in measurementData.MeasurementList.Measurement)
            {
                // A rack or repeat that is not an integer, or a repeat other than 1, is skipped
                // because the skeleton has no slot for it.
                if (!measurement.GetRackAndRepeat(out int rack, out int repeat) || repeat != 1)
                    continue;

                foreach (var isotope in measurement.IsotopeList)
                {
                    if (isotope.Name != isotopName)
                        continue;

                    var value = Convert.ToDouble(isotope.GetType().GetProperty(propertyName)?.GetValue(isotope, null), CultureInfo.InvariantCulture);

                    // Not null here, because every integer rack has a repeat 1 in the skeleton; a
                    // repeated isotope name at the same position overwrites the earlier value.
                    var positions = model.GetPositions(rack, repeat);
                    // The number is written as invariant-culture text so SetPosition can read it
                    // back through CsvFormatter, e.g. 1234.5 becomes "1234.5"; a holder not
                    // detected marks the position as flagged.
                    SetPosition(value.ToString(CultureInfo.InvariantCulture), measurement.SamplePositionInRack, positions, !measurement.GetIsHolderDetected());
                }
            }

            return new Matrix1D<double>(model.FormatMatrixFromDataStructure<double>());
        }

        /// <summary>
        /// String counterpart of GetEndpointMatrix; the sample position is parsed before the
        /// isotope loop, and measurements whose position is not an integer are skipped.
        /// </summary>
        public static Matrix1D<string> GetStringMatrix(this WizardMeasurementData measurementData, string isotopName, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return null;

            var width = measurementData.IdentifyRackWidth();
            if (!measurementData.IsMeasurementsDataValid(width))
                return null;

            var model = measurementData.GetMatrixDataModel<string>();

            foreach (var measurement in measurementData.MeasurementList.Measurement)
            {
                if (!measurement.GetRackAndRepeat(out int rack, out int repeat) || repeat != 1)
                    continue;

                if (!int.TryParse(measurement.SamplePositionInRack, out int position))
                    continue;

                var positions = model.GetPositions(rack, repeat);

                foreach (var isotope in measurement.IsotopeList)
                {
                    if (isotope.Name != isotopName)
                        continue;

                    var valueObject =  isotope.GetType().GetProperty(propertyName)?.GetValue(isotope, null);
                    var value = valueObject?.ToString() ?? string.Empty;

                    // The SampleMeasured flag is written as an empty string, so only other flag
                    // values appear as text.
                    if (valueObject is IsotopeFlag isotopeFlag && isotopeFlag == IsotopeFlag.SampleMeasured)
                        value = string.Empty;

                    // Adds or replaces the entry, so a later matching isotope at the same position
                    // wins; IsFlagged is not set on these entries.
                    if (!positions.ContainsKey(position))
                        positions.Add(position, null);

                    positions[position] = new PositionDataModel<string> { value };
                }
            }

            return new Matrix1D<string>(model.FormatMatrixFromDataStructure<string>());
        }

        /// <summary>
        /// Like GetStringMatrix, but reads the named property from the measurement record itself,
        /// so each position gets a single value independent of isotopes.
        /// </summary>
        public static Matrix1D<string> GetStringMatrixFromMeasurement(this WizardMeasurementData measurementData, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return null;

            var width = measurementData.IdentifyRackWidth();
            if (!measurementData.IsMeasurementsDataValid(width))
                return null;

            var model = measurementData.GetMatrixDataModel<string>();

            foreach (var measurement in measurementData.MeasurementList.Measurement)
            {
                if (!measurement.GetRackAndRepeat(out int rack, out int repeat) || repeat != 1)
                    continue;

                var positions = model.GetPositions(rack, repeat);

                if (int.TryParse(measurement.SamplePositionInRack, out int position))
                {
                    if (!positions.ContainsKey(position))
                        positions.Add(position, null);

                    // A missing property or a null value ends as an empty string.
                    var value = Convert.ToString(measurement.GetType().GetProperty(propertyName)?.GetValue(measurement, null), CultureInfo.InvariantCulture) ?? string.Empty;
                    positions[position] = new PositionDataModel<string> { value };
                }
            }

            return new Matrix1D<string>(model.FormatMatrixFromDataStructure<string>());
        }

        /// <summary>
        /// Each repeat-1 measurement contributes its spectrum channel counts, a CSV string that
        /// SetPosition parses into a list of doubles, flagged when the holder was not detected.
        /// </summary>
        public static Matrix1D<double> GetSpectralMatrix(this WizardMeasurementData measurementData)
        {
            var width = measurementData.IdentifyRackWidth();
            if (!measurementData.IsMeasurementsDataValid(width))
                return null;

            var model = measurementData.GetMatrixDataModel<double>();

            foreach (var measurement in measurementData.MeasurementList.Measurement)
            {
                if (!measurement.GetRackAndRepeat(out int rack, out int repeat) || repeat != 1)
                    continue;

                var positions = model.GetPositions(rack, repeat);

                SetPosition(measurement.SpectrumChannelCounts.Value, measurement.SamplePositionInRack, positions, !measurement.GetIsHolderDetected());
            }

            return new Matrix1D<double>(model.FormatMatrixFromDataStructure<double>());
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns false when either number is not an integer. repeat is set to 1 first because an
        /// out parameter must hold a value when the rack parse fails; a failed repeat parse leaves
        /// it 0.
        /// </summary>
        private static bool GetRackAndRepeat(this WizardMeasurementDataMeasurementListMeasurement measurements, out int rack, out int repeat)
        {
            repeat = 1;
            if (!int.TryParse(measurements.Rack, out rack))
                return false;

            if (!int.TryParse(measurements.Repeat, out repeat))
                return false;

            return true;
        }

        /// <summary>
        /// Stores the parsed list under the integer sample position, replacing any earlier entry. A
        /// value that is empty or cannot be parsed still occupies the position with an empty,
        /// unflagged entry; a non-integer position stores nothing.
        /// </summary>
        private static void SetPosition(string value, string samplePositionInRack, Dictionary<int, PositionDataModel<double>> positions, bool isFlagged)
        {
            var position = GetPosition(value);
            if (!int.TryParse(samplePositionInRack, out int pos))
                return;

            if (position == null)
            {
                if (!positions.ContainsKey(pos))
                    positions.Add(pos, null);

                positions[pos] = new PositionDataModel<double>();
                return;
            }

            if (!positions.ContainsKey(pos))
                positions.Add(pos, null);

            positions[pos] = position;
            // The flag is set on the stored object, so FormatMatrixFromDataStructure carries it
            // into the output.
            position.IsFlagged = isFlagged;
        }

        /// <summary>
        /// Any parse exception is caught and reported as null, which SetPosition turns into an
        /// empty entry.
        /// </summary>
        private static PositionDataModel<double> GetPosition(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            try
            {
                return new PositionDataModel<double>(CsvFormatter.ReadCsvToDoubles(value));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Width is the shared rack width, or 12 when IdentifyRackWidth returns -1; height is
        /// always 8, so racks of width 10 give 10 x 8.
        /// </summary>
        public static void GetLayoutSize(this WizardMeasurementData measurementData, out int width, out int height)
        {
            var rackWidth = measurementData.IdentifyRackWidth();

            width = rackWidth != -1 ? rackWidth : LayoutWidthDefault;
            height = LayoutHeightDefault;
        }

        /// <summary>
        /// Gate for every matrix getter: width must not be -1, and both the isotope list and the
        /// measurement list must be non-empty.
        /// </summary>
        private static bool IsMeasurementsDataValid(this WizardMeasurementData measurementData, int width)
        {
            return width != -1 &&
                measurementData?.IsotopeList != null && measurementData.IsotopeList.Length > 0 &&
                measurementData.MeasurementList?.Measurement != null && measurementData.MeasurementList.Measurement.Length > 0;
        }

        /// <summary>
        /// Treats the holder as detected unless IsHolderDetected parses as false. Example: "False"
        /// gives false, while "", null or "yes" fail to parse and give true; the initial true is
        /// overwritten by TryParse, so the negated parse result supplies the default.
        /// </summary>
        private static bool GetIsHolderDetected(this WizardMeasurementDataMeasurementListMeasurement measurement)
        {
            var val = true;
            return !bool.TryParse(measurement.IsHolderDetected, out val) || val;
        }

        /// <summary>
        /// Skips any rack number that is not an integer; callers first pass
        /// IsMeasurementsDataValid, which needs a valid width but does not check rack numbers.
        /// </summary>
        private static IEnumerable<int> IdentifyRacks(this WizardMeasurementData measurementData)
        {
            if (measurementData?.MeasurementList?.Measurement == null)
                return null;

            // The set removes duplicate rack numbers.
            var racks = new HashSet<int>();

            foreach (var measurement in measurementData.MeasurementList.Measurement)
            {
                if (!int.TryParse(measurement.Rack, out int rack))
                    continue;

                racks.Add(rack);
            }

            return racks;
        }

        /// <summary>
        /// Collects the distinct repeat numbers of one rack, or returns null when any measurement's
        /// rack, or a matching measurement's repeat, is not an integer.
        /// </summary>
        private static IEnumerable<int> IdentifyRepeats(this WizardMeasurementData measurementData, int rackId)
        {
            if (measurementData?.MeasurementList?.Measurement == null)
                return null;

            var repeats = new HashSet<int>();

            foreach (var measurement in measurementData.MeasurementList.Measurement)
            {
                if (!int.TryParse(measurement.Rack, out int rack))
                    return null;

                if (rackId != rack)
                    continue;

                if (!int.TryParse(measurement.Repeat, out int repeat))
                    return null;

                repeats.Add(repeat);
            }

            return repeats;
        }

        /// <summary>
        /// Builds the empty skeleton: one rack per distinct rack number, each with a single repeat
        /// 1 and an empty position dictionary.
        /// </summary>
        private static MatrixDataModel<T> GetMatrixDataModel<T>(this WizardMeasurementData measurementData)
        {
            var model = new MatrixDataModel<T>();

            foreach (var rackId in IdentifyRacks(measurementData).Distinct())
            {
                var rack = new MatrixDataModel<T>.MatrixRackDataModel<T>();
                rack.Rack = rackId;

                // Only repeat 1 is created, matching the getters that skip other repeats; a
                // measurement with repeat 2 has no slot.
                foreach(var repeatId in new int[]{ 1 })
                {
                    var repeat = new MatrixDataModel<T>.MatrixRepeatDataModel<T>
                    {
                        Repeat = repeatId
                    };

                    rack.Repeats.Add(repeat);
                }

                model.Racks.Add(rack);
            }

            return model;
        }

        /// <summary>
        /// Returns the position dictionary of the given rack and repeat, or null when either is
        /// absent from the skeleton.
        /// </summary>
        private static Dictionary<int, PositionDataModel<T>> GetPositions<T>(this MatrixDataModel<T> model, int rack, int repeat)
        {
            var rackData = model.Racks.FirstOrDefault(r => r.Rack == rack);
            if (rackData == null)
                return null;

            var repeatData = rackData.Repeats.FirstOrDefault(r => r.Repeat == repeat);

            return repeatData?.Positions;
        }

        /// <summary>
        /// Flattens the model into one list: racks ascending, then repeats ascending, then
        /// positions in the dictionary's enumeration order rather than by position number. Example:
        /// racks 2 and 1 put rack 1's entries first. Each entry wraps the stored values and carries
        /// over its IsFlagged value.
        /// </summary>
        private static List<Position1D<T>> FormatMatrixFromDataStructure<T>(this MatrixDataModel<T> data)
        {
            var values = new List<Position1D<T>>();
            foreach (var rack in data.Racks.OrderBy(r => r.Rack))
            {
                foreach (var repeat in rack.Repeats.OrderBy(r => r.Repeat))
                {
                    foreach (var position in repeat.Positions)
                    {
                        values.Add(new Position1D<T>(position.Value) { IsFlagged = position.Value.IsFlagged });
                    }
                }
            }

            return values;
        }

        #endregion
    }
}
