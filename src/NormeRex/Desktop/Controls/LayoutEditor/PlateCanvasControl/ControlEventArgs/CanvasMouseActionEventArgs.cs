/*
 * Carries the single canvas position that a mouse action refers to, fixed at construction.
 */
namespace NormeRex.Desktop.Controls.LayoutEditor.PlateCanvasControl.ControlEventArgs
{
  public class CanvasMouseActionEventArgs
  {
    private readonly int _position;

    public CanvasMouseActionEventArgs(int position)
    {
      _position = position;
    }

    public int Position
    {
      get { return _position; }
    }
  }
}
