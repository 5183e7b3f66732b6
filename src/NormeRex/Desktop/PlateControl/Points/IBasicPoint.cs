/*
 * A numbered point with X and Y coordinates and four independent display flags.
 */
namespace NormeRex.Desktop.PlateControl.Points
{
    public interface IBasicPoint
    {
        uint Num { get; set; }
        double X { get; set; }
        double Y { get; set; }
        bool IsFlagged { get; set; }
        bool IsSelected { get; set; }
        bool IsHighlighted { get; set; }
        bool IsCrossed { get; set; }
        
    }
}
