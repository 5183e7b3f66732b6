/*
 * Declares the delegate signature for plate events carrying PlateArgs data.
 */
using WPFPlateControl.Points;
namespace WPFPlateControl.MouseEvents
{
    internal delegate void PlateEventHandler(object sender, PlateArgs e);
}
