/*
 * Builds a new set of run details from an assay configuration plus a map of transform parameters.
 * Build creates the assay, user data and layout sections, reusing the configuration's containers,
 * base layout, field containers and raw-data block, then stamps the system section with the
 * current date, time and decimal separator. Parameters split on whether their header has a
 * transform number: numbered ones become the transform number list and table rows, the rest become
 * properties. Both numbered passes enumerate the same dictionary with the same filter, so numbers
 * and table rows line up by position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Rack;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Assays
{
    public class AssayRunDetailsBuilder
    {
        private readonly AssayConfiguration _assayConfiguration;
        /// <summary>
        /// Keyed by parameter header; each value holds the strings for that header, later joined
        /// into CSV.
        /// </summary>
        private readonly Dictionary<ITransformParameterHeader, string[]> _transformParameters;

        public AssayRunDetailsBuilder(AssayConfiguration assayConfiguration, Dictionary<ITransformParameterHeader, string[]> transformParameters)
        {
            _assayConfiguration = assayConfiguration ?? throw new ArgumentNullException(nameof(assayConfiguration));
            // A null map becomes an empty one, which yields no table rows and no properties.
            _transformParameters = transformParameters ?? new Dictionary<ITransformParameterHeader, string[]>();
        }

        private AssayConfiguration AssayConfiguration => _assayConfiguration;
        private Dictionary<ITransformParameterHeader, string[]> TransformParameters => _transformParameters;

        private ConfigParameters ConfigParameters => AssayConfiguration.Parameters;
        private BaseLayout BaseLayout => AssayConfiguration.BaseLayout;
        /// <summary>
        /// Reuses the raw-data block built by AssayConfiguration instead of building a new one.
        /// </summary>
        private AssayRunDetailsAssayUserDataRawData AssayRunDetailsAssayUserDataRawData => AssayConfiguration.RunDetails.Assay.UserData.RawData;
        private Containers<double> Containers => AssayConfiguration.Containers;
        private FieldContainers FieldContainers => AssayConfiguration.FieldContainers;

        public AssayRunDetails Build()
        {
            var details = CreateRunDetails();
            UpdateSystemDetails(details);
            return details;
        }

        private AssayRunDetails CreateRunDetails()
        {
            return new AssayRunDetails {Assay = CreateAssay(), Containers = Containers, Layout = BaseLayout, FieldContainers = FieldContainers};
        }

        private AssayRunDetailsAssay CreateAssay()
        {
            return new AssayRunDetailsAssay {ArrayTransNums = CreateTransformNumbersString(), UserData = CreateUserData()};
        }

        private string CreateTransformNumbersString()
        {
            // For example, headers with transform numbers 2 and 5 plus one without a number give
            // the CSV of 2 and 5, in enumeration order.
            return TransformParameters.Where(cp => cp.Key.TransNum.HasValue).Select(cp => cp.Key.TransNum.Value).ConvertToCsv();
        }

        private AssayRunDetailsAssayUserData CreateUserData()
        {
            var result = new AssayRunDetailsAssayUserData {RawData = AssayRunDetailsAssayUserDataRawData, FieldData = CreateFieldData(ConfigParameters, FieldContainers), Layout = CreateUserLayout(ConfigParameters, BaseLayout, Containers.NumPositions), AnalysisOptions = new AssayRunDetailsAssayUserDataAnalysisOptions()};

            // One escaped CSV row per numbered header, in the same order as the transform numbers
            // string.
            result.TableData = TransformParameters.Where(cp => cp.Key.TransNum.HasValue).Select(cp => CsvFormatter.EscapeAndConvertToCsv(cp.Value)).ToArray();
            // Headers without a transform number become id/value properties, joined without the
            // escaping used for table rows.
            result.Properties = TransformParameters.Where(cp => !cp.Key.TransNum.HasValue).Select(cp => new AssayRunDetailsAssayUserDataItem {Id = cp.Key.Id, Value = cp.Value.ConvertToCsv()}).ToArray();
            return result;
        }

        /// <summary>
        /// validTransformCount receives the containers' position count from CreateUserData.
        /// </summary>
        private AssayRunDetailsAssayUserDataLayout CreateUserLayout(ConfigParameters parameters, BaseLayout baseLayout, int validTransformCount)
        {
            var isMixedMode = false;
            var isString = false;
            // Only a concrete Layout can be in mixed mode; any other base layout is handled as a
            // string layout.
            var layoutType = baseLayout as NormeRex.Data.Layout.LayoutDetails.Layout;
            if (layoutType != null)
            {
                // Mixed mode needs both permission for multiple containers in the configuration
                // and a layout that is itself multiple.
                isMixedMode = parameters.IsMultipleContainerModeAllowed && layoutType.IsMultiple;
            }
            else
            {
                isString = true;
            }

            var type = baseLayout.ToUserLayoutTypeSequence(validTransformCount);
            // The output uses one form or the other: mixed or string layouts send the typed
            // sequence with empty Data, otherwise Data holds the CSV layout and UserLayout is
            // empty.
            var result = new AssayRunDetailsAssayUserDataLayout
            {
                Type = AssayRunDetailsAssayUserDataLayoutType.TextualStringMatrix,
                Data = isMixedMode || isString ? string.Empty : parameters.LayoutDetails.GetCsvLayout(),
                IsMultiple = parameters.IsMultipleContainerModeAllowed,
                IsMultipleSpecified = true,
                UsersLayoutId = "1",
                UserLayout = isMixedMode || isString ? type : UserLayoutHelpers.Empty
            };

            return result;
        }

        private AssayRunDetailsAssayUserDataFieldData CreateFieldData(ConfigParameters parameters, FieldContainers containers)
        {
            if (containers == null)
            {
                return null;
            }

            // Matrix ids count from 1 in name order, so the second name gets "Field 2"; the
            // contents are the raw default field data text.
            return new AssayRunDetailsAssayUserDataFieldData {Contents = new AssayRunDetailsAssayUserDataFieldDataContents {Value = parameters.DefaultFieldData}, MatrixNames = containers.NamesOfMatrices.Select((name, index) => new AssayRunDetailsAssayUserDataFieldDataMatrix {Id = $"Field {index + 1}", Name = name}).ToArray()};
        }

        private void UpdateSystemDetails(AssayRunDetails assayRunDetails)
        {
            // Creates the system section if absent; an existing one is updated in place.
            if (assayRunDetails.System == null)
            {
                assayRunDetails.System = new AssayRunDetailsSystem();
            }

            // The "/" and ":" in these patterns are the current culture's date and time
            // separators; the time uses a 24-hour clock.
            assayRunDetails.System.Date = DateTime.Today.ToString("dd/MM/yyyy");
            assayRunDetails.System.Time = DateTime.Now.ToString("HH:mm");
            assayRunDetails.System.DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }
    }
}
