/*
 * Adds the position before the move to the mouse-action arguments, so handlers receive both the
 * previous and the current position.
 */
namespace NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl.ControlEventArgs
{
  public class CanvasMouseMoveEventArgs : CanvasMouseActionEventArgs
  {
    private readonly int _oldPosition;

    public CanvasMouseMoveEventArgs(int position, int oldPosition) : base(position)
    {
      _oldPosition = oldPosition;
    }

    public int OldPosition
    {
      get { return _oldPosition; }
    }
  }
}
