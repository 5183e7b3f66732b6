/*
 * Exposes the fill settings to the editor view and keeps the group selector's availability in step
 * with them. The constructor resolves the FillEditSettingsViewModel, subscribes this instance as
 * its observer and seeds SelectedSampleTypeMaxGroup from the current layout's position count. Each
 * OnChanged notification then raises a change for IsGroupSelectorAvailable so bindings read it
 * again, and Dispose releases the handle returned by Subscribe.
 */
namespace NormeRex.Desktop.Controls.LayoutEditor
{
    using System;
    using GalaSoft.MvvmLight;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Desktop.Controls.LayoutEditor.Models;
    using NormeRex.Desktop.Controls.LayoutEditor.Observer;
    using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
    using NormeRex.PlugIns;

    public class FillSettingsEditorControlViewModel: ViewModelBase, Observer.IObserver<FillEditSettingsViewModel>, IDisposable
    {
        private readonly IDependencyContainer dependencyContainer;
        private readonly IDisposable settingsSubscription;
        private readonly FillEditSettingsViewModel settings;
        private double selectedSampleTypeMaxGroup;

        public FillSettingsEditorControlViewModel(IDependencyContainer container)
        {
            // A null container is rejected up front because the constructor itself resolves from
            // it and every later property resolves through it.
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            dependencyContainer = container;
            settings = container.Resolve<FillEditSettingsViewModel>();
            // Subscribing registers this instance for OnChanged callbacks; the returned handle is
            // kept so Dispose can release it.
            settingsSubscription = Settings.Subscribe(this);
            // Goes through the setter rather than the field, so a property change is raised for
            // the initial position count.
            SelectedSampleTypeMaxGroup = LayoutBuilder.UserLayout.NumPositions;
        }


        private IDependencyContainer Container
        {
            get
            {
                return dependencyContainer;
            }
        }

        private LayoutBuilder LayoutBuilder
        {
            get
            {
                // Resolved from the container on every access rather than cached.
                return Container.Resolve<LayoutBuilder>();
            }
        }

        private IDisposable FillSettingsEditorObserver
        {
            get
            {
                return settingsSubscription;
            }
        }

        public FillEditSettingsViewModel Settings
        {
            get
            {
                return settings;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the group selector available.
        /// </summary>
        /// <remarks>
        ///     The group selector not available only in empty mode.
        /// </remarks>
        public bool IsGroupSelectorAvailable
        {
            get
            {
                // Computed on each read with no backing field, so bindings only see a new value
                // when OnChanged raises the notification for it.
                return Settings.SampleTypeId != NormeRex.Data.Layout.LayoutDetails.UnusedType;
            }
        }

        /// <summary>
        ///     Gets or sets the selected sample type max group.
        /// </summary>
        public double SelectedSampleTypeMaxGroup
        {
            get
            {
                return selectedSampleTypeMaxGroup;
            }
            set
            {
                selectedSampleTypeMaxGroup = value;
                RaisePropertyChanged("SelectedSampleTypeMaxGroup");
            }
        }

        /// <summary>
        ///     Invokes when property change.
        /// </summary>
        /// <param name="value">
        ///     The value of changed property.
        /// </param>
        public void OnChanged(FillEditSettingsViewModel value)
        {
            // The passed value is not read; announcing the change is enough because the property
            // recomputes from Settings.
            RaisePropertyChanged("IsGroupSelectorAvailable");
        }

        /// <summary>
        ///     Disposes the object.
        /// </summary>
        public void Dispose()
        {
            FillSettingsEditorObserver.Dispose();
        }
    }
}
