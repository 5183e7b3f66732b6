using System;

namespace NormeRex.Desktop.Security.ConfigurationSummary
{
    /// <summary>
    /// The Security Configuration Summary's start: runs the program's App (built in the library).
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
