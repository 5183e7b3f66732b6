namespace NormeRex.Tests
{
    using System.Collections.Generic;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using Xunit;

    public class AnalysisCoreTests
    {
        // Weight methods as the fit reports label them (099's WeightsParser), and the error path of a method it has no label for.
        [Fact]
        public void WeightMethodLabels()
        {
            Assert.Equal("1/x\u00b2", CurveFitWeightMethod.OneOverXSquared.GetWeightsMethodFriendlyName());
            Assert.Equal(string.Empty, CurveFitWeightMethod.None.GetWeightsMethodFriendlyName());
            Assert.Throws<KeyNotFoundException>(() => CurveFitWeightMethod.Response.GetWeightsMethodFriendlyName());
        }
    }
}
