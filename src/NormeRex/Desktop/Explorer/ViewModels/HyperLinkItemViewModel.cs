/*
 * Represents one clickable link entry. The constructor resolves notification, logging and
 * context-help services from the container and fixes, once, which action the single command runs.
 * For a help-page item the command passes Uri to the context-help service as a topic. Otherwise it
 * hands Uri to Process.Start, and any exception is logged and shown as an error notification. Both
 * actions do nothing when Uri is null or empty.
 */
using System;
using System.Diagnostics;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;


namespace NormeRex.Desktop.Explorer.ViewModels
{
    public class HyperLinkItemViewModel : ViewModelBase
    {
        readonly INotificationService _notificationService;
        readonly ILog _log;
        readonly IContextHelp _contextHelp;
        readonly string _itemContent;
        readonly string _uri;
        readonly RelayCommand _openLinkCommand;

        public HyperLinkItemViewModel(IDependencyContainer container, string uri,
            string itemContent, bool isRequestToHelpPage = false)
        {
            // Only the container is checked, because every service comes from it; uri and
            // itemContent are stored as given, even when null.
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            _notificationService = container.Resolve<INotificationService>();
            _log = container.Resolve<ILog>();
            _contextHelp = container.Resolve<IContextHelp>();
            
            //  Check if the hyperlink should map to a context help topic. 
            //  If not, it is a hyperlink that the system can directly open.
            _openLinkCommand = isRequestToHelpPage
                ? new RelayCommand(OpenContextHelpTopic)
                : new RelayCommand(OpenLinkUri);  
            
            _uri = uri;
            _itemContent = itemContent;
        }
        
        INotificationService NotificationService
        {
            get
            {
                return _notificationService;
            }
        }
        
        ILog Log
        {
            get
            {
                return _log;
            }
        }

        IContextHelp ContextHelp
        {
            get
            {
                return _contextHelp;
            }
        }
        
        public string ItemContent
        {
            get
            {
                return _itemContent;
            }
        }

        public string Uri
        {
            get
            {
                return _uri;
            }
        }

        public RelayCommand OpenLinkCommand
        {
            get
            {
                return _openLinkCommand;
            }
        }

        void OpenLinkUri()
        {
            // A missing address returns quietly, with no log entry or notification, unlike a
            // failed start.
            if (String.IsNullOrEmpty(Uri))
            {
                return;
            }

            try
            {
                // Every exception from starting the process is caught, so an address that cannot
                // be opened never escapes the command into the UI.
                Process.Start(Uri);
            }
            catch (Exception ex)
            {
                Log.Error("Welcome page navigation failed.", ex);
                NotificationService.Show("Unable to navigate to the requested web page.", "Navigation Failed", NotificationType.Error);
            }
        }

        void OpenContextHelpTopic()
        {
            // The help path has no try/catch, so failures inside ShowTopic are not reported
            // through the notification service here.
            if (!String.IsNullOrEmpty(Uri))
            {
                ContextHelp.ShowTopic(Uri);
            }
        }
    }
}
