/*
 * Wraps one notification kind for display and exposes a command that passes that notification's
 * Id, converted to a string, to the handler given at construction. A null notification is rejected
 * at once, while a null handler is allowed and makes the command do nothing.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.PlugIns.Saam;

namespace ImportWizard
{
    class ReenableNotificationViewModel : ViewModelBase
    {
        readonly NotificationKind _notification;
        readonly NotificationHandler _onReenable;
        private readonly RelayCommand _ReenableCommand;

        public ReenableNotificationViewModel(NotificationKind notification, NotificationHandler onReenable)
        {
            if (notification == null) 
                throw new ArgumentNullException("notification");
            _notification = notification;
            _onReenable = onReenable;
            // No can-execute predicate is given, so the command is always enabled and only the
            // handler null check decides whether anything happens.
            _ReenableCommand = new RelayCommand(OnReenableCommandExecuted);
        }

        /// <summary>Human readable notification description.</summary>
        public string Description
        {
            get { return _notification.Description; }
        }

        public RelayCommand ReenableCommand
        {
            get { return _ReenableCommand; }
        }

        private void OnReenableCommandExecuted()
        {
            var handler = _onReenable;
            if (handler != null) handler(_notification.Id.ToString());
        }
    }
}
