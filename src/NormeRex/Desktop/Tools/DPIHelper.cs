using System.Windows;
using System.Windows.Media;

namespace NormeRex.Desktop.Tools;

/// <summary>
/// Converts between device-independent WPF units and physical pixels for the monitor a visual is
/// shown on.
/// </summary>
public static class DPIHelper
{
    /// <summary>C# binding to convert an default pixel width of WPF to a current DPI binding pixel width</summary>
    /// <param name="visual">Visual DrawingVisual style obj</param>
    /// <param name="defaultWidth">Default pixel width</param>
    public static double AdjustPixelWidth(this Visual visual, double defaultWidth)
    {
        var matrix = GetTransformMatrix(visual);
        // M11 is the horizontal scale; at 144 DPI it is 1.5, so 100 becomes 150.
        return defaultWidth * matrix.M11;
    }

    /// <summary>C# binding to convert an default pixel height of WPF to a current DPI binding pixel height</summary>
    /// <param name="visual">Visual DrawingVisual style obj</param>
    /// <param name="defaultHeight">Default pixel height</param>
    public static double AdjustPixelHeight(this Visual visual, double defaultHeight)
    {
        var matrix = GetTransformMatrix(visual);
        return defaultHeight * matrix.M22;
    }

    /// <summary>C# binding to convert an current DPI binding pixel width of WPF to a default pixel width</summary>
    /// <param name="visual">Visual DrawingVisual style obj</param>
    /// <param name="defaultWidth">Default pixel width</param>
    public static double AdjustPixelWidthFromDevice(this Visual visual, double defaultWidth)
    {
        var matrix = GetTransformMatrixFromDevice(visual);
        // TransformFromDevice is the inverse, so at 144 DPI 150 device pixels become 100.
        return defaultWidth * matrix.M11;
    }

    /// <summary>C# binding to convert an current DPI binding pixel height of WPF to a default pixel height</summary>
    /// <param name="visual">Visual style</param>
    /// <param name="defaultHeight">Default pixel height</param>
    public static double AdjustPixelHeightFromDevice(this Visual visual, double defaultHeight)
    {
        var matrix = GetTransformMatrixFromDevice(visual);
        return defaultHeight * matrix.M22;
    }

    /// <summary>
    /// method called to convert an custom pixels scale to an new with default TransformToDevice
    /// </summary>
    /// <returns>Matrix</returns>
    private static Matrix GetTransformMatrix(Visual visual)
    {
        var source = PresentationSource.FromVisual(visual);
        // A visual that is not connected to a presentation source has no DPI yet, so the identity
        // matrix leaves values unchanged.
        return source?.CompositionTarget == null
            ? Matrix.Identity
            : source.CompositionTarget.TransformToDevice;
    }

    /// <summary>
    /// method called to convert an custom pixels scale from a TransformToDevice to an default
    /// </summary>
    /// <returns>Matrix</returns>
    private static Matrix GetTransformMatrixFromDevice(Visual visual)
    {
        var source = PresentationSource.FromVisual(visual);
        return source?.CompositionTarget == null
            ? Matrix.Identity
            : source.CompositionTarget.TransformFromDevice;
    }
}
