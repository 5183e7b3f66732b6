/*
 * Wraps one login log operation record as a filterable, sortable list item. The constructor copies
 * the record's fields once into read-only properties, merging its separate date and time into one
 * timestamp and precomputing display text; only UserId and DataModel read the wrapped record live.
 * A nested comparer orders entries by that timestamp in either direction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using NormeRex.Security.Common.Filtering;
using NormeRex.Security.Data.Models;

namespace LoginLog
{
    internal class LoginLogEntry : IFilterableItem
    {
        private readonly LoginLogOperation _logoperation;

        private DateTime _timeStamp;
        private string _userName;
        private string _content;
        private string _formattedTimeStamp;
        private string _type;
        private bool _success;
        private string _description;

        /// <summary>
        /// Date supplies the day, and only the time-of-day part of Time is added, so a Date at
        /// midnight plus a Time showing 14:30:00 gives that day at 14:30:00. The formatted string
        /// uses a 24-hour clock and the current culture's month name.
        /// </summary>
        public LoginLogEntry(LoginLogOperation logoperation)
        {
            _logoperation = logoperation;
            TimeStamp = _logoperation.Date;
            TimeStamp = TimeStamp + _logoperation.Time.TimeOfDay;
            FormattedTimeStamp = TimeStamp.ToString("MMMM dd, yyyy HH:mm:ss");
            UserName = _logoperation.UserName;
            Type = _logoperation.Type.ToString();
            Description = _logoperation.Description;
            // Content joins the type name and description with one space, so both must be set just
            // above before this line.
            Content = Type + " " + Description;
            Success = _logoperation.Success;
        }

        /// <summary>
        /// Gives a non-generic IComparer that orders entries by TimeStamp, newest first when
        /// direction is Descending.
        /// </summary>
        public static IComparer CreateComparer(ListSortDirection direction)
        {
            return new TimeStampComparer(direction);
        }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            private set { _timeStamp = value; }
        }

        public string UserName
        {
            get { return _userName; }
            private set { _userName = value; }
        }

        public string UserId
        {
            get { return _logoperation.UserId; }
        }

        public string Content
        {
            get { return _content; }
            private set { _content = value; }
        }

        public string FormattedTimeStamp
        {
            get { return _formattedTimeStamp; }
            private set { _formattedTimeStamp = value; }
        }

        public string Type
        {
            get { return _type; }
            private set { _type = value; }
        }

        public bool Success
        {
            get { return _success; }
            private set { _success = value; }
        }

        public string Description
        {
            get { return _description; }
            private set { _description = value; }
        }

        public LoginLogOperation DataModel
        {
            get { return _logoperation; }
        }

        private class TimeStampComparer : IComparer
        {
            private readonly ListSortDirection _direction;

            public TimeStampComparer(ListSortDirection direction = ListSortDirection.Ascending)
            {
                _direction = direction;
            }
            public int Compare(object x, object y)
            {
                int result = CompareLogItems(x, y);
                // Descending simply negates the ascending result, so equal timestamps stay 0 and
                // the placement of null items flips too.
                if (_direction == ListSortDirection.Descending)
                    result *= -1;
                return result;
            }

            private static int CompareLogItems(object itemOne, object itemTwo)
            {
                // Any argument that is null or not a LoginLogEntry counts as null: two such
                // compare equal, and one sorts before a real entry in ascending order.
                LoginLogEntry one = itemOne as LoginLogEntry;
                LoginLogEntry two = itemTwo as LoginLogEntry;
                if (one == null)
                {
                    return two == null ? 0 : -1;
                }
                if (two == null)
                {
                    return 1;
                }
                return one.TimeStamp.CompareTo(two.TimeStamp);
            }

        }
    }
}
