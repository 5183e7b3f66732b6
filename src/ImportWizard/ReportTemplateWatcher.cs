/*
 * Watches a protocol's report inputs and warns the user when they drift from the snapshot taken at
 * construction. The constructor resolves its services from the container, subscribes to the data
 * hub's XML update and plate change events, and records a sorted list of report IDs and the active
 * container count. Each handler does nothing without a template file, compares fresh state with
 * its snapshot, stores the new value and raises a warning notification. The notification's
 * handlers run the callback stored by SetRefreshCallback or open a single window listing the
 * available IDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Analysis.Views;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using InterfaceProtocol = NormeRex.PlugIns.Packages.IAssayPackageProtocol;

namespace ImportWizard
{
	internal class ReportTemplateWatcher
	{
		private readonly IDependencyContainer _container;
		private readonly ISaamProvider _saamProvider;
		private readonly AssayProtocolDataHub _dataHub;
		private readonly PackageContent _package;
		private ReportTemplateAvailableIdsWindow _availableIdsWindow;
		private IReadOnlyList<string> _currentReportIds;
		private Action _saveTemplateAction;
		private int _measuredControlsCount;

		public ReportTemplateWatcher(IDependencyContainer container)
		{
			if (container == null) throw new ArgumentNullException(nameof(container));
			this._container = container;
			this._saamProvider = this.Container.Resolve<ISaamProvider>();
			this._dataHub = this.Container.Resolve<AssayProtocolDataHub>();
			this._package = this.Container.Resolve<PackageContent>();
			this.DataHub.XmlSourceUpdateRequired += OnXmlSourceUpdateRequired;
			this.DataHub.Layout.PlateDataContainerChanged += OnPlateAllChange;
			// Baselines used by both event handlers to decide whether anything changed.
			this._currentReportIds = CollectReportIds();
			this._measuredControlsCount = this.DataHub.Layout.ActiveContainerCollection.Count;
		}

		private IDependencyContainer Container => this._container;
		private ISaamProvider SaamProvider => this._saamProvider;
		private AssayProtocolDataHub DataHub => this._dataHub;
		private PackageContent Package => this._package;

		public bool HasReportTemplate
		{
			get
			{
				InterfaceProtocol protocol = this.Package.Protocol;
				string path = protocol == null ? null : protocol.ReportTemplateDocxPath;
				// File.Exists returns false for a null path, so a missing protocol or path counts
				// as having no template.
				return File.Exists(path);
			}
		}

		public void SetRefreshCallback(Action saveTemplateAction)
		{
			this._saveTemplateAction = saveTemplateAction;
		}

		/// <summary>
		/// Flattens report items into one list: each item's Id, plus the ItemId of every content
		/// entry for content reports. Items A (content x, y) and B give [A, B, x, y] after sorting.
		/// </summary>
		private IReadOnlyList<string> CollectReportIds()
		{
			MatrixTransformAnalysis mtaConfig = this.DataHub.GetMTAConfig();
			if (mtaConfig?.Report?.Items == null)
			{
				return Array.Empty<string>();
			}

			List<string> result = new List<string>();
			foreach (ReportItemBase item in mtaConfig.Report.Items)
			{
				TransformContentReport contentReport = item as TransformContentReport;
				if (contentReport != null)
				{
					result.Add(item.Id);
					result.AddRange(contentReport.Content.Select(c => c.ItemId));
				}
				else
				{
					result.Add(item.Id);
				}
			}

			// Sorting lets ListsAreEqual compare position by position regardless of the order the
			// items arrive in.
			result.Sort();
			return result;
		}

		private void OnXmlSourceUpdateRequired(object sender, UpdateReason e)
		{
			if (!this.HasReportTemplate) return;

			IReadOnlyList<string> ids = CollectReportIds();
			if (ListsAreEqual(this._currentReportIds, ids)) return;

			// The snapshot is replaced before warning so a repeat event with the same IDs does not
			// warn again.
			this._currentReportIds = ids;
			this.AskForReportUpdate();
		}

		private void OnPlateAllChange(object sender, PlateAllChangeEventArgs e)
		{
			// Only a change in count triggers, e.g. 96 to 95 active containers warns, while
			// swapping containers at the same count does not.
			if (!this.HasReportTemplate || this._measuredControlsCount == this.DataHub.Layout.ActiveContainerCollection.Count) return;

			this._measuredControlsCount = this.DataHub.Layout.ActiveContainerCollection.Count;
			this.AskForReportUpdate();
		}
		private bool ListsAreEqual(IReadOnlyList<string> first, IReadOnlyList<string> second)
		{
			if (first.Count != second.Count) return false;

			for (int i = 0; i < first.Count; i++)
			{
				// Compares ordinally and ignores case, so IDs differing only in letter case count
				// as unchanged.
				if (!first[i].Equals(second[i], StringComparison.OrdinalIgnoreCase)) return false;
			}
			return true;
		}

		private void AskForReportUpdate()
		{
			// The first handler runs the stored save callback and the second opens the ID window.
			this.SaamProvider.Display(KnownNotifications.TemplateUpdateRequired, 
									  SaamMessageType.Warning, 
									  true, 
									  true, 
									  "Report elements have changed since the last report template modification. Please <a>update the report template</a> as required (a full list of report element IDs is available <a>here</a>).", 
									  _ => this._saveTemplateAction(),
									  _ => ShowAvailableIds());

			// If the ID window is open, its list is refreshed on the window's dispatcher thread;
			// the null checks skip this when it is closed.
			this._availableIdsWindow?.Dispatcher.Invoke(() => (this._availableIdsWindow?.DataContext as ReportTemplateAvailableIdsViewModel)?.UpdateReportIdsList());
		}

		private void ShowAvailableIds()
		{
			// Keeps a single window; a second request only focuses the existing one.
			if (this._availableIdsWindow != null)
			{
				this._availableIdsWindow.Focus();
				return;
			}

			this._availableIdsWindow = new ReportTemplateAvailableIdsWindow
			{
				DataContext = new ReportTemplateAvailableIdsViewModel(this.Container)
			};
			this._availableIdsWindow.Closed += OnAvailableIdsClosed;
			this._availableIdsWindow.Show();
		}

		private void OnAvailableIdsClosed(object sender, EventArgs e)
		{
			// Unsubscribing and clearing the field lets the next ShowAvailableIds create a fresh
			// window.
			this._availableIdsWindow.Closed -= OnAvailableIdsClosed;
			this._availableIdsWindow = null;
		}
	}
}
