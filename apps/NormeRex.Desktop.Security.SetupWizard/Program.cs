using System;

namespace NormeRex.Desktop.Security.SetupWizard
{
    /// <summary>
    /// The Security Setup Wizard's start: runs the program's App (built in the library), which hands its command line
    /// to SetupWizardLauncher (`/disable` without a screen, else the wizard).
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
