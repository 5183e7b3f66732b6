using System.Collections.Generic;
using System.IO;
using System.Text;
using NormeRex.CommandLine.Desktop;
using NormeRex.Constants;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace ImportWizard
{
    /// <summary>
    /// The protocol model of the package the program opened; none when the package carries no protocol.
    /// </summary>
    internal class AssayGateway : IAssayGateway
    {
        private readonly IAssayPackageContent package;

        public AssayGateway(IAssayPackageContent package)
        {
            this.package = package;
        }

        public assay Get()
        {
            var protocol = this.package.Protocol;
            return protocol != null
                ? ModelSerializer.DeserializeString<assay>(protocol.AssayXml.OuterXml)
                : null;
        }
    }

    /// <summary>
    /// The commands stored with the opened protocol (its auto-commands.txt, and the .bak copy kept while they are
    /// disabled), as the command line they add to a launch: written as the launch parameters serialize, read back
    /// split as a command line (quoted values kept whole). No file, or an empty one, stores no commands.
    /// </summary>
    internal class AutoCommandsGateway : IAutoCommandsGateway
    {
        private readonly IAssayPackageContent package;
        private readonly AnalysisArgumentsOperations operations;

        public AutoCommandsGateway(IAssayPackageContent package, AnalysisArgumentsOperations operations)
        {
            this.package = package;
            this.operations = operations;
        }

        public string[] GetRaw() => Read(FileConstants.ProtocolAutoCommandsFileName);

        public AnalysisLaunchParameters Get() => Parse(GetRaw());

        public AnalysisLaunchParameters GetBackup() => Parse(Read(FileConstants.ProtocolAutoCommandsBackupFileName));

        public void Set(AnalysisLaunchParameters parameters) => Write(FileConstants.ProtocolAutoCommandsFileName, parameters);

        public void SetBackup(AnalysisLaunchParameters parameters) => Write(FileConstants.ProtocolAutoCommandsBackupFileName, parameters);

        private AnalysisLaunchParameters Parse(string[] args) => args.Length == 0 ? null : this.operations.Parse(args);

        private string PathOf(string fileName)
        {
            var protocol = this.package.Protocol;
            return protocol == null ? null : Path.Combine(Path.GetDirectoryName(protocol.AssayXmlFilePath), fileName);
        }

        private string[] Read(string fileName)
        {
            var path = PathOf(fileName);
            return path != null && File.Exists(path) ? Split(File.ReadAllText(path)) : new string[0];
        }

        private void Write(string fileName, AnalysisLaunchParameters parameters)
        {
            var path = PathOf(fileName);
            if (path != null)
            {
                var text = this.operations.Serialize(parameters ?? new AnalysisLaunchParameters());
                // Through the package's own writer where it has one, which marks the protocol as to be saved.
                if (this.package is NormeRex.Desktop.Analysis.Package.IAssayPackageOperations packageOperations) packageOperations.AddOrUpdateProtocolContent(path, text);
                else File.WriteAllText(path, text);
            }
        }

        /// <summary>
        /// Splits a command line at the spaces outside double quotes, the quotes dropped.
        /// </summary>
        private static string[] Split(string commandLine)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in commandLine)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) args.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }

            if (any) args.Add(current.ToString());
            return args.ToArray();
        }
    }
}
