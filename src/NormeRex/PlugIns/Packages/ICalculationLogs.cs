namespace NormeRex.PlugIns.Packages
{
    /// <summary>
    /// The calculation logs of a results version, in one of two forms: IXmlLogs (the parsed model)
    /// or IPlainTextLogs (output and error texts).
    /// </summary>
    public interface ICalculationLogs
    {
    }
}
