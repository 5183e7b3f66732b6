/*
 * Builds the parsers that turn a deserialized measurement into named matrices, all sharing one
 * Collector. Plain field parsers wrap a per-measurement value as a one-element string array under
 * a fixed matrix name. Isotope parsers are templates: each wraps a factory taking an isotope name,
 * so one numeric or text endpoint parser is made per isotope. Composite builders group parsers so
 * that their matrix definitions and Parse calls fan out together.
 */
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers;
using System;
using System.Runtime.CompilerServices;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public class ParserFactory
    {
        /// <summary>
        /// Matrix names under which the field parsers register their single-value text matrices.
        /// </summary>
        private const string IDMatrixName = "ID";
        private const string RackMatrixName = "Rack";
        private const string RackSizeMatrixName = "RackSize";
        private const string SamplePositionInRackMatrixName = "SamplePositionInRack";
        private const string RepeatMatrixName = "Repeat";
        private const string DetectorMatrixName = "Detector";
        private const string IsHolderDetectedMatrixName = "IsHolderDetected";
        private const string DeadTimePercentMatrixName = "DeadTimePercent";
        private const string SampleBarCodeMatrixName = "SampleBarCode";
        private const string AllChannelCountsMatrixName = "AllChannelCounts";
        private const string LastChannelCountsMatrixName = "LastChannelCounts";
        private const string StartTimeMatrixName = "StartTime";
        private const string SampleCountTimeSecsMatrixName = "SampleCountTimeSecs";
        private const string NumberOfChannelsMatrixName = "NumberOfChannels";
        private const string KevEnergyPerChannelMatrixName = "KevEnergyPerChannel";

        /// <summary>
        /// Shared sink handed to every parser built here, so all results go to the same place.
        /// </summary>
        private Collector Collector { get; }

        /// <summary>
        /// Zero decimal places, used for whole-number endpoints such as Counts, CPM and DPM.
        /// </summary>
        private readonly MatrixNumericalFormatting DP0NumericalFormatting =
            new MatrixNumericalFormatting { Type = MatrixNumericalFormattingType.DecimalPlaces, Precision = 0 };

        /// <summary>
        /// Two decimal places, used for Efficiency and ErrorCpmPercent.
        /// </summary>
        private readonly MatrixNumericalFormatting DP2NumericalFormatting =
            new MatrixNumericalFormatting { Type = MatrixNumericalFormattingType.DecimalPlaces, Precision = 2 };

        public ParserFactory(Collector collector)
        {
            Collector = collector;
        }

        /// <summary>
        /// Groups isotope templates so that they can be expanded per isotope when a measurement is
        /// parsed.
        /// </summary>
        public ICompositeParser Isotope(params IIsotopeParser[] parsers)
            => new IsotopeCompositeParser(parsers);

        public ICompositeParser BuildComposite(params IParser[] parsers)
            => new CompositeParser(parsers);

        /// <summary>
        /// The only factory method here that builds the spectrum channel-count parser rather than a
        /// single field.
        /// </summary>
        public IParser SpectrumChannelCountsMatrix() => new SpectrumChannelCountsMatrixParser(Collector);

        /// <summary>
        /// Text properties are mapped to an empty string when null, so each field matrix always
        /// gets exactly one value per measurement.
        /// </summary>
        public IParser IDMatrix()
            => new FieldParser(Collector, IDMatrixName,
                x => new[] { x.ID ?? string.Empty });

        /// <summary>
        /// Value-typed properties are turned into text with ToString, so these matrices store the
        /// printed number rather than a numeric value.
        /// </summary>
        public IParser RackMatrix()
            => new FieldParser(Collector, RackMatrixName,
                x => new[] { x.Rack.ToString() });

        public IParser RackSizeMatrix()
            => new FieldParser(Collector, RackSizeMatrixName,
                x => new[] { x.RackSize.ToString() });

        public IParser SamplePositionInRackMatrix()
            => new FieldParser(Collector, SamplePositionInRackMatrixName,
                x => new[] { x.SamplePositionInRack.ToString() });

        public IParser RepeatMatrix()
            => new FieldParser(Collector, RepeatMatrixName,
                x => new[] { x.Repeat.ToString() });

        public IParser DetectorMatrix()
            => new FieldParser(Collector, DetectorMatrixName,
                x => new[] { x.Detector.ToString() });

        public IParser IsHolderDetectedMatrix()
            => new FieldParser(Collector, IsHolderDetectedMatrixName,
                x => new[] { x.IsHolderDetected ?? string.Empty });

        public IParser DeadTimePercentMatrix()
            => new FieldParser(Collector, DeadTimePercentMatrixName,
                x => new[] { x.DeadTimePercent ?? string.Empty });

        public IParser SampleBarCodeMatrix()
            => new FieldParser(Collector, SampleBarCodeMatrixName,
                x => new[] { x.SampleBarCode ?? string.Empty });

        public IParser AllChannelCountsMatrix()
            => new FieldParser(Collector, AllChannelCountsMatrixName,
                x => new[] { x.AllChannelCounts ?? string.Empty });

        public IParser LastChannelCountsMatrix()
            => new FieldParser(Collector, LastChannelCountsMatrixName,
                x => new[] { x.LastChannelCounts ?? string.Empty });

        public IParser StartTimeMatrix()
            => new FieldParser(Collector, StartTimeMatrixName,
                x => new[] { x.StartTime ?? string.Empty });

        public IParser SampleCountTimeSecsMatrix()
            => new FieldParser(Collector, SampleCountTimeSecsMatrixName,
                x => new[] { x.SampleCountTimeSecs ?? string.Empty });

        /// <summary>
        /// Reads through SpectrumChannelCounts, so this field comes from the spectrum section
        /// rather than from the measurement itself.
        /// </summary>
        public IParser NumberOfChannelsMatrix()
            => new FieldParser(Collector, NumberOfChannelsMatrixName,
                x => new[] { x.SpectrumChannelCounts.NumberOfChannels.ToString() });

        public IParser KevEnergyPerChannelMatrix()
            => new FieldParser(Collector, KevEnergyPerChannelMatrixName,
                x => new[] { x.SpectrumChannelCounts.KevEnergyPerChannel.ToString() });

        /// <summary>
        /// The lambda receives the isotope name from the composite and builds an endpoint parser
        /// whose matrix name is that isotope name plus "Counts".
        /// </summary>
        public IIsotopeParser CountsMatrix()
            => new IsotopeParser(isotopeName =>
                    new IsotopeEndpointParser(Collector, isotopeName, "Counts", DP0NumericalFormatting,
                        isotope => isotope.Counts.AsArray()));

        public IIsotopeParser CpmMatrix()
            => new IsotopeParser(isotopeName =>
                new IsotopeEndpointParser(Collector, isotopeName, "CPM", DP0NumericalFormatting,
                    isotope => isotope.CPM.AsArray()));

        public IIsotopeParser DpmMatrix()
            => new IsotopeParser(isotopeName =>
                new IsotopeEndpointParser(Collector, isotopeName, "DPM", DP0NumericalFormatting,
                    isotope => isotope.DPM.AsArray()));

        public IIsotopeParser EfficiencyMatrix()
            => new IsotopeParser(isotopeName =>
                new IsotopeEndpointParser(Collector, isotopeName, "Efficiency", DP2NumericalFormatting,
                    isotope => isotope.Efficiency.AsArray()));

        public IIsotopeParser ErrorCpmPercentMatrix()
            => new IsotopeParser(isotopeName =>
                new IsotopeEndpointParser(Collector, isotopeName, "ErrorCpmPercent", DP2NumericalFormatting,
                    isotope => isotope.ErrorCpmPercent.AsArray()));

        /// <summary>
        /// Text isotope values go through IsotopeFieldParser instead of the numeric endpoint
        /// parser, and null becomes an empty string before AsArray.
        /// </summary>
        public IIsotopeParser InfoFlagMatrix()
            => new IsotopeParser(isotopeName =>
                new IsotopeFieldParser(Collector, isotopeName, "InfoFlag",
                    isotope => (isotope.InfoFlag ?? string.Empty).AsArray()));

        public IIsotopeParser DiagnosticInfoMatrix()
            => new IsotopeParser(isotopeName =>
                new IsotopeFieldParser(Collector, isotopeName, "DiagnosticInfo",
                    isotope => (isotope.DiagnosticInfo ?? string.Empty).AsArray()));
    }
}
