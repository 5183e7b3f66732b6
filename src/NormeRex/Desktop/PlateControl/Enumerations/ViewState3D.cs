/*
 * Three-dimensional view states: top view, oblique projection on, off, or animating.
 */
namespace NormeRex.Desktop.PlateControl.Enumerations
{
    //----------------------------------------------------------------------
    public enum ViewState3d{ViewTopWhole, ViewObliqueProjectionOn, ViewObliqueProjectionOff, 
        ViewObliqueProjectionAnimation}
}
