/*
 * Turns an assay configuration's transform parameter headers into string arrays of values, keyed
 * by header. Table headers are built by a TableDataBuilder with a sample context that the
 * constructor creates once from the configuration's layout, containers and measurements. Entry
 * headers yield their data as one invariant-culture string, and layout headers yield one formatted
 * string of per-well values. Individual-mode layout headers use stored defaults, parsed against
 * parameter-layout measurements, when these are present; otherwise a single fallback value is
 * repeated over every well. Any other header maps to an empty array.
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
    public class TransformParametersBuilder
    {
        private readonly AssayConfiguration _rawData;
        private readonly SampleDataContext _dataContext;
        private readonly TableDataBuilder _tableDataBuilder;

        public TransformParametersBuilder(AssayConfiguration rawData)
        {
            _rawData = rawData ?? throw new ArgumentNullException(nameof(rawData));
            // This must run after _rawData is set, because Layout, Containers and Measurements all
            // read it; the layout sequence is computed here once and kept in the context.
            _dataContext = new SampleDataContext(Layout, Containers, Measurements);
            _tableDataBuilder = new TableDataBuilder();
        }

        private AssayConfiguration RawData => _rawData;

        private BaseLayout BaseLayout => RawData.BaseLayout;

        private SupportedMeasurements Measurements => RawData.Measurements;

        private Containers<double> Containers => RawData.Containers;

        private TableDataBuilder TableDataBuilder => _tableDataBuilder;

        private SampleDataContext Context => _dataContext;

        public Dictionary<ITransformParameterHeader, string[]> Build(IEnumerable<ITransformParameterHeader> headers)
        {
            // ToDictionary throws on duplicate headers, so each header may appear only once in the
            // input.
            return headers.ToDictionary(x => x, x =>
            {
                switch (x)
                {
                    case ParamTableDetails detail:
                        return BuildContent(detail);
                    case ParamEntryDetails entryDetails:
                        return new[] { entryDetails.Data.ToString(CultureInfo.InvariantCulture) };
                    case ParamLayoutDetails layoutDetails:
                        return BuildContent(layoutDetails);
                    default:
                        return Array.Empty<string>();
                }
            });
        }

        private string[] BuildContent(ParamLayoutDetails layoutDetails)
        {
            Containers<double> containers = null;
            double defaultValue = 0;

            // Only individual mode reads defaults; in any other mode containers stays null and
            // every well gets 0.
            if (layoutDetails.Mode == assaySectionParamLayoutMode.Individuell)
            {
                if (!string.IsNullOrEmpty(layoutDetails.DefaultValues))
                {
                    // Any parse failure surfaces as AssayDataInvalidException, with the original
                    // exception kept as the inner exception.
                    try
                    {
                        var itemMeasurements = BuildItemMeasurements();
                        containers = layoutDetails.DefaultValues.Parse(itemMeasurements, BaseLayout);
                    }
                    catch (Exception exc)
                    {
                        throw new AssayDataInvalidException("Initial ParamLayout Default values could not be recognized.", exc);

                    }
                }
                // Like entries, this is read culture-neutral. If parsing fails,
                // defaultValue becomes 0. It is only used when no stored defaults were parsed.
                var x = double.TryParse(layoutDetails.DefaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out defaultValue);
            }

            if (containers == null)
            {
                var numWells = Measurements.GetNumWells();
                // As a fallback, one container is built whose positions all hold defaultValue; for
                // example, GetNumWells returning 3 with DefaultValue "1.5" gives three positions
                // of 1.5.
                containers = new Containers<double>(new Container<double>(new Matrix1D<double>(Enumerable.Repeat(defaultValue, numWells).Select(x => new Position1D<double>(x)))));
            }

            // The whole layout is serialized into one string and returned as a one-element array.
            var newValue = containers.Format(Measurements);

            var result = new string[1];
            result[0] = newValue;

            return result;
        }

        private SupportedMeasurements BuildItemMeasurements()
        {
            // Parameter-layout measurements take the assay's width, height, plex-container and
            // rack settings, so stored defaults are parsed with the assay's dimensions.
            return SupportedMeasurements.GetParamLayoutMeasurements(Measurements.Width, Measurements.Height, Measurements.UsePlexContainers, Measurements.IsRack);
        }

        private string[] BuildContent(ParamTableDetails layoutDetails)
        {
            // The shared context is reused for every table header, and only the Values array of
            // the built table is returned.
            var content = TableDataBuilder.Build(Context, layoutDetails, null);

            return content.Values;
        }

        private Layout.LayoutDetails.Layout Layout => BaseLayout.ToLayoutSequence(Containers.NumPositions);
    }
}
