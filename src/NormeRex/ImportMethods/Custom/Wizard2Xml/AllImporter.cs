/*
 * Builds the parser that imports every supported readout: a composite of sixteen matrix parsers
 * plus an isotope parser that takes seven more. ImporterBase calls BuildParser once per parse run,
 * right after it creates a new Collector and Factory. Each parser made here therefore sends its
 * values into that run's Collector.
 */
using NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public class AllImporter : ImporterBase
    {
        /// <summary>
        /// Each matrix parser adds a matrix to the result as it collects data. The matrix
        /// definitions that are reported come from this composite through
        /// Parser.GetMatrixDefinitions.
        /// </summary>
        protected override IParser BuildParser() =>
            Factory.BuildComposite(
                Factory.SpectrumChannelCountsMatrix(),
                Factory.IDMatrix(),
                Factory.RackMatrix(),
                Factory.RackSizeMatrix(),
                Factory.SamplePositionInRackMatrix(),
                Factory.RepeatMatrix(),
                Factory.DetectorMatrix(),
                Factory.IsHolderDetectedMatrix(),
                Factory.DeadTimePercentMatrix(),
                Factory.SampleBarCodeMatrix(),
                Factory.AllChannelCountsMatrix(),
                Factory.LastChannelCountsMatrix(),
                Factory.StartTimeMatrix(),
                Factory.SampleCountTimeSecsMatrix(),
                Factory.NumberOfChannelsMatrix(),
                Factory.KevEnergyPerChannelMatrix(),

                Factory.Isotope(
                    Factory.CountsMatrix(),
                    Factory.CpmMatrix(),
                    Factory.DpmMatrix(),
                    Factory.EfficiencyMatrix(),
                    Factory.ErrorCpmPercentMatrix(),
                    Factory.InfoFlagMatrix(),
                    Factory.DiagnosticInfoMatrix()
                    )
                );
    }
}
