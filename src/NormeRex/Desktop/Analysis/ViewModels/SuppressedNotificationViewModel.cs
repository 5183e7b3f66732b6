/*
 * Wraps one SAAM notification kind for display, exposing its description and a command. Running
 * the command writes a DWORD value of 0, named after the notification's Id, under the current
 * user's SAAM registry key. It then invokes the optional callback supplied by the owner.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common;
using NormeRex.Common.Desktop.Saam;
using Microsoft.Win32;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class SuppressedNotificationViewModel : ViewModelBase
    {
        private readonly SaamProvider.NotificationKind _notification;
        private readonly Action _raiseEnabled;
        private RelayCommand _reenableCommand;

        public SuppressedNotificationViewModel(SaamProvider.NotificationKind notification,
            Action raiseEnabled)
        {
            // Only the notification is required; raiseEnabled may be null and is checked before
            // each call.
            if (notification == null) throw new ArgumentNullException("notification");
            _notification = notification;
            _raiseEnabled = raiseEnabled;
            ReenableCommand = new RelayCommand(RenableNotification);
        }

        public string Description
        {
            get { return _notification.Description; }
        }

        public RelayCommand ReenableCommand
        {
            get { return _reenableCommand; }
            private set { _reenableCommand = value; }
        }

        private void RenableNotification()
        {
            RegistryHelper.SetRegistryValueEx("HKEY_CURRENT_USER\\Software\\NormeRex\\NormeRex Desktop\\Analysis\\SAAM",
                _notification.Id.ToString(), 0, RegistryValueKind.DWord);
            var raiseEnabled = _raiseEnabled;
            if (raiseEnabled != null)
                raiseEnabled();
        }
    }
}
