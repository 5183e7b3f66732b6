using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using MATRIXDATALib;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.MIS;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// Plates data as the legacy import scripts hand it over (MATRIXDATALib), converted by the MIS converter.
    /// </summary>
    public class LegacyIntegrationTests
    {
        [Fact]
        public void MisPlatesBecomeOneContainerAPlateWithMatrixDefinitionsFromTheFirstPlate()
        {
            var plates = Plates(Endpoint(1.5, 2.5, 3.5), Endpoint(4, 5, 6));

            Matrix[] matrices;
            var pmc = PlatesDataToPmc.Convert(plates, new List<string> { "OD 450" }, false, false, out matrices);

            Assert.Equal(2, pmc.NumContainers);
            Assert.Equal(new[] { 4.0, 5, 6 }, Values(pmc[1][0]));
            var definition = Assert.Single(matrices);
            Assert.Equal("Raw", definition.Id);
            Assert.Equal("OD 450", definition.Name);
            Assert.Equal(MatrixType.Endpoint, definition.Type);
        }

        [Fact]
        public void MisRackStopsAtTheFirstWellWithoutAReading()
        {
            var plates = Plates(Endpoint(1, 2, double.NaN, 4), Endpoint(5, 6, 7, 8));

            Matrix[] matrices;
            var pmc = PlatesDataToPmc.Convert(plates, new List<string> { "Raw" }, false, true, out matrices);

            Assert.Equal(new[] { 1.0, 2 }, Values(pmc[0][0]));
            Assert.Equal(4, pmc[1][0].NumPositions);
        }

        [Fact]
        public void MisPlatesWithoutPlatesOrReadingsAreRefused()
        {
            Matrix[] matrices;
            Assert.Throws<ArgumentException>(() => PlatesDataToPmc.Convert(new PlatesData { Plates = new object[0] }, new List<string>(), false, false, out matrices));

            var unread = Assert.Throws<ArgumentException>(() => PlatesDataToPmc.Convert(Plates(Endpoint(double.NaN, double.NaN)), new List<string> { "Raw" }, false, false, out matrices));
            Assert.Equal("All containers must contain at least one matrix.", unread.Message);
        }

        private static double[] Values(IMatrix matrix) =>
            matrix.AsEnumerable().Select(p => ((Point1D<double>)p[0]).Value).ToArray();

        private static PlatesData Plates(params object[] oneMatrixAPlate) =>
            new PlatesData { Plates = oneMatrixAPlate.Select(m => Com.Make("IMatrixDataCollection", ("Items", new[] { m }), ("Count", 1))).ToArray() };

        /// <summary>A matrix of endpoint wells; a reading of NaN stands for a well that was not read.</summary>
        private static object Endpoint(params double[] readings) =>
            Com.Make("ICommonMatrixData", ("Type", 0), ("Wells", readings.Select(r => Com.Make("IEndpointWellData", ("Reading", r), ("ReadStatus", double.IsNaN(r) ? 4 : 1))).ToList()));

        /// <summary>
        /// The interop interfaces (MATRIXDATALib) are embedded types of the library, out of reach of other assemblies
        /// by name: the instrument's objects are made as proxies that answer each property from the given values.
        /// </summary>
        private class Com : RealProxy
        {
            private readonly Dictionary<string, object> values;

            private Com(Type type, (string, object)[] values) : base(type) => this.values = values.ToDictionary(v => v.Item1, v => v.Item2);

            public static object Make(string name, params (string, object)[] values) =>
                new Com(typeof(PlatesDataToPmc).Assembly.GetType("MATRIXDATALib." + name, true), values).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var items = this.values.TryGetValue("Items", out var i) ? (IList)i : null;
                object result = call.MethodName == "Item" ? items[(int)call.Args[0] - 1]
                    : call.MethodName == "GetEnumerator" ? items.GetEnumerator()
                    : this.values[call.MethodName.Substring(4)];
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                return new ReturnMessage(type.IsEnum ? Enum.ToObject(type, result) : result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
