namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.CommandLine.Desktop;
    using NormeRex.Desktop.Analysis.LaunchRoutine;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Packages;
    using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;
    using Xunit;

    /// <summary>
    /// The Analysis program (028) beneath its screens: the launch routine's automation commands on the parsed command line.
    /// </summary>
    public class AnalysisProgramTests
    {
        [Fact]
        public void StoredAutoCommandsAreAddedToALaunchThatOnlyImportsRawData()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var rawFile = Path.Combine(folder, "plate1.csv");
                File.WriteAllText(rawFile, "A1,0.25\nA2,0.5\n");
                var operations = new AnalysisArgumentsOperations();
                var launch = operations.Parse(new[] { "/import-raw:" + rawFile });

                // The protocol opened stores "/calc /export-report:xlsx" as its automation commands.
                var applier = new AutoCommandsApplier(Container(operations, openedAsProtocol: true, stored: new[] { "/calc", "/export-report:xlsx" }));
                applier.Apply(launch);

                Assert.Equal(rawFile, launch.RawDataFilePath);
                Assert.True(launch.Calculate);
                Assert.Equal(ReportFormat.XLSX, launch.ReportFormat);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData(true, "/calc")]
        [InlineData(false, null)]
        public void StoredAutoCommandsAreNotAddedToAnExplicitLaunchOrToResults(bool openedAsProtocol, string extraArgument)
        {
            var operations = new AnalysisArgumentsOperations();
            var args = new[] { "/import-raw:plate1.csv", extraArgument }.Where(a => a != null).ToArray();
            var launch = operations.Parse(args);

            new AutoCommandsApplier(Container(operations, openedAsProtocol, new[] { "/print", "/export-report:pdf" })).Apply(launch);

            Assert.False(launch.Print);
            Assert.Equal(ReportFormat.None, launch.ReportFormat);
        }

        private static IDependencyContainer Container(AnalysisArgumentsOperations operations, bool openedAsProtocol, string[] stored)
        {
            var container = new DependencyContainer();
            container.RegisterInstance(operations);
            container.RegisterInstance(Fake<IAutoCommandsGateway>(("GetRaw", _ => stored)));
            container.RegisterInstance(Fake<IAssayPackageContent>(("get_IsOpenedAsProtocol", _ => openedAsProtocol)));
            return container;
        }

        /// <summary>
        /// A stand-in for the package and its stored commands (their classes are not in yet): members answer their
        /// type's default unless given.
        /// </summary>
        private static T Fake<T>(params (string Method, Func<object[], object> Answer)[] answers)
        {
            return (T)new FakeProxy(typeof(T), answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();
        }

        private class FakeProxy : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> answers;

            public FakeProxy(Type type, Dictionary<string, Func<object[], object>> answers) : base(type)
            {
                this.answers = answers;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var args = call.Args.ToArray();
                var result = answers.TryGetValue(method.Name, out var answer)
                    ? answer(args)
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }
    }
}
