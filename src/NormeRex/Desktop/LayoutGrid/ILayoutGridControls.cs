/*
 * Declares the shared grid contracts: a data point kind (editable, read-only or hidden), a control
 * that maps points to screen coordinates, and a renderer.
 */
using System.Windows;

namespace NormeRex.Desktop.LayoutGrid
{
    public enum DataPointType
    {
        Editable,
        Readonly,
        Hidden
    }

    public interface IGridControl
    {
        Point PointToScreen(Point point);
    }

    public interface ILayoutRenderer
    {
        void Render(LayoutGridStyle layoutGridStyle, IStyleProvider styleProvider);
    }
}
