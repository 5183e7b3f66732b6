/*
 * Treats a bare positional argument as an assay package path. It matches only when the base
 * positional test passes and the unquoted text ends in one of two extensions, compared without
 * regard to case. Parse stores the quote-trimmed path on the launch parameters, and Serialize
 * writes it back only when it is non-empty.
 */
using System;
using System.Linq;
using NormeRex.CommandLine;
using NormeRex.PlugIns;
namespace App.LaunchArguments
{
    internal class AssayPackageParser : PositionedParserBase<AnalysisLaunchParameters>, IKeyedArgumentParser, IArgumentSerializer<AnalysisLaunchParameters>
    {
        private readonly string[] supportedExtensions;
        private readonly int position;
        public AssayPackageParser()
        {
            string[] extensions = StringArrayFactory.CreateStringArray(2);
            extensions[0] = ".assay-protocol";
            extensions[1] = ".assay-results";
            supportedExtensions = extensions;
        }
        public override int Position
        {
            get { return position; }
        }
        public override bool IsMatch(string argument, int position)
        {
            // The extension check runs only after the base positional test accepts the argument.
            if (base.IsMatch(argument, position))
            {
                return HasSupportedExtension(argument);
            }
            return false;
        }
        private bool HasSupportedExtension(string argument)
        {
            string path = base.TrimSurroundingQuotes(argument);
            // Example: a quoted "C:\Data\Run.ASSAY-RESULTS" matches once its quotes are trimmed,
            // because the comparison ignores case.
            return supportedExtensions.Any(extension => path.EndsWith(extension, StringComparison.OrdinalIgnoreCase));
        }
        public override void Parse(string argument, AnalysisLaunchParameters parameters)
        {
            parameters.AssayPackageFilePath = base.TrimSurroundingQuotes(argument);
        }
        public string Serialize(AnalysisLaunchParameters model)
        {
            return this.BuildArgumentIfNonEmptyValue(model.AssayPackageFilePath);
        }
    }
}
