/*
 * Builds the XML bindings document that the property editor shows for the report section, chosen
 * by activity, table selection, multiple selection and report type. Setting SelectedTableIndex or
 * IsActive rebuilds the bindings. SelectedReportTypeName, SelectedReportIndexOfGroup and
 * IsSelectedParentNode raise no notification, so they need to be set before either trigger. After
 * a configuration edit, HandleConfigXmlUpdated writes an audit entry, has the hub validate the
 * change against the old model, and rebuilds the bindings when several items are selected. The
 * result is published as both BindingsDocument and its string form Bindings.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	internal sealed class ReportConfigurationViewModel : ConfigurationViewModelBase
	{
		private const string EndpointSuffix = "Endpoint";
		private const string KineticsSuffix = "Kinetics";

		private int _selectedTableIndex;
		private bool _isActive;


		public ReportConfigurationViewModel(IDependencyContainer container)
			: base(container)
		{
			MultipleEditModeAdviseMessageItemName = "report element";
			MultipleEditModeAdviseMessage = string.Format(BatchMessageTemplate, MultipleEditModeAdviseMessageItemName, "report elements");

			// Goes through the setter, so UpdateBindings runs while IsActive is still false and
			// the empty bindings are loaded.
			SelectedTableIndex = -1;
		}

		/// <summary>
		/// No selection array, or a single entry, uses the single-selection title.
		/// </summary>
		public override string Title => SelectedIndexes == null || SelectedIndexes.Length <= 1 ? GetSingleSelectionTitle() : GetMultiSelectedTitle();

		public override int SelectedTableIndex
		{
			get => _selectedTableIndex;
			set
			{
				_selectedTableIndex = value;
				UpdateBindings();
				// The manager stays visible for a selected parent node even with no table;
				// IsSelectedParentNode only takes effect on the next set of this property.
				IsConfigurationManagerVisible = _selectedTableIndex > -1 ||
				                                IsSelectedParentNode;
				RaiseHeaderPropertiesChanged();
			}
		}

		public bool IsSelectedParentNode { get; set; }
		public bool IsActive
		{
			get => _isActive;
			set
			{
				_isActive = value;
				UpdateBindings();
			}
		}
		public override bool HasReadOnlyPermissions => !EnhancedSecurity.CanPerformOperation(Operations.EditReport);
		public int SelectedReportIndexOfGroup { get; set; }
		public string SelectedReportTypeName { get; set; }

		protected override string GetGeneralTitle()
		{
			return "Report Configuration";
		}

		protected override string FormatSpecifiedTitle()
		{
			return _specifiedTitle + " Element";
		}

		protected override string GetMultiSelectedTitle()
		{
			return "Reports Configuration";
		}

		protected override void HandleConfigXmlUpdated(MatrixTransformAnalysis oldModel)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditReport);
			// Validation receives the pre-edit model together with the current table index and
			// selection.
			Hub.ValidateReportUpdated(oldModel, _selectedTableIndex, SelectedIndexes, BindingsDocument);
			if (SelectedIndexes != null && SelectedIndexes.Length > 1)
			{
				// Common-property styling depends on the values just edited, so a multiple
				// selection is recomputed.
				UpdateBindings();
			}
		}

		protected override void UpdateBindings()
		{
			var bindingsDocument = GetBindingsFileForSelection();
			if (SelectedIndexes != null && SelectedIndexes.Length > 1)
			{
				try
				{
					// Styles the properties whose values all selected items share; a failure is
					// logged and reported, and the unstyled document is still published below.
					var commonProperties = MultipleSelectionMatrixHelper.GetItemCommonProperties<object>(Hub.Model.Report.Items, bindingsDocument, SelectedIndexes);
					BindingsUpdateHelper.UpdateBindingsPropertiesStyles(bindingsDocument, commonProperties);
				}
				catch (Exception exception)
				{
					Logger.Debug("An internal error occurred.", exception);
					var notification = NotificationService.Show("An internal error occurred. See the application log for more details.", "NormeRex",
						NotificationType.Error, null);
				}
			}

			// In case the two strings are the same no need to update as it's just a waste, by doing that we can avoid the task of freezing the UI until the bindings are processed (recreating the PropertyEditor content)
			if (Bindings != null && Bindings.Equals(bindingsDocument?.ToString(), StringComparison.InvariantCultureIgnoreCase))
			{
				return;
			}

			// An early return above leaves both BindingsDocument and Bindings untouched when the
			// text differs only by case.
			BindingsDocument = bindingsDocument;
			Bindings = bindingsDocument?.ToString();
		}

		private XDocument GetBindingsFileForSelection()
		{
			// An inactive editor always shows the empty bindings, whatever the selection.
			if (!IsActive)
				return GetEmptyBindings();
			// No table and at most one selection shows the top-level report bindings. A null
			// SelectedIndexes counts as no multiple selection.
			if ((_selectedTableIndex < 0) && (SelectedIndexes == null || SelectedIndexes.Length < 2))
				return BindingsUpdateHelper.LoadBindingsDocument("Reports.Report");

			// Runs before the template is loaded; it only acts for the Script type.
			SetIsReadOnly();

			var doc = GetReportItemBindings();
			// SelectedReportIndexOfGroup is applied to the item template before any type-specific
			// edits.
			BindingsUpdateHelper.UpdateBindingsIndexes(doc, "0", SelectedReportIndexOfGroup);

			if (SelectedIndexes?.Length > 1)
			{
				// A multiple selection keeps only the Sheet bindings and skips the per-type
				// adjustments.
				BindingsUpdateHelper.RemoveBindingsExcept(doc, new[] { "Sheet" });
				return doc;
			}
			UpdateBindings(doc);
			return doc;
		}

		private XDocument GetEmptyBindings() => BindingsUpdateHelper.LoadBindingsDocument(EmptyBindingsFileName);

		private XDocument GetReportItemBindings()
		{
			var doc = BindingsUpdateHelper.LoadBindingsDocument($"Reports.{SelectedReportTypeName}");
			// A report type with no template, such as "Reports.Histogram" missing, falls back to
			// the empty bindings.
			return doc ?? GetEmptyBindings();
		}

		/// <summary>
		/// Types not listed keep the template unchanged.
		/// </summary>
		private void UpdateBindings(XDocument document)
		{
			switch (SelectedReportTypeName)
			{
				case "Sample Table":
				case "Histogram":
					UpdateBindingsSampleTypes(document);
					return;
				case "Transform Content":
					UpdateTransformContentBindings(document);
					return;
				case "Advice Table":
				case "Validations Table":
				case "Evaluations Table":
					UpdateMultiTargetBindings(document);
					return;
			}
		}

		private void UpdateBindingsSampleTypes(XDocument document)
		{
			// Hub sample types become one comma-separated default, so ["A","B"] becomes "A,B".
			var sampleTypes = string.Join(",", Hub.SampleTypes);
			BindingsUpdateHelper.UpdatePropertyAttribute(document, SelectedReportTypeName, "Sample Types", "DefaultValue", sampleTypes, null);
		}

		private void UpdateTransformContentBindings(XDocument document)
		{
			BindingsUpdateHelper.UpdatePropertyAttribute(document, "Content", "Content", "CustomControlSettings", $"{SelectedReportIndexOfGroup}", "ReportIndex0");
			// ElementAtOrDefault gives null when the index is past the end; every chart id is then
			// null and the loop writes nothing.
			var reportContent = Hub.Reports.OfType<TransformContentReport>().ElementAtOrDefault(SelectedReportIndexOfGroup);
			var chartItemNames = new[] { "Chart", "DoseResponseCurves" };
			for (int i = 0; i < chartItemNames.Length; i++)
			{
				var chartItemNameBase = chartItemNames[i];
				// Takes the first content item whose ItemId starts with the prefix, ignoring case,
				// so "chart2" matches "Chart".
				var chartItemId = reportContent?.Content?.FirstOrDefault(c =>
					c.ItemId.StartsWith(chartItemNameBase, StringComparison.OrdinalIgnoreCase))?.ItemId;
				if (string.IsNullOrEmpty(chartItemId))
					continue;
				var chartSizeCategoryName = "Chart0";
				// Both prefixes write to the same "Chart0" category token, into both XPath and
				// IncludeCondition.
				BindingsUpdateHelper.UpdatePropertyAttribute(document, "Page Settings (Template Layout Only)", "Chart Size", "XPath", chartItemId, chartSizeCategoryName);
				BindingsUpdateHelper.UpdatePropertyAttribute(document, "Page Settings (Template Layout Only)", "Chart Size", "IncludeCondition", chartItemId, chartSizeCategoryName);
			}
		}

        /// <summary>
        /// Changes read-only state only for Script reports under enhanced security; all other types
        /// leave it as it is.
        /// </summary>
        private void SetIsReadOnly()
        {
			if (!string.Equals(SelectedReportTypeName, "Script") || !EnhancedSecurity.IsEnabled)
				return;

			// set the report to read only in case there is no permission to edit scripts
			SetIsReadOnly(!EnhancedSecurity.CanPerformOperation(Operations.CreateEditScripts));
        }

		/// <summary>
		/// Extends the Id property's XPath with a second path to the matching table's Id. If the
		/// property, its XPath, the report item's Id or a matching table is missing, the document
		/// is left unchanged.
		/// </summary>
		private void UpdateMultiTargetBindings(XDocument doc)
		{
			var idElement = doc.XPathSelectElement("/Bindings/Categories/Category/Property[@Name='Id']");
			if (idElement == null)
				return;
			var idAttribute = idElement.Attribute("XPath");
			var xpath = idAttribute?.Value;
			if (xpath == null)
				return;

			// Config is parsed again on each call.
			var transformAnalysisModel = XDocument.Load(new StringReader(Config));

			var ns = new XmlNamespaceManager(new NameTable());
			ns.AddNamespace("mta", "http://www.normerex.com/matrixtransformanalysis");
			// Drops the attribute step: "/Items/Item[2]/@Id" becomes "/Items/Item[2]/" and then
			// "/Items/Item[2]".
			var reportModelXpath = xpath.Split('@').First().TrimEnd('/');
			var idValue = transformAnalysisModel.XPathSelectElement($"/mta:MatrixTransformAnalysis/mta:Report{reportModelXpath}", ns)?.Attribute("Id")?.Value;
			if (idValue == null)
				return;

			// "Advice Table" becomes "mta:AdviceTables", and "Validations Table" loses "s " first
			// and becomes "mta:ValidationTables".
			var reportTableTypeName = $"mta:{SelectedReportTypeName.Replace("s ", "").Replace(" ", "")}s";
			var numberOfReportTable = EnumerableExtensions.IndexWhere(transformAnalysisModel
				.XPathSelectElements($"/mta:MatrixTransformAnalysis/{reportTableTypeName}/mta:Table", ns),
				t => string.Equals(t.Attribute("Id")?.Value, idValue));
			if (numberOfReportTable < 0)
				return;

			// IndexWhere is zero-based and XPath positions are one-based, so table 0 is written as
			// Table[1].
			idAttribute.Value += $";#/mta:MatrixTransformAnalysis/{reportTableTypeName}/mta:Table[{numberOfReportTable + 1}]/@Id";
		}


	}
}
