/*
 * Contract for a parser exposing supported measurements, a ParseResult and an array of metadata.
 */
using NormeRex.Data;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal interface IOperationParser
    {
        SupportedMeasurements Measurements { get; }

        ParseResult Parse();

        MetaData[] GetMetaData();
    }
}
