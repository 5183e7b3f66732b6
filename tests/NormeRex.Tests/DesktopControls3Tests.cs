namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using NormeRex.Desktop.Controls;
    using NormeRex.Macro;
    using Xunit;

    /// <summary>
    /// The rules beneath the macros editor: its view model, which the editor control (WPF, which Mono
    /// cannot load) loads from the configuration and mirrors the typed expression into. The view model is internal,
    /// so the tests reach it by name.
    /// </summary>
    public class DesktopControls3Tests
    {
        private static readonly Assembly Library = typeof(MacroEditor).Assembly;

        private static object CreateMacrosViewModel(List<string> changes)
        {
            var model = Activator.CreateInstance(Library.GetType("Generated.MacrosViewModel", true), true);
            ExpressionChangedDelegate handler = (oldValue, newValue) => changes.Add(oldValue + "->" + newValue);
            model.GetType().GetEvent("ExpressionChanged").AddEventHandler(model, handler);
            return model;
        }

        [Fact]
        public void LoadingAConfigurationSetsTheExpressionAndHidesTheHeaderWithoutDescription()
        {
            var changes = new List<string>();
            var model = CreateMacrosViewModel(changes);

            model.GetType().GetMethod("LoadConfiguration").Invoke(model, new object[] { new MacroEditorConfiguration(initialValue: "[Plate]-[Well]", isMultiLine: true) });

            Assert.Equal("[Plate]-[Well]", model.GetType().GetProperty("Expression").GetValue(model));
            Assert.False((bool)model.GetType().GetProperty("ShowHeader").GetValue(model));
            Assert.True((bool)model.GetType().GetProperty("IsMultiLine").GetValue(model));
            Assert.Equal(new[] { "->[Plate]-[Well]" }, changes);
        }

        [Fact]
        public void OnlyEditsThroughExpressionRaiseExpressionChanged()
        {
            var changes = new List<string>();
            var model = CreateMacrosViewModel(changes);
            var expression = model.GetType().GetProperty("Expression");

            // The control pushes outside values back through SetExpression, which must not echo them out.
            model.GetType().GetMethod("SetExpression").Invoke(model, new object[] { "a" });
            expression.SetValue(model, "a");
            expression.SetValue(model, "a+[Dilution]");

            Assert.Equal("a+[Dilution]", expression.GetValue(model));
            Assert.Equal(new[] { "a->a+[Dilution]" }, changes);
        }
    }
}
