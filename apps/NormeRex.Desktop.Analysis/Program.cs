using System;

namespace NormeRex.Desktop.Analysis
{
    /// <summary>
    /// The Analysis program's start: runs the program's App (built in the library), which opens the package
    /// given on the command line through ImportWizard.PackageLauncher.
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
