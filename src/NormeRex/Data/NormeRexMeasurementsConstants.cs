/*
 * Holds a single shared WPF colour value, set to white.
 */
using System.Windows.Media;

namespace NormeRex.Data
{
    public static class NormeRexMeasurementsConstants
    {
        public static readonly Color DefaultPlatePositionInnerColor = Colors.White;
    }
}
