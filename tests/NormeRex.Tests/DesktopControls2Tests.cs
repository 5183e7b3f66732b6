namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The rules beneath the desktop controls, part 2 (issue 13). The out-of-range editor (156) reads its settings from
    /// the transform's description text; its classes are internal and its panel is WPF (which Mono cannot load), so the
    /// tests reach its own parser by name.
    /// </summary>
    public class DesktopControls2Tests
    {
        private static readonly Assembly Library = typeof(CurveFitOutOfRangeLabel).Assembly;

        private static object ParseTransform(string value)
        {
            var parserType = Library.GetType("CurveFitSupport.TransformParser", true);
            var parser = Activator.CreateInstance(parserType, true);
            try
            {
                return parserType.GetMethod("ParseTransform").Invoke(parser, new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static T Get<T>(object settings, string name)
        {
            return (T)settings.GetType().GetProperty(name).GetValue(settings);
        }

        [Fact]
        public void OutOfRangeEditor_ReadsTheTransformDescription_WithEachDefaultLabel()
        {
            var settings = ParseTransform("TransformIndex=[2];FitMethod=4 Parameter;FitExpression=a*x+b;Node=N1;Above=> Curve;Below=< Curve");

            Assert.Equal(2, Get<int>(settings, "UTransformIndex"));
            Assert.Equal("4 Parameter", Get<string>(settings, "FitMethod"));
            Assert.Equal("a*x+b", Get<string>(settings, "FitExpression"));
            Assert.Equal("N1", Get<string>(settings, "NodeName"));
            var defaults = Get<IReadOnlyDictionary<string, string>>(settings, "Defaults");
            Assert.Equal(2, defaults.Count);
            Assert.Equal("> Curve", defaults["Above"]);
            Assert.Equal("< Curve", defaults["Below"]);
        }

        [Fact]
        public void OutOfRangeEditor_RefusesADescriptionWithoutItsTransformIndex()
        {
            Assert.Throws<FormatException>(() => ParseTransform("FitMethod=Linear;FitExpression=a*x;Node=N1"));
        }
    }
}
