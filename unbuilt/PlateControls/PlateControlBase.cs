namespace PlateControls
{
    using System.Windows;

    using WPFPlateControl.Control3D;
    using WPFPlateControl.Enumerations;
    using WPFPlateControl.MouseEvents;
    using WPFPlateControl.PlateControlData;
    using WPFPlateControl.Points;

    /// <summary>
    /// The point event handler delegate.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event Argument e.</param>
    internal delegate void PointEventHandler(object sender, PlateValueEventArgs e);
}
