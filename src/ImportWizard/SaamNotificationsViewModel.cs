/*
 * Lists the notification kinds a user has suppressed and lets each one be turned back on. Known
 * kinds come from two notification catalogs. Each kind whose id-keyed boolean is true in the
 * user's Saam settings becomes a re-enable entry. Re-enabling clears that flag, rebuilds the list,
 * and raises a change notification for the flag property. The list is rebuilt on every refresh and
 * on every read of HasSuppressedNotifications, so it always mirrors the stored settings rather
 * than a cached state.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Saam;

namespace ImportWizard
{
    class SaamNotificationsViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly IPrimitiveStorage _primitiveStorage;
        private readonly IPrimitiveLocation _saamSettings;
        private readonly ObservableCollection<ReenableNotificationViewModel> _suppressedNotifications = new ObservableCollection<ReenableNotificationViewModel>();

        public SaamNotificationsViewModel(IPrimitiveStorage primitiveStorage)
        {
            if (primitiveStorage == null)
                throw new ArgumentNullException("primitiveStorage");

            _primitiveStorage = primitiveStorage;
            // The settings location is resolved once from the user scope and reused for every read
            // and write below.
            _saamSettings = PrimitiveStorage.User.MAD.Saam();
        }

        private IPrimitiveStorage PrimitiveStorage
        {
            get { return _primitiveStorage; }
        }

        public IEnumerable<ReenableNotificationViewModel> SuppressedNotifications
        {
            get { return _suppressedNotifications; }
        }

        public bool HasSuppressedNotifications
        {
            get
            {
                // Reading this property has a side effect: the collection is cleared and refilled.
                // Views bound to SuppressedNotifications see fresh entries whenever it is read.
                RefreshSuppressedNotifications();

                return _suppressedNotifications.Any();
            }
        }

        private IPrimitiveLocation SaamSettings
        {
            get { return _saamSettings; }
        }

        public void RaiseHasSuppressedNotificationsChanged()
        {
            RefreshSuppressedNotifications();

            // Bindings that re-read HasSuppressedNotifications after this notification trigger
            // another rebuild, so the list is refreshed twice per call.
            RaisePropertyChanged(() => HasSuppressedNotifications);
        }

        private void RefreshSuppressedNotifications()
        {
            // Clearing first means entries from a previous refresh are discarded, not merged, so a
            // kind appears at most once per catalog.
            _suppressedNotifications.Clear();

            foreach (var notification in EnumerateKnownNotificationKinds())
            {
                // The key is the notification id's string form. A missing key defaults to false,
                // so a kind counts as suppressed only when explicitly stored as true.
                if (SaamSettings.GetBool(notification.Id.ToString(), false))
                {

                    _suppressedNotifications.Add(new ReenableNotificationViewModel(notification, n =>
                    {
                        // The key passed to the callback is written back as false, which
                        // un-suppresses that kind for the user.
                        SaamSettings.SetBool(n, false);

                        // Rebuilding here clears the collection, including the entry whose
                        // callback is running, and recreates entries for the kinds still
                        // suppressed.
                        RaiseHasSuppressedNotificationsChanged();
                    }));
                }
            }
        }

        private IEnumerable<NotificationKind> EnumerateKnownNotificationKinds()
        {
            var analysisNotifications = NotificationExtensions.GetKnownNotifications<NotificationKind>(
                typeof(KnownNotifications));
            var webNotifications = NotificationExtensions.GetKnownNotifications<NotificationKind>(
                typeof(MtaKnownNotifications));

            // Concat keeps duplicates, so an id present in both catalogs would yield two entries.
            return analysisNotifications.Concat(webNotifications);
        }
    }
}
