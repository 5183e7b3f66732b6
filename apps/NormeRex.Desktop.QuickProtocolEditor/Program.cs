using System;

namespace NormeRex.Desktop.QuickProtocolEditor
{
    /// <summary>
    /// The Quick Protocol Editor's start: runs the program's App (built in the library).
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
