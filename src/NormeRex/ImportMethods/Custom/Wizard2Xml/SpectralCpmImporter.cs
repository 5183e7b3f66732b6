/*
 * Import setup that reads the spectrum channel counts plus one CPM matrix per isotope.
 */
using NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public class SpectralCpmImporter : ImporterBase
    {
        protected override IParser BuildParser()
        {
            return Factory.BuildComposite(
                Factory.SpectrumChannelCountsMatrix(),
                Factory.Isotope(Factory.CpmMatrix()));
        }
    }
}
