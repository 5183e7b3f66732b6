/*
 * Configuration view model for a single transform. Choosing a table index rebuilds the
 * property-grid bindings XML for that transform and refreshes the configuration manager's
 * visibility, while edits to the configuration XML are audited and reported to the hub. The
 * bindings start from a template named after the transform's display name, possibly in a multiplex
 * variant, and are then patched with the table index, the hub's sample types and special editors.
 * SelectedTransformDisplayName must be set before SelectedTableIndex, because the index setter
 * reads it at once.
 */
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using System;
using System.Linq;
using System.Xml.Linq;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal sealed class TransformConfigurationViewModel : ConfigurationViewModelBase
    {
        private int _selectedTableIndex;

        public TransformConfigurationViewModel(IDependencyContainer container)
            : base(container)
        {
            // The field starts at 0, so this assignment counts as a change and runs
            // UpdateBindings, which leaves the empty bindings document in place until a transform
            // is chosen.
            SelectedTableIndex = -1;
        }

        public override string Title
        {
            get { return GetSingleSelectionTitle(); }
        }

        public override int SelectedTableIndex
        {
            get { return _selectedTableIndex; }
            set
            {
                // Selecting the same index again is ignored and the bindings are not rebuilt, so
                // changing only the display name has no effect until the index changes.
                if (_selectedTableIndex == value)
                    return;

                _selectedTableIndex = value;

                UpdateBindings();
                UpdateConfigurationManagerVisibility(value);
            }
        }

        public override bool HasReadOnlyPermissions
        {
            // The view is read-only whenever the security client refuses the edit-transforms
            // operation.
            get { return EnhancedSecurity.CanPerformOperation(Operations.EditTransforms, false, false) == false; }
        }

        public string SelectedTransformDisplayName { get; set; }

        protected override string GetGeneralTitle()
        {
            return "Transform Configuration";
        }

        protected override string FormatSpecifiedTitle()
        {
            return _specifiedTitle + " Transform";
        }

        protected override string GetMultiSelectedTitle()
        {
            return GetGeneralTitle();
        }


        protected override void HandleConfigXmlUpdated(MatrixTransformAnalysis oldModel)
        {
            // Each configuration change is written to the audit trail before the hub is told which
            // transform changed.
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditTransforms);
            Hub.RaiseTransformUpdated(_selectedTableIndex);
        }

        protected override void UpdateBindings()
        {
            // The empty bindings document is kept as the result when no transform is selected,
            // that is at index -1.
            var bindingsDocument = BindingsUpdateHelper.LoadBindingsDocument(EmptyBindingsFileName);

            if (_selectedTableIndex > -1)
            {
                var plexSuffix = GetMultiplexSuffix();

                // For example, a display name of Standard Curve Fit with the multiplex suffix
                // loads Transforms.Standard Curve Fit Multiplex.
                bindingsDocument = BindingsUpdateHelper.LoadBindingsDocument(
                    string.Concat("Transforms.", SelectedTransformDisplayName, plexSuffix));

                HandleSpecialTransforms(bindingsDocument);

                Hub.FillMissingTransformSettings(_selectedTableIndex);
                Hub.UpdateAxisOptions(_selectedTableIndex, true);

                BindingsUpdateHelper.UpdateBindingsIndexes(bindingsDocument, "0", _selectedTableIndex);

                // set the include samples choice to valid values.
                var sampleTypes = string.Join(",", Hub.SampleTypes);
                BindingsUpdateHelper.UpdatePropertyAttribute(
                    bindingsDocument, "Advanced", "Included Samples", "DefaultValue", sampleTypes);

                BindingsUpdateHelper.CheckMacroInPropertyAttributeValues(
                    bindingsDocument, Hub.ConfigXml);
            }
            Bindings = bindingsDocument.ToString(SaveOptions.None);
        }

        private string GetMultiplexSuffix()
        {
            if (!Hub.SupportedMeasurements.UsePlexContainers)
            {
                return string.Empty;
            }

            string suffix = " Multiplex";

            // This throws if the index is past the end of the hub's transform list. The multiplex
            // suffix needs both plex containers in use and this class name; otherwise the plain
            // template is used.
            if (Hub.Transforms.ToList()[_selectedTableIndex].ClassName == ClassName.PromeganPlexTemplate)
            {
                return suffix;
            }
            
            return string.Empty;
        }

        private void HandleSpecialTransforms(XDocument bindingsDocument)
        {
            if (this.SelectedTransformDisplayName == "Standard Curve Fit")
            {
                var context = Hub.ExternalContext;
                // A null external context counts as not using plex containers.
                if (context?.GetUsePlexContainers() == true)
                {
                    // These four updates switch the Calibrators Concentrations property to a
                    // custom panel that edits the outer XML of the StandardCurveFit Plexes node
                    // and passes it the current Standard Type setting.
                    BindingsUpdateHelper.UpdatePropertyAttribute(bindingsDocument,
                        "Calibrators", "Concentrations", "CustomControlClass",
                        "NormeRex.Desktop.Editors.AnalyteConcentrationsPanel");
                    BindingsUpdateHelper.UpdatePropertyAttribute(bindingsDocument,
                        "Calibrators", "Concentrations", "CustomControlSettings",
                        "StandardType=@[Standard Type]");
                    BindingsUpdateHelper.UpdatePropertyAttribute(bindingsDocument,
                        "Calibrators", "Concentrations", "Type",
                        "OuterXml");
                    BindingsUpdateHelper.UpdatePropertyAttribute(bindingsDocument,
                        "Calibrators", "Concentrations", "XPath",
                        "/mta:Transform[0]/mta:Settings/mta:StandardCurveFit/mta:Plexes");
                }
            }
        }
    }
}
