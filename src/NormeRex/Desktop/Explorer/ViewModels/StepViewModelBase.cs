/*
 * Abstract base for step view models that carry a unique Id, three display strings and a
 * visibility flag, all raising change notifications. Services are resolved from the dependency
 * container on each property read. Subclasses supply a configuration get/apply pair and can ask a
 * host to navigate through the RequestNavigate event. The standard dispose pattern routes both
 * Dispose and the finalizer to an overridable Dispose(bool).
 */
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Signatures;
using System;
using NormeRex.PlugIns.Launcher;
using NormeRex.PlugIns.Packages;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public abstract class StepViewModelBase : ViewModelBase, IDisposable
    {
        private readonly IDependencyContainer m_Container;
        private readonly string m_Id;
        private string m_Header;
        private string m_TabName;
        private string m_Name;
        private bool m_IsVisible;

        protected StepViewModelBase(IDependencyContainer container)
            : base()
        {
            m_Container = container ?? throw new ArgumentNullException(nameof(container));
            // Each instance gets a new GUID string, so two steps with the same name still have
            // distinct Ids.
            m_Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Runs only when Dispose() was not called, because Dispose suppresses finalization; it
        /// passes false so that overrides touch only unmanaged state.
        /// </summary>
        ~StepViewModelBase()
        {
            Dispose(false);
        }

        protected IDependencyContainer Container
        {
            get { return m_Container; }
        }

        /// <summary>
        /// Each service property resolves from the container on every read, and nothing is cached
        /// here, so the instance returned depends on how the container registered the service.
        /// </summary>
        protected ISecurityManagerClient EnhancedSecurity
        {
            get { return Container.Resolve<ISecurityManagerClient>(); }
        }

        protected IElectronicSignatures ElectronicSignatures
        {
            get { return Container.Resolve<IElectronicSignatures>(); }
        }

        protected IAssayData AssayData
        {
            get { return Container.Resolve<IAssayData>(); }
        }

        protected INotificationService PopupNotificationService
        {
            get { return Container.Resolve<INotificationService>(); }
        }

        protected IPackageEditors PackageEditors
        {
            get { return Container.Resolve<IPackageEditors>(); }
        }

        protected IExplorerSettings Settings
        {
            get { return Container.Resolve<IExplorerSettings>(); }
        }

        protected ISandbox Sandbox
        {
            get { return Container.Resolve<ISandbox>(); }
        }

        protected IAssayPackageManager AssayPackageManager
        {
            get { return Container.Resolve<IAssayPackageManager>(); }
        }

        protected ILicenseFeatures LicenseFeatures
        {
            get { return Container.Resolve<ILicenseFeatures>(); }
        }

        protected ILog Log
        {
            get { return Container.Resolve<ILog>(); }
        }

        public string Id
        {
            get { return m_Id; }
        }

        public string Header
        {
            get { return m_Header; }
            // An equal value is ignored, so a no-op assignment raises no PropertyChanged; the
            // lambda form takes the property name from the expression.
            protected set
            {
                if (value == m_Header) return;
                m_Header = value;
                RaisePropertyChanged(() => this.Header);
            }
        }

        public string TabName
        {
            get { return m_TabName; }
            protected set
            {
                if (value == m_TabName) return;
                m_TabName = value;
                RaisePropertyChanged(() => this.TabName);
            }
        }

        public string Name
        {
            get { return m_Name; }
            protected set
            {
                if (value == m_Name) return;
                m_Name = value;
                // Unlike its siblings, this raises by string literal, so renaming the property
                // requires updating this string as well.
                RaisePropertyChanged("Name");
            }
        }

        public bool IsVisible
        {
            get { return m_IsVisible; }
            // The only display property with a public setter, so views or hosts can toggle it
            // directly.
            set
            {
                if (m_IsVisible == value) return;

                m_IsVisible = value;
                RaisePropertyChanged(() => this.IsVisible);
            }
        }

        /// <summary>
        /// The shape of the configuration object is defined by each subclass; the base class never
        /// inspects it.
        /// </summary>
        public abstract object GetActualConfiguration();

        public abstract void ApplyConfiguration(object configuration);

        #region Request Navigate Event

        public class RequestNavigateEventArgs : EventArgs
        {
            public RequestNavigateEventArgs(string sectionName)
            {
                SectionName = sectionName;
            }

            public string SectionName { get; private set; }
        }

        public event EventHandler<RequestNavigateEventArgs> RequestNavigate;

        protected void RaiseRequestNavigate(string sectionName)
        {
            // Without this check, raising with no subscribers would throw a
            // NullReferenceException.
            if (RequestNavigate != null)
            {
                var args = new RequestNavigateEventArgs(sectionName);
                RequestNavigate(this, args);
            }
        }

        #endregion Request Navigate Event

        /// <summary>
        /// Sets all three display strings to the same value; each setter raises its own
        /// notification only when its value actually changes.
        /// </summary>
        public void SetName(string name)
        {
            Name = name;
            TabName = name;
            Header = name;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty in the base; overrides add cleanup and receive true from Dispose() or false from
        /// the finalizer.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
        }
    }
}
