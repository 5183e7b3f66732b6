namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Xml;
    using NormeRex.Common.Desktop.ApplicationHelpers;
    using NormeRex.PlugIns.Packages;
    using Xunit;

    /// <summary>
    /// The Explorer's previews (the preview view models name WPF types, so they cannot be
    /// loaded here): the logic beneath them, as the local protocol preview reads its protocol.
    /// </summary>
    public class ExplorerTests
    {
        [Fact]
        public void TheProtocolPreviewTakesTheOverviewsNameAndItsParagraphsDecoded()
        {
            var protocol = Protocol(
                "<assay name=\"il6\" displayName=\"IL-6 ELISA\"><sections>" +
                "<section id=\"Sample\"><p>not shown</p></section>" +
                "<section id=\"Overview\"><p>Sandwich &amp; capture</p><p>96 wells</p></section>" +
                "</sections></assay>");

            Assert.Equal("IL-6 ELISA", OverviewSectionParser.ExtractName(protocol));
            // The paragraphs of the Overview section only, a blank line between them, HTML entities decoded.
            Assert.Equal("Sandwich & capture" + Environment.NewLine + Environment.NewLine + "96 wells",
                OverviewSectionParser.ExtractFormattedText(protocol).TrimEnd('\r', '\n'));
        }

        [Fact]
        public void AProtocolWithoutAnOverviewHasNoNameOrDescriptionOfItsOwn()
        {
            // The preview then falls back on the protocol's name attribute.
            var protocol = Protocol("<assay name=\"il6\"><sections /></assay>");

            Assert.Equal(string.Empty, OverviewSectionParser.ExtractName(protocol));
            Assert.Equal(string.Empty, OverviewSectionParser.ExtractFormattedText(protocol));
            Assert.Equal(string.Empty, OverviewSectionParser.ExtractFormattedText(null));
        }

        private static IAssayPackageProtocol Protocol(string assayXml)
        {
            var document = new XmlDocument();
            document.LoadXml(assayXml);
            return Fake<IAssayPackageProtocol>(("get_AssayXml", _ => document));
        }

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
