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
    /// The legacy instrument software's integration (issue 17): its COM interfaces as the parts declare them, one copy each.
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
