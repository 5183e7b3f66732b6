using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using NormeRex.AnalysisPlugins.MatrixTransform;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using Xunit;

namespace NormeRex.Tests
{
    // Issue 4 (helper eng): what 048's desktop container registers of the analysis: 072's DiskCurveLibrary (ICurveLibrary).
    public class AnalysisContextTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "anactx-" + Guid.NewGuid().ToString("N"));

        public AnalysisContextTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void CurveStoredOnDiskIsReadBackByTheCurveLibrary()
        {
            var curvePath = Path.Combine(_root, "Standard.curve");
            Assert.True(ModelSerializer.SerializeToFile(new Curve { TransformSettings = new CurveTransformSettings { Units = "ng/mL" } }, curvePath));
            var stored = File.ReadAllText(curvePath);
            var library = new DiskCurveLibrary(Package(null));

            var error = library.TryGetCurve(curvePath, out ICurveReference curve);

            Assert.Equal(string.Empty, error);
            Assert.Equal("ng/mL", curve.GetCurve().TransformSettings.Units);
            Assert.Equal("Standard.curve", library.GetCurveName(curvePath));
            Assert.Equal(stored, File.ReadAllText(curvePath));
        }

        [Fact]
        public void CurveMovedWithItsPackageIsFoundInTheUnpackedFolder()
        {
            var unpacked = Directory.CreateDirectory(Path.Combine(_root, "unpacked")).FullName;
            Assert.True(ModelSerializer.SerializeToFile(new Curve { TransformSettings = new CurveTransformSettings { Units = "IU" } }, Path.Combine(unpacked, "Old.curve")));
            var library = new DiskCurveLibrary(Package(unpacked));

            var error = library.TryGetCurve(Path.Combine(_root, "gone", "Old.curve"), out ICurveReference curve);

            Assert.Equal(string.Empty, error);
            Assert.Equal("IU", curve.GetCurve().TransformSettings.Units);
        }

        [Fact]
        public void MissingCurveFileIsReportedWithoutACurve()
        {
            var library = new DiskCurveLibrary(Package(_root));
            var missing = Path.Combine(_root, "gone", "None.curve");

            Assert.Equal("The Library Curve File was not found at " + missing, library.TryGetCurve(missing, out ICurveReference curve));
            Assert.Null(curve);
            Assert.Equal("The Library Curve File was not specified.", library.TryGetCurve("", out curve));
        }

        /// <summary>
        /// The opened package (its protocol unpacked into a folder): 055's package classes need a package file.
        /// </summary>
        private static IAssayPackageContent Package(string unpackedFolder)
        {
            var protocol = Fake<IAssayPackageProtocol>(("get_UnPackedFolder", _ => unpackedFolder));
            return Fake<IAssayPackageContent>(("get_Protocol", _ => protocol));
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
