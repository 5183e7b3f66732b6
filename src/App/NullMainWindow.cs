/*
 * Main window implementation that exposes no window: Self and Title always return null.
 */
using NormeRex.PlugIns.Desktop;
using System.Windows;

namespace App
{
   internal class NullMainWindow : IMainWindow
   {
      public Window Self => null;

      public string Title => null;

      public NullMainWindow()
      {
      }
   }
}
