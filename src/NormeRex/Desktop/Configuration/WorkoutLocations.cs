/*
 * Finds the workout program's installation folder from the registry command that opens aprfile
 * entries, and builds the scripts folder from it. Each property read queries the registry again;
 * nothing is cached.
 */
using System;
using System.IO;
using System.Linq;
using Infrastructure;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Configuration
{
    public class WorkoutLocations : IWorkoutLocations, IInstallation
    {
        private const string RegistryPathForWorkoutExecutable = @"HKLM\SOFTWARE\Classes\aprfile\shell\open\command";
        private readonly RegistryAdapter _registryAdapter;

        public WorkoutLocations(ILog log)
        {
            _registryAdapter = new RegistryAdapter(log);
        }

        public string InstallationFolder
        {
            get { return getInstallationFolder(); }
        }

        public string ScriptsFolder
        {
            get
            {
                return Path.Combine(InstallationFolder, "IScripts");
            }
        }

        private RegistryAdapter RegistryAdapter
        {
            get { return _registryAdapter; }
        }

        private String getInstallationFolder()
        {
            string path = (string)RegistryAdapter.GetValue(RegistryPathForWorkoutExecutable, "", null);
            if (String.IsNullOrEmpty(path))
            {
                // A missing or empty value gives an empty folder, so ScriptsFolder becomes just
                // "IScripts".
                return "";
            }
            // Keeps the executable part before the quote-space-quote separator; for example,
            // "C:\App\run.exe" "%1" gives C:\App.
            return Path.GetDirectoryName(path.Split(new string[] {"\" \""}, StringSplitOptions.None).First().Trim('"'));
        }
    }
}
