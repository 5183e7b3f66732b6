using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using NormeRex.Common;
using NormeRex.Security.Common.Filtering;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;

using GalaSoft.MvvmLight;

namespace NormeRex.Security.Common.UI.ViewModels
{
    public class FilterOptionsViewModel<TLog> : ViewModelBase
        where TLog : IFilterableItem
    {
        public class UserFilterKey : IEquatable<UserFilterKey>
        {
            private readonly string _userId;
            private readonly string _userName;


            public UserFilterKey(string userId, string userName)
            {
                _userId = userId;
                _userName = userName;
            }


            public string UserId { get { return _userId; } }

            public string UserName { get { return _userName; } }


            public bool Equals(UserFilterKey other)
            {
                // Return early if the other is a null or the same instance as this one
                if (other == null)
                    return false;

                if (ReferenceEquals(this, other))
                    return true;

                // Both parts are compared ordinally and case-sensitively, so keys differing only
                // in name case are distinct.
                return string.Equals(UserId, other.UserId) &&
                       string.Equals(UserName, other.UserName);
            }


            public override bool Equals(object obj)
            {
                // Return early if the other is a null or the same instance as this one
                if (obj == null)
                    return false;

                if (ReferenceEquals(this, obj))
                    return true;

                // Objects of a different type are never equal
                if (obj.GetType() != GetType())
                    return false;

                return Equals((UserFilterKey)obj);
            }


            public override int GetHashCode()
            {
                // Consistent with Equals: null parts contribute 0, and 397 spreads the id bits
                // before combining with the name.
                return ((UserId != null ? UserId.GetHashCode() : 0) * 397) ^ (UserName != null ? UserName.GetHashCode() : 0);
            }

            /// <summary>
            /// The display text for the user list is the name, including the "Unresolved (...)"
            /// form.
            /// </summary>
            public override string ToString() => UserName;
        }

        private readonly IUserManagement _userManagement;

        private bool _isDateRangeFilterActive;
        private DateTime _startDate;
        private DateTime _endDate;

        private bool _isUserFilterEnabled;
        private UserFilterKey _selectedUser;

        private bool _isContentFilterEnabled;
        private string _content;
        private string _contentGroupName;


        private readonly LogFilterManager<TLog> _filter = new LogFilterManager<TLog>();
        private readonly ObservableCollection<UserFilterKey> _users = new ObservableCollection<UserFilterKey>();


        public FilterOptionsViewModel(IUserManagement userManagement)
        {
            if (userManagement == null)
                throw new ArgumentNullException(nameof(userManagement));
            _userManagement = userManagement;
        }


        private IUserManagement UserManagement => _userManagement;


        public bool IsDateRangeFilterActive
        {
            get => _isDateRangeFilterActive;
            set
            {
                if (_isDateRangeFilterActive == value)
                    return;

                _isDateRangeFilterActive = value;
                RaisePropertyChanged(nameof(IsDateRangeFilterActive));
                _filter.DateRangeFilter.IsActive = value;
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (_startDate == value)
                    return;

                _startDate = value;
                RaisePropertyChanged(nameof(StartDate));
                _filter.DateRangeFilter.StartDate = value;
            }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (_endDate == value)
                    return;

                _endDate = value;
                RaisePropertyChanged(nameof(EndDate));
                // The filter's end bound is pushed to the last millisecond of the chosen day so
                // entries logged during the end date still match; e.g. an EndDate of 2.3. 00:00
                // gives a bound of 2.3. 23:59:59.999. The property itself keeps the plain date.
                _filter.DateRangeFilter.EndDate = value.AddDays(1).AddMilliseconds(-1);
            }
        }


        public bool IsUserFilterEnabled
        {
            get => _isUserFilterEnabled;
            set
            {
                if (_isUserFilterEnabled == value)
                    return;

                _isUserFilterEnabled = value;
                RaisePropertyChanged(nameof(IsUserFilterEnabled));
                _filter.UserFilter.IsActive = value;
            }
        }

        public IEnumerable<UserFilterKey> Users => _users;

        public UserFilterKey SelectedUser
        {
            get => _selectedUser;
            private set
            {
                // Reference comparison, not Equals, so a freshly built key with equal values is
                // assigned again and pushed to the filter.
                if (_selectedUser == value)
                    return;

                _selectedUser = value;

                // Selecting an entry sets both name and id on the user filter; name-only entries
                // pass a null id.
                _filter.UserFilter.UserName = value.UserName;
                _filter.UserFilter.UserId = value.UserId;

                RaisePropertyChanged(() => SelectedUser);
                RaisePropertyChanged(() => SelectedUserIndex);
            }
        }

