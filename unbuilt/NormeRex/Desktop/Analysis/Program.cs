/*
 * Parses the command-line arguments into launch parameters and passes them to Launch.Run on the
 * STA main thread. A false result becomes exit code -1, and true becomes 0.
 */
using System;
using NormeRex.Desktop.Shared;

namespace NormeRex.Desktop.Analysis
{
    public class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            AnalysisLaunchParameters commandLine = null;
            commandLine = AnalysisLaunchParameters.ParseCommandLineParameters(args);
            if (!Launch.Run(null, commandLine))
            {
                return -1;
            }
            return 0;

        }
    }
}
