/*
 * Handler signature taking the sender and a MouseOverCanvasEventArgs that carries the location
 * type and position.
 */
namespace NormeRex.Desktop.PlateCanvas;
public delegate void MouseOverCanvasEventHandler(object sender, MouseOverCanvasEventArgs args);
