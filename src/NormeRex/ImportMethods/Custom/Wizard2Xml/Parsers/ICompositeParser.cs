namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Parsers
{
    /// <summary>
    /// A parser made of other parsers.
    /// </summary>
    public interface ICompositeParser : IParser
    {
    }
}
