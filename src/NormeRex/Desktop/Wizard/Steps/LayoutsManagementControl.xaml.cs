using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.UserLayout.Selector;
using NotificationType = NormeRex.PlugIns.Notifications.NotificationType;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    /// Interaction logic for LayoutsManagementControl.xaml
    /// </summary>
    public partial class LayoutsManagementControl : UserControl
    {
        /// <summary>
        /// Pairs the text shown in the create dropdown with whether the editor opens in multiple
        /// plate mode; ToString supplies the text the dropdown displays.
        /// </summary>
        internal class LayoutPlateType
        {
            public string Description { get; }

            public bool IsMultiple { get; }

            public LayoutPlateType(string description, bool isMultiple)
            {
                Description = description;
                IsMultiple = isMultiple;
            }

            public override string ToString()
            {
                return Description;
            }
        }

        /// <summary>
        /// The dropdown is filled here because its items never change; the handlers below are
        /// detached again when the control unloads.
        /// </summary>
        public LayoutsManagementControl()
        {
            InitializeComponent();

            CreateDropDown.ItemsSource = LayoutPlateTypes;
            
            Unloaded += OnControlUnloaded;

            DataContextChanged += OnDataContextChanged;
        }

        private ILayoutManagementViewModel ViewModel => this.DataContext as ILayoutManagementViewModel;

        /// <summary>
        /// Resolved from the view model's container on every access, so this is null whenever the
        /// DataContext is not an ILayoutManagementViewModel.
        /// </summary>
        private ISecurityManagerClient EnhancedSecurity => ViewModel?.Container.Resolve<ISecurityManagerClient>();

        private INotificationService PopupNotificationService => ViewModel?.Container.Resolve<INotificationService>();

        private ILog Log => ViewModel?.Container.Resolve<ILog>();

        /// <summary>
        /// Multiplex data never counts as multiple plate mode, even when the view model also
        /// reports multiple plate data.
        /// </summary>
        private bool IsMultiplePlateMode => ViewModel?.HasMultiplePlateData == true && !ViewModel.UsePlexContainers;

        private bool IsMultiplexMode => ViewModel?.UsePlexContainers == true;

        private IEnumerable<LayoutPlateType> LayoutPlateTypes => PlateTypes;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhook from the previous view model first so it cannot keep raising double clicks
            // into this control.
            if (e.OldValue != null)
            {
                ((ILayoutManagementViewModel)e.OldValue).Selector.ItemLeftDoubleClicked -= OnSelectorDoubleClick;
            }

            // ViewModel already reads the new DataContext, so this also covers a DataContext that
            // is not an ILayoutManagementViewModel.
            if (e.NewValue == null || null == ViewModel?.Selector)
            {
                return;
            }

            var viewModel = (ILayoutManagementViewModel)e.NewValue;
            // Removing before adding keeps exactly one subscription if the same view model is
            // assigned again.
            viewModel.Selector.ItemLeftDoubleClicked -= OnSelectorDoubleClick;
            viewModel.Selector.ItemLeftDoubleClicked += OnSelectorDoubleClick;
        }

        /// <summary>
        /// Unsubscribing here lets the view model's selector stop holding a reference to this
        /// control; both control events are dropped too, so after unloading the control no longer
        /// follows DataContext changes.
        /// </summary>
        private void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            if (null != ViewModel?.Selector)
            {
                ViewModel.Selector.ItemLeftDoubleClicked -= OnSelectorDoubleClick;
            }

            Unloaded -= OnControlUnloaded;
            DataContextChanged -= OnDataContextChanged;
        }
        /// <summary>
        /// Represents the base plate types that are available for layout creation.
        /// </summary>
        private readonly IEnumerable<LayoutPlateType> PlateTypes = new List<LayoutPlateType>() { new LayoutPlateType("Single Plate", false), new LayoutPlateType("Multiple Plate", true) };

        /// <summary>
        /// A double click on a selector item does the same as pressing Edit, including the edit
        /// permission check.
        /// </summary>
        private void OnSelectorDoubleClick(object sender, SelectedIndexChangedEventArgs e)
        {
            OnEditButtonClick(sender, e);
        }

        /// <summary>
        /// Event handler for the split dropdown button's Item selected event. This will provide the proper sender when
        /// <see cref="LaunchLayoutManagementDialog(bool?, BaseLayout)"/> is called.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnCreateDropdownButtonClick(object sender, EventArgs eventArgs)
        {
            // Assumes SelectedItem is one of PlateTypes; any other item type would throw an
            // invalid cast here.
            var multipleMode = ((LayoutPlateType)CreateDropDown.SelectedItem).IsMultiple;
            LaunchLayoutManagementDialog(multipleMode);
        }

        /// <summary>
        /// Handler for the main create button to provide the proper sender when <see cref="LaunchLayoutManagementDialog(bool?, BaseLayout)"/> is called.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCreateButtonClick(object sender, RoutedEventArgs e)
        {
            // The plain create button opens in multiple plate mode unless plex containers are in
            // use, in which case it opens in single mode.
            LaunchLayoutManagementDialog(!IsMultiplexMode);
        }

        /// <summary>
        /// Handler for the main Edit button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            var layoutToEdit = ViewModel.SelectedLayout;

            LaunchLayoutManagementDialog(null, layoutToEdit);
        }

        /// <summary>
        /// Routes to the appropriate layout editor and scopes (create, edit) on the layout type.
        /// </summary>
        /// <param name="multipleMode">Launch in multiple plate mode, <code>false</code> for single mode.</param>
        /// <param name="targetLayout"><see cref="BaseLayout"/> to edit.</param>
        private void LaunchLayoutManagementDialog(bool? multipleMode = null, BaseLayout targetLayout = null)
        {
            // A null target means create, otherwise edit; each asks for its own permission and
            // quietly stops if it is refused.
            if (targetLayout == null && !HasCreateLayoutSecurity())
            {
                return;
            }

            if (targetLayout != null && !HasEditLayoutSecurity())
            {
                return;
            }

            // Starts as an unsaved result, so a failure while opening the editor falls through to
            // the save check and returns.
            var editorResult = LayoutEditorDialogResult.Cancelled();

            try
            {
                // If we have multiple plate data, no matter what we want to use the multiple plate mode to edit layouts.
                var isMultiplePlate = HasMultiLayoutData(multipleMode, targetLayout);
                
                // The layout handed to the editor is rebuilt for multiple mode only from the view
                // model's mode, not from isMultiplePlate, which only picks the plate population.
                var userLayoutSelection = GetEditorLayout(targetLayout, IsMultiplePlateMode);

                var layoutEditor = ViewModel.Container.Resolve<ILayoutEditorDialog>();
                if (ViewModel.IsRack)
                {
                    editorResult = layoutEditor.ShowRack(userLayoutSelection, ViewModel.LayoutConfiguration, false);
                }
                else
                {
                    // The editor population for plates is read from the layout configuration,
                    // choosing the single or multiple plate variant.
                    var plateSelection = ModelSerializer.DeserializeString<Data.Xml.LayoutEditorPopulation>(LayoutFileOperations.GetConfigLayoutPopulation(ViewModel.LayoutConfiguration, isMultiplePlate));

                    editorResult = layoutEditor.ShowPlate(plateSelection, userLayoutSelection, false);
                    
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to initialize a layout editor.", ex);
                PopupNotificationService?.Show(ex.Message, "NormeRex", NotificationType.Error);
            }

            // Only perform this action if the layout is saved
            if (editorResult?.IsSaved != true || editorResult.Layout == null)
            {
                return;
            }

            try 
            { 
                // When the selected layout cannot be edited, the edited result is saved as a new
                // layout instead of overwriting it.
                if (targetLayout == null || !ViewModel.CanEditSelectedLayout)
                {
                    ViewModel.CreateNewLayout(editorResult.Layout.ToUserLayout());
                }
                else
                {
                    ViewModel.EditSelectedLayout(editorResult.Layout.ToUserLayout());
                }
            }
            catch (Exception ex)
            {
                Log.Error("ShowLayoutEditor", ex);
                PopupNotificationService?.Show(ex.Message, "NormeRex", NotificationType.Error);
            }
        }

        private bool HasMultiLayoutData(bool? multipleMode, BaseLayout targetLayout)
        {
            var layout = targetLayout as LayoutDetails.Layout;

            // Any one of the three is enough: the requested mode, a layout already marked
            // multiple, or multiple plate data in the view model.
            return multipleMode == true || layout?.IsMultiple == true || IsMultiplePlateMode;
        }

        /// <summary>
        /// Gets the <see cref="NormeRex.Data.Xml.UserLayoutType"/> (layout configuration) for use by the layout editor when creating, or editing.
        /// </summary>
        /// <param name="targetLayout"></param>
        /// <param name="forceMultiple"></param>
        /// <returns></returns>
        private Data.Xml.UserLayoutType GetEditorLayout(BaseLayout targetLayout, bool forceMultiple = false)
        {
            if (ViewModel.IsRack)
            {
                // For a new rack layout, the first configuration item is used as the template;
                // this throws if Items is empty.
                return targetLayout is RackLayout rackLayout? rackLayout.ToUserLayout() : (ViewModel.LayoutConfiguration.Items.First() as Data.Xml.ExtendedLayout).ToUserLayout(ViewModel.LayoutConfiguration.SampleTypes);
            }
            var layout = targetLayout as LayoutDetails.Layout;

            var targetLayoutWithMode = forceMultiple
                ? layout?.RebuildForMultipleMode()
                : layout;

            // Returns null when creating a plate layout, or when the target is not a Layout.
            return targetLayoutWithMode?.ToUserLayout();
        }

        private bool HasCreateLayoutSecurity()
        {
            // The security client shows its own message when it refuses.
            return EnhancedSecurity.CanPerformOperation(Operations.CreateLayout, showNotifications: true);
        }
        private bool HasEditLayoutSecurity()
        {
            return EnhancedSecurity.CanPerformOperation(Operations.EditLayout, showNotifications: true);
        }
    }
}
