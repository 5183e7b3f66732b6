/*
 * Routed event data that pairs a location type with an integer position; both are set once by the
 * constructor, since the setters are private.
 */
using NormeRex.Desktop.PlateControl.Enumerations;
using System.Windows;

namespace NormeRex.Desktop.PlateCanvas;
public class MouseOverCanvasEventArgs(LocationType locationType, int zPosition) : RoutedEventArgs {
	public LocationType LocationType { get; private set; } = locationType;
	public int Position { get; private set; } = zPosition;
}
