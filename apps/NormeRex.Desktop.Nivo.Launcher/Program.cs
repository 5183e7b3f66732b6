using System;

namespace NormeRex.Desktop.Nivo.Launcher
{
    /// <summary>
    /// The Nivo launcher's start: runs the program's App (built in the library).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var app = new global::App.NivoApplication();
            app.InitializeComponent();
            app.Run();
        }
    }
}
