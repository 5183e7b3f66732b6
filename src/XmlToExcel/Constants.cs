using System.Drawing;

namespace XmlToExcel
{
    /// <summary>
    /// Messages and default colours of the chart renderer.
    /// </summary>
    internal static class Constants
    {
        internal const string EXCEPTIONLOGAXISVALUES = "A logarithmic axis needs a minimum and maximum greater than zero.";
        internal const string DEFAULTBLACKCOLOR = "Black";

        /// <summary>
        /// Series data written to the hidden columns is shown in white, so it does not show on the
        /// sheet.
        /// </summary>
        internal static readonly Color HIDDENTABLEFONTCOLOR = Color.White;
    }
}
