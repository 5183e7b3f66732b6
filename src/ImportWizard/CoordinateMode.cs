using System.ComponentModel;

namespace ImportWizard
{
    /// <summary>
    /// How a coordinate is presented.
    /// </summary>
    internal enum CoordinateMode
    {
        /// <summary>
        /// The Description text is the display label; the explicit values keep stored modes stable.
        /// </summary>
        [Description("Position")]
        Position = 0,

        [Description("Point")]
        Point = 1,
    }
}
