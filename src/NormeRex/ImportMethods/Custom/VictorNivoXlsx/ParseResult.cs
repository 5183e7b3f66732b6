/*
 * Holds parsed container data together with an array of container ids; both are set only in the
 * constructor.
 */
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal class ParseResult
    {
        public Containers<double> Data { get; }
        public string[] ContainerIds { get; }

        public ParseResult(Containers<double> data, string[] containerIds)
        {
            Data = data;
            ContainerIds = containerIds;
        }
    }
}
