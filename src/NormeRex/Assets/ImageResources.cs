/*
 * Exposes the application's bundled images, icons, fonts and cursors as static properties grouped
 * by use, each passing a resource name to the shared loader in ResourceHost. Every property is
 * expression-bodied, so each read runs a fresh load and returns a new object rather than a cached
 * one. Names are file stems: the loader adds the folder and extension, so one stem can resolve to
 * different files in different groups. On a failed load, images and icons come back null, fonts
 * become a default family and cursors the standard arrow.
 */
using System.Windows.Input;
using System.Windows.Media;
using NormeRex.Support;

namespace NormeRex.Assets
{
  public static class Icons
  {
    /// <summary>
    /// Loaded from the Images folder as an .ico file and rendered at 16x16 through LoadIcon's size
    /// argument.
    /// </summary>
    public static ImageSource Logo => ResourceHost.Resources.LoadIcon("CorporateLogo", 16);

    /// <summary>
    /// Same icon path as Logo but rendered at 32x32; callers should expect null if the icon can't
    /// be read.
    /// </summary>
    public static ImageSource Security => ResourceHost.Resources.LoadIcon("lock256", 32);
  }

  public static class Actions
  {
    /// <summary>
    /// Resolves to Images/edit.png inside this assembly, since LoadImage defaults the extension to
    /// .png.
    /// </summary>
    public static ImageSource Edit => ResourceHost.Resources.LoadImage("edit");

    public static ImageSource EditGlobal => ResourceHost.Resources.LoadImage("earth_edit24");

    public static ImageSource Play => ResourceHost.Resources.LoadImage("play");

    public static ImageSource PlayHover => ResourceHost.Resources.LoadImage("media_play_green");

    public static ImageSource Add_Black => ResourceHost.Resources.LoadImage("add_black");

    public static ImageSource Add_Green => ResourceHost.Resources.LoadImage("plus_green_32");

    public static ImageSource Duplicate => ResourceHost.Resources.LoadImage("duplicate");

    public static ImageSource Remove => ResourceHost.Resources.LoadImage("red_cross_16");

    public static ImageSource Clear => ResourceHost.Resources.LoadImage("clear");

    /// <summary>
    /// Loads Images/erase.png; Cursors.Erase uses the same stem but loads Cursors/erase.cur, so the
    /// two don't collide.
    /// </summary>
    public static ImageSource Erase => ResourceHost.Resources.LoadImage("erase");

    public static ImageSource Undo => ResourceHost.Resources.LoadImage("undo");

    public static ImageSource Redo => ResourceHost.Resources.LoadImage("redo");

    public static ImageSource Save => ResourceHost.Resources.LoadImage("save");

    public static ImageSource SaveBlack => ResourceHost.Resources.LoadImage("saveBlack");

    public static ImageSource Clock => ResourceHost.Resources.LoadImage("clock16");

    public static ImageSource Eye => ResourceHost.Resources.LoadImage("eye");

    public static ImageSource Enchant => ResourceHost.Resources.LoadImage("wand");

    public static ImageSource Preview => ResourceHost.Resources.LoadImage("preview");

    public static ImageSource Paint => ResourceHost.Resources.LoadImage("paint");

    public static ImageSource FillSettings => ResourceHost.Resources.LoadImage("fill_settings");

    public static ImageSource QcAdd => ResourceHost.Resources.LoadImage("qcAdd32");

    public static ImageSource QcEdit => ResourceHost.Resources.LoadImage("qcEdit32");

    public static ImageSource QcRemove => ResourceHost.Resources.LoadImage("qcRemove32");

    public static ImageSource QcNew => ResourceHost.Resources.LoadImage("qcmenuNew16");

    public static ImageSource QcNew32 => ResourceHost.Resources.LoadImage("qcNew32");

    public static ImageSource QcOpen => ResourceHost.Resources.LoadImage("qcmenuOpen16");

    public static ImageSource ColorWheel => ResourceHost.Resources.LoadImage("color_wheel");

    public static ImageSource LayoutVertical => ResourceHost.Resources.LoadImage("layout_vertical");

    public static ImageSource ZoomIn => ResourceHost.Resources.LoadImage("zoom_in_16");

    public static ImageSource ZoomOut => ResourceHost.Resources.LoadImage("zoom_out_16");

    public static ImageSource MoveRight => ResourceHost.Resources.LoadImage("tri_arrow_blue_32");
  }

  public static class Notifications
  {
    public static ImageSource Information => ResourceHost.Resources.LoadImage("information");

    public static ImageSource Warning => ResourceHost.Resources.LoadImage("warning");

    public static ImageSource Error => ResourceHost.Resources.LoadImage("exclamation");

    public static ImageSource Note => ResourceHost.Resources.LoadImage("note_pinned16");

    public static ImageSource Success => ResourceHost.Resources.LoadImage("check_green_16");
  }

  public static class Fonts
  {
    /// <summary>
    /// The first argument picks Fonts/OpenSans-Regular.ttf as the base URI, and the second names
    /// the family looked up there.
    /// </summary>
    public static FontFamily OpenSans => ResourceHost.Resources.LoadFont("OpenSans-Regular", "Open Sans");

    public static FontFamily Consolas => ResourceHost.Resources.LoadFont("Consolas", "Consolas");
  }

  public static class FileTypes
  {
    public static ImageSource Pdf => ResourceHost.Resources.LoadImage("pdf_32");
  }

  public static class Cursors
  {
    /// <summary>
    /// A failed load yields the Arrow cursor, not null, so callers can assign the result directly.
    /// </summary>
    public static Cursor Erase => ResourceHost.Resources.LoadCursor("erase");

    public static Cursor Paint => ResourceHost.Resources.LoadCursor("paint");
  }
}
