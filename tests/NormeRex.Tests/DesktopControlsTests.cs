namespace NormeRex.Tests
{
    using System;
    using System.Reflection;
    using System.Xml;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The rules beneath the desktop controls: the property editor's bound properties, which read and
    /// write the edited XML document, and its include-condition evaluator. The property editor's classes are
    /// internal and its control is WPF (which Mono cannot load), so the tests reach its own classes by name.
    /// </summary>
    public class DesktopControlsTests
    {
        private static readonly Assembly Library = typeof(Bindings).Assembly;

        private static object CreateMapper(BindingsCategoryProperty property, Bindings bindings, XmlDocument document)
        {
            var mapperType = Library.GetType("NormeRex.Desktop.Controls.Core.PropertyMapperCore`1", true).MakeGenericType(typeof(string));
            return mapperType.GetMethod("Create").Invoke(null, new object[] { property, bindings, document });
        }

        private static object CreateStringProperty(BindingsCategoryProperty property, Bindings bindings, XmlDocument document)
        {
            var mapper = CreateMapper(property, bindings, document);
            var propertyType = Library.GetType("NormeRex.Desktop.Controls.CustomProperties.StringBoundProperty", true);
            return Activator.CreateInstance(propertyType, mapper, new BindingsCategory { Name = "General" });
        }

        private static void SetValue(object boundProperty, string value)
        {
            boundProperty.GetType().GetProperty("Value").SetValue(boundProperty, value);
        }

        private static bool HasError(object boundProperty)
        {
            return (bool)boundProperty.GetType().GetProperty("HasError").GetValue(boundProperty);
        }

        [Fact]
        public void EditingAStringPropertyWritesTheDocumentUnlessItsPatternRejectsTheText()
        {
            var document = new XmlDocument();
            document.LoadXml("<Settings><Name>Abc</Name></Settings>");
            var bindings = new Bindings { XPathRoot = "/Settings" };
            var property = new BindingsCategoryProperty
            {
                Name = "Name",
                XPath = "/Name",
                Type = BindingsCategoryPropertyType.SimpleString,
                TypeSpecified = true,
                RegEx = "^[A-Z]",
            };
            var name = CreateStringProperty(property, bindings, document);

            SetValue(name, "Xyz");
            Assert.False(HasError(name));
            Assert.Equal("Xyz", document.SelectSingleNode("/Settings/Name").InnerText);

            SetValue(name, "lower case");
            Assert.True(HasError(name));
            Assert.Equal("Xyz", document.SelectSingleNode("/Settings/Name").InnerText);
            // The rejected text is still what the editor shows.
            Assert.Equal("lower case", name.GetType().GetProperty("Value").GetValue(name));
        }

        [Fact]
        public void APathStartingWithHashIgnoresTheBindingsRootAndAMissingRootNodeGivesNoProperty()
        {
            var document = new XmlDocument();
            document.LoadXml("<Settings><Name>Abc</Name></Settings>");
            var bindings = new Bindings { XPathRoot = "/Other" };

            var absolute = CreateMapper(new BindingsCategoryProperty { Name = "Name", XPath = "#/Settings/Name" }, bindings, document);
            Assert.NotNull(absolute);
            Assert.Equal("Abc", absolute.GetType().GetMethod("GetValueSerialized").Invoke(absolute, null));

            // Under the root "/Other", which is not the document element, there is nothing to bind.
            Assert.Null(CreateMapper(new BindingsCategoryProperty { Name = "Name", XPath = "/Name" }, bindings, document));
        }

        [Fact]
        public void SettingTheDefaultValueRemovesTheNodeWhenTheDefinitionSaysSo()
        {
            var document = new XmlDocument();
            document.LoadXml("<Settings Mode=\"Manual\"><Name>Abc</Name></Settings>");
            var bindings = new Bindings { XPathRoot = "/Settings" };
            var property = new BindingsCategoryProperty { Name = "Mode", XPath = "/@Mode", DefaultValue = "Auto", RemoveOnDefault = true };
            var mode = CreateStringProperty(property, bindings, document);

            SetValue(mode, "Auto");

            Assert.Null(document.DocumentElement.Attributes["Mode"]);
            // A missing node reads as the default (its stored text: the typed read also parses colours, a WPF type Mono lacks).
            Assert.Equal("Auto", mode.GetType().GetMethod("GetValueSerialized").Invoke(mode, null));
        }

        [Theory]
        [InlineData("any(false, not(false))", true)]
        [InlineData("all(true, false)", false)]
        [InlineData("not(all(true, true))", false)]
        [InlineData("any(maybe)", false)]
        public void IncludeConditionsCombineAnyAllAndNotAndFailClosed(string condition, bool expected)
        {
            var evaluatorType = Library.GetType("NormeRex.Desktop.Controls.LogicalExpressionEvaluator", true);
            var evaluator = (IDisposable)Activator.CreateInstance(evaluatorType, true);
            using (evaluator)
            {
                Assert.Equal(expected, (bool)evaluatorType.GetMethod("Evaluate").Invoke(evaluator, new object[] { condition }));
            }
        }
    

        [Fact]
        public void CredentialsAskForUserPasswordAndDomainOnlyWhileImpersonationIsOn()
        {
            var credentials = new NormeRex.Desktop.Controls.CredentialsViewModel();
            System.ComponentModel.IDataErrorInfo errors = credentials;

            // Off: nothing is required.
            Assert.True(string.IsNullOrEmpty(errors["Username"]));
            Assert.False(credentials.HasErrors);

            // Turning impersonation on, then asking the fields to validate again.
            credentials.IsValidationEnabled = true;
            credentials.Validate();
            Assert.Equal("Please provide a valid username", errors["Username"]);
            Assert.Equal("Please provide a valid password", errors["Password"]);
            // The domain starts as "." (the local machine), which counts as given.
            Assert.True(string.IsNullOrEmpty(errors["Domain"]));

            credentials.Username = "operator";
            credentials.Password = "secret";
            Assert.False(credentials.HasErrors);
        }

        [Fact]
        public void WizardBackSkipsForwardOnlyStepsAndClosesUnsuccessfullyAtTheFirstStep()
        {
            var wizard = new NormeRex.Desktop.Dialogs.WizardViewModel();
            bool? closedWith = null;
            wizard.Closing += (sender, args) => closedWith = args.IsSuccess;
            var first = new WizardStep();
            var progress = new ForwardOnlyWizardStep();
            var last = new WizardStep();

            wizard.Init(first);
            first.GoTo(progress);
            progress.GoTo(last);
            Assert.Same(last, wizard.CurrentStep);
            Assert.Equal(1, progress.Activations);

            last.GoBack();
            Assert.Same(first, wizard.CurrentStep);
            Assert.Null(closedWith);

            first.GoBack();
            Assert.Equal(false, closedWith);
        }

        private class WizardStep : NormeRex.Desktop.Dialogs.IWizardStep
        {
            public int Activations { get; private set; }
            public bool IsBackButtonAvailable => true;
            public bool IsNextButtonAvailable => true;
            public bool IsCancelButtonAvailable => true;
            public bool IsFinishButtonAvailable => false;
            public bool CanComplete => true;
            public bool IsRequestedProgress => false;
            public event Action<NormeRex.Desktop.Dialogs.IWizardStep, NormeRex.Desktop.Dialogs.IWizardStep> NavigatingTo;
            public event Action<NormeRex.Desktop.Dialogs.IWizardStep> NavigatingBack;
            public event Action<NormeRex.Desktop.Dialogs.IWizardStep, NormeRex.Desktop.Dialogs.WizardClosingEventArgs> Closing;
            public void Activate() => Activations++;
            public void MoveNext() { }
            public void GoTo(NormeRex.Desktop.Dialogs.IWizardStep next) => NavigatingTo?.Invoke(this, next);
            public void GoBack() => NavigatingBack?.Invoke(this);
        }

        private class ForwardOnlyWizardStep : WizardStep, NormeRex.Desktop.Dialogs.IForwardOnlyWizardStep
        {
        }
    }
}
