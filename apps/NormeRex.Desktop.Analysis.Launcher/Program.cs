using System;

namespace NormeRex.Desktop.Analysis.Launcher
{
    /// <summary>
    /// The Analysis Launcher's start: runs the program's App (built in the library).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