        public int SelectedUserIndex
        {
            // Returns -1 while no user is selected or the selected key is no longer in the list.
            get => _users.IndexOf(SelectedUser);
            set
            {
                // Negative indexes, as sent by a list control when its selection is cleared, leave
                // the current user selected; indexes past the end are ignored too.
                if (value <= -1)
                    return;

                if (value < _users.Count)
                    SelectedUser = _users[value];
            }
        }


        public bool IsContentFilterEnabled
        {
            get => _isContentFilterEnabled;
            set
            {
                if (_isContentFilterEnabled == value)
                    return;

                _isContentFilterEnabled = value;
                RaisePropertyChanged(nameof(IsContentFilterEnabled));
                _filter.ContentFilter.IsActive = value;
            }
        }

        public string Content
        {
            get => _content;
            set
            {
                if (_content == value)
                    return;

                _content = value;
                RaisePropertyChanged(nameof(Content));
                _filter.ContentFilter.Content = value;
            }
        }

        public string ContentGroupName
        {
            get => _contentGroupName;
            // Unlike the other settings this raises no change notification and is not passed to
            // the filter.
            set => _contentGroupName = value;
        }


        /// <summary>
        /// True when any of the three filter switches is on, regardless of whether its values would
        /// exclude anything.
        /// </summary>
        public bool HasActiveConstraints => IsDateRangeFilterActive || IsContentFilterEnabled || IsUserFilterEnabled;


        public async Task Initialize(IEnumerable<TLog> source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            var collection = source.ToArray();
            _filter.Initialize(collection);

            // Id resolution calls user management once per distinct id, so it runs off the calling
            // thread; the array is copied first so the background work never enumerates the
            // caller's source.
            var userKeys = await Task.Run(() => FindUserKeys(collection));
            // The index is looked up before the list is replaced so it refers to the new key
            // order.
            var userIndex = FindUserIndex(userKeys, _filter.UserFilter);

            _users.Clear();
            _users.AddRange(userKeys);

            // by default, select the user specified in the filter options internal settings, if any otherwise the first in the list
            SelectedUserIndex = Math.Max(userIndex, 0);
        }

        /// <summary>
        /// Builds one key per distinct non-empty user id, then one per name that only appears
        /// without an id, sorted by display name.
        /// </summary>
        private List<UserFilterKey> FindUserKeys(TLog[] source)
        {
            var result = new List<UserFilterKey>();

            // identify all user ids associated with the logged events while skipping occurrences of the empty string
            foreach (var group in source.Where(l => !l.UserId.E()).GroupBy(l => l.UserId))
            {
                // resolve the id into a user name via user management
                var userSettings = UserManagement.GetUserSettings(group.Key);
                // A missing settings object and a missing name are both treated as unresolved.
                var userName     = userSettings?.UserName;

                if (userName != null)
                    result.Add(new UserFilterKey(group.Key, userName));

                else
                {
                    // concatenate all user names associated with id into a comma separated list
                    // so we hope the user has at least one hint to resolve the id into a known user name
                    var userNames = group.Select(l => l.UserName).Distinct(StringComparer.OrdinalIgnoreCase);
                    var userList  = string.Join(", ", userNames);
                    result.Add(new UserFilterKey(group.Key, $"Unresolved ({userList})"));
                }
            }

            // find all users by their name that have no associated user id
            foreach (var userName in source.Where(l => l.UserId.E()).Select(l => l.UserName).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                // skip users that are already listed under the same name
                if (result.Any(e => Str.Cmpi(e.UserName, userName)))
                    continue;

                result.Add(new UserFilterKey(null, userName));
            }

            // Ordered by the displayed text, so unresolved ids sort among the names under
            // "Unresolved".
            return result.OrderBy(e => e.UserName).ToList();
        }

        /// <summary>
        /// Matching by id comes first when the settings carry an id; otherwise matching is by name.
        /// Returns -1 when nothing matches.
        /// </summary>
        private int FindUserIndex(List<UserFilterKey> source, UserFilterOption userSettings)
        {
            // try to find by the user id associated with the user settings
            int index = userSettings.UserId == null ? -1 : source.FindIndex(u => string.Equals(u.UserId, userSettings.UserId));

            // otherwise try adoption by user name only
            if (index < 0)
                index = source.FindIndex(u => string.Equals(u.UserName, userSettings.UserName));

            return index;
        }


        public string Validate()
        {
            return _filter.Validate();
        }

        public IEnumerable<TLog> GetFilteredCollection()
        {
            return _filter.GetFilteredCollection();
        }
    }
}
