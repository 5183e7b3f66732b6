using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using MisNet;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// The legacy instrument software's integration: its COM interfaces as the parts declare them, one copy each.
    /// </summary>
    public class AssayPlugInsTests
    {
        [Fact]
        public void ImportMacrosTakeTheDataOfTheAdditionalParameterWhoseShortNameMatches()
        {
            // The legacy software's read configuration of an imported reading with two additional parameters (numbered from 1).
            var usage = MantaUsage(isImported: true, ("Op", "Operator", "Ann"), ("FD", "Final dilution", "1:40"));

            var text = new MisNetMacros().ExpandImportMacros(usage, "Dilution <Import:fd>, <Import:FD> by <Import:Op>, <Import:XY>");

            // Each spelling in the text is looked up by short name ignoring case; a name no parameter has stays as written.
            Assert.Equal("Dilution 1:40, 1:40 by Ann, <Import:XY>", text);
        }

        [Fact]
        public void ImportMacrosStayWhenTheReadingIsNotImportedAndOtherObjectsAreRefused()
        {
            var usage = MantaUsage(isImported: false, ("FD", "Final dilution", "1:40"));

            Assert.Equal("<Import:FD>", new MisNetMacros().ExpandImportMacros(usage, "<Import:FD>"));
            Assert.Throws<ArgumentException>(() => new MisNetMacros().ExpandImportMacros(new object(), "<Import:FD>"));
        }

        [Fact]
        public void RunEventSinkForwardsEachBatchOfNewReadingsAsWellAndValue()
        {
            // The instrument adds its readings to the run's collection (as MisNet adds endpoints), then reports how many are new.
            var readings = new MCREADINGSLib.Readings();
            AddEndpoint(readings, 0.25, 5);
            AddEndpoint(readings, 0.5, 6);
            AddEndpoint(readings, 1.75, 7);
            var sink = new Manta2Integration.ReadingsRunEventSink { Readings = readings };
            var forwarded = new List<(int Well, double Value)>();
            sink.ReadingEventPosEndpoint += (well, value) => forwarded.Add((well, value));

            sink.ReadingsMade(2);
            sink.ReadingsMade(1);

            Assert.Equal(new[] { (5, 0.25), (6, 0.5), (7, 1.75) }, forwarded);
            Assert.Equal(3, sink.NumProcessed);
        }

        [Fact]
        public void RunEventSinkWrapsAFailingHandlerAndKeepsTheBatchUnread()
        {
            var readings = new MCREADINGSLib.Readings();
            AddEndpoint(readings, 0.25, 5);
            var sink = new Manta2Integration.ReadingsRunEventSink { Readings = readings };
            sink.ReadingEventPosEndpoint += (well, value) => throw new InvalidOperationException("handler");

            var error = Assert.Throws<Manta2Integration.ReadingsRunEventSinkException>(() => sink.ReadingsMade(1));

            Assert.IsType<InvalidOperationException>(error.InnerException);
            Assert.Equal(0, sink.NumProcessed);
        }

        /// <summary>MisNet's ReadingsHelpers.AddEndpoint, reached by reflection (its IReadings is an embedded type of the library).</summary>
        private static void AddEndpoint(MCREADINGSLib.Readings readings, double value, int well) =>
            typeof(ReadingsHelpers).GetMethod("AddEndpoint").Invoke(null, new object[] { readings, value, 1, 1, well });

        private static object MantaUsage(bool isImported, params (string ShortName, string LongName, string Data)[] parameters) =>
            new Com(typeof(MisNetMacros).Assembly.GetType("MHLDLib.IReadConfigurationMantaUsage", true), isImported, parameters).GetTransparentProxy();

        /// <summary>
        /// The interop interfaces are embedded types of the library, out of reach of other assemblies by name: the
        /// instrument's object is made as a proxy that answers the members the macros read.
        /// </summary>
        private class Com : RealProxy
        {
            private readonly bool isImported;
            private readonly (string ShortName, string LongName, string Data)[] parameters;

            public Com(Type type, bool isImported, (string, string, string)[] parameters) : base(type)
            {
                this.isImported = isImported;
                this.parameters = parameters;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    case "get_IsImported": result = isImported; break;
                    case "get_NumAdditionalParams": result = parameters.Length; break;
                    case "get_AdditionalParamShortName": result = parameters[(int)call.Args[0] - 1].ShortName; break;
                    case "get_AdditionalParamData": result = parameters[(int)call.Args[0] - 1].Data; break;
                    default: throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
