using System;

namespace NormeRex.Desktop.Explorer
{
    /// <summary>
    /// The Explorer's start: runs the program's App (built in the library).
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
