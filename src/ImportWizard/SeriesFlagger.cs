/*
 * Decides whether an item may be flagged or highlighted, based on a cached permission flag plus
 * the item's own settings. The constructor resolves its services from the container and computes
 * the flag, which is recomputed whenever the permissions service raises PermissionsChanged.
 * Refusals for input fields can show a message box owned by the main window.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.AnalysisControl;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.Desktop.Security;
using System;
using System.Windows;

namespace ImportWizard {
	internal class SeriesFlagger : ISeriesFlagging {

		public SeriesFlagger(IDependencyContainer container) {
			if (container == null) {
				throw new ArgumentNullException("container");
			}

			_container = container;
			Permissions = container.Resolve<IProtocolOperationsPermissions>();
			Permissions.PermissionsChanged += Permissions_PermissionsChanged;
			Security = container.Resolve<ISecurityManagerClient>();
			MessageBoxManager = container.Resolve<IMessageBoxManager>();
			// Must come last: it reads both Permissions and Security, so they need to be assigned
			// first.
			UpdatePermissions();
		}
		private readonly IDependencyContainer _container;
		private readonly IProtocolOperationsPermissions Permissions;
		private readonly ISecurityManagerClient Security;
		private readonly IMessageBoxManager MessageBoxManager;
		/// <summary>
		/// Cached result of UpdatePermissions, so CanFlag and CanHighlight make no service calls.
		/// </summary>
		private bool HasFlagPermission;

		private void Permissions_PermissionsChanged(object sender, EventArgs e) {
			UpdatePermissions();
		}

		public bool CanFlag(IFlaggable flaggable, bool suppressNotifications = false) {
			// We need to check the permissions that we resolved by constructor injection,
			// because this method may still be called before the correct dependencies were set
			// for the flaggable.

			if (!HasFlagPermission || !flaggable.FlaggingAllowed) {
				return false;
			}

			// With permission and FlaggingAllowed both true, a non-input field can be flagged.
			if (!flaggable.IsInputField) {
				return true;
			}

			// Only input fields reach here; they are refused, with a message unless suppressed.
			if (!suppressNotifications) {
				ShowInfoMessage("Flagging of numerical field data is not supported.");
			}

			return false;
		}

		/// <summary>
		/// Unlike CanFlag, input fields are not excluded, so they can be highlighted but not
		/// flagged.
		/// </summary>
		public bool CanHighlight(IFlaggable flaggable) {
			if (!HasFlagPermission) {
				return false;
			}

			return flaggable.FlaggingAllowed;
		}

		private void ShowInfoMessage(string message) {
			MessageBoxResult mr = MessageBoxManager.Show(message, "Analysis Control",
				MessageBoxButton.OK, MessageBoxImage.Hand, GetMainWindow());
		}
		private void UpdatePermissions() {
			HasFlagPermission
				= Permissions.CanModifyInputData
				&& Security.CanPerformOperation(Operations.FlagSample, false, false);
		}

		/// <summary>
		/// Null when no IMainWindow is registered or it is not a Window.
		/// </summary>
		private Window GetMainWindow() {
			return _container != null && _container.IsRegistered<IMainWindow>()
				? (_container.Resolve<IMainWindow>() as System.Windows.Window)
				: null;
		}
	}
}
