namespace HtmlConversion
{
    /// <summary>
    /// Options of a conversion of an HTML report (the Manta2 report conversion's options derive from it and add their own).
    /// </summary>
    public class HtmlConversionOptions
    {
    }
}
