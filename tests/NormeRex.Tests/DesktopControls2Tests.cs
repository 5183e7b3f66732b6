namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The rules beneath the desktop controls, part 2. The out-of-range editor reads its settings from
    /// the transform's description text; its classes are internal and its panel is WPF (which Mono cannot load), so the
    /// tests reach its own parser by name.
    /// </summary>
    public class DesktopControls2Tests
    {
        private static readonly Assembly Library = typeof(CurveFitOutOfRangeLabel).Assembly;

        private sealed class EvaluationContext : NormeRex.PlugIns.PropertyGrid.IEvaluationContext
        {
            public NormeRex.PlugIns.PropertyGrid.IDialogSessionManager SessionManager => null;
            public NormeRex.PlugIns.PropertyGrid.ITransformAnalysisContext TransformContext => null;
            public int UTransformIndex => 1;
        }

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
        public void OutOfRangeLabel_SavesTheCustomLimit_AndChoosingDefaultSavesNoLimit()
        {
            var contextType = Library.GetType("CurveFitSupport.OutOfRangeFitContext", true);
            var context = Activator.CreateInstance(contextType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { new EvaluationContext(), "Linear", "a*x+b", "Upper", new Dictionary<string, string> { { "Linear", "highest standard" } } }, null);
            var viewModelType = Library.GetType("CurveFitSupport.OutOfRangeLabelViewModel", true);
            var viewModel = Activator.CreateInstance(viewModelType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { context }, null);

            // (LoadLabel also requeries the WPF command, which Mono cannot load: the edits are made as the screen makes them)
            var limitTypes = ((System.Collections.IEnumerable)viewModelType.GetProperty("LimitTypes").GetValue(viewModel)).Cast<object>().ToArray();
            viewModelType.GetProperty("IsEnabled").SetValue(viewModel, true);
            viewModelType.GetProperty("Label").SetValue(viewModel, "> ULOQ");
            viewModelType.GetProperty("SelectedLimitType").SetValue(viewModel, limitTypes[1]);
            viewModelType.GetProperty("LimitExpression").SetValue(viewModel, "x > 1000");
            var kept = (CurveFitOutOfRangeLabel)viewModelType.GetMethod("BuildLabel").Invoke(viewModel, null);
            Assert.Equal("x > 1000", kept.Limit);
            Assert.Equal("> ULOQ", kept.Result);

            viewModelType.GetProperty("SelectedLimitType").SetValue(viewModel, limitTypes[0]);
            var label = (CurveFitOutOfRangeLabel)viewModelType.GetMethod("BuildLabel").Invoke(viewModel, null);
            Assert.Equal(string.Empty, label.Limit);
            Assert.True(label.Enabled);
        }

        [Fact]
        public void OutOfRangeEditor_RefusesADescriptionWithoutItsTransformIndex()
        {
            Assert.Throws<FormatException>(() => ParseTransform("FitMethod=Linear;FitExpression=a*x;Node=N1"));
        }
    }
}
