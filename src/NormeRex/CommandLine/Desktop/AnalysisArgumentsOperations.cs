/*
 * Builds analysis launch parameters from command-line arguments by handing them to a fixed set of
 * argument parsers, one per option. The parser array is created once in the constructor and is
 * exposed to the base class through Parsers. Parse starts from new, empty parameters, while Append
 * lets arguments be layered onto a parameters object that already holds values.
 */
using System.Collections.Generic;
using App.LaunchArguments;
using NormeRex.PlugIns;

namespace NormeRex.CommandLine.Desktop
{
    public class AnalysisArgumentsOperations : ArgumentsOperations<AnalysisLaunchParameters>
    {
        private readonly IArgumentParser<AnalysisLaunchParameters>[] parsers;

        public AnalysisArgumentsOperations() : base()
        {
            this.parsers = new IArgumentParser<AnalysisLaunchParameters>[]
            {
                new CommandLineFileArgumentParser<AnalysisLaunchParameters>(this),
                new AssayPackageParser(),
                new RawDataFileArgumentParser(),
                new FieldDataParser(),
                new SampleIdsParser(),
                new ContainerIdsParser(),
                new TweaksParser(),
                new CalculateFlagParser(),
                new ReportExportParser(),
                new ExportAllFlagParser(),
                new PrintFlagParser(),
                new NoAppWinFlagParser(),
                new ExitFlagParser(),
                new InitialTabParser(),
                new AutoLoginFlagParser(),
                new NoSaveFlagParser(),
                new NoTopmostFlagParser(),
                new IgnoreMruFlagParser(),
                new CalculationLogParser(),
                new ErrorLogParser(),
                new PerformanceReportParser()
            };
        }

        protected override IEnumerable<IArgumentParser<AnalysisLaunchParameters>> Parsers => this.parsers;

        public AnalysisLaunchParameters Parse(string[] args)
        {
            var parameters = new AnalysisLaunchParameters();
            return this.Append(parameters, args);
        }

        public AnalysisLaunchParameters Append(AnalysisLaunchParameters parameters, string[] args)
        {
            // The passed-in object is filled in place, and that same instance is returned.
            this.PopulateModel(args, parameters);
            return parameters;
        }
    }
}
