/*
 * Read-only view of an item that filtering works on: timestamp and its formatted text, user id and
 * name, content and type.
 */
using System;

namespace NormeRex.Security.Common.Filtering
{
    public interface IFilterableItem
    {
        #region Public Properties

        DateTime TimeStamp { get; }
        string UserId { get; }
        string UserName { get; }
        string Content { get; }

        string FormattedTimeStamp { get; }

        string Type { get; }

        #endregion Public Properties
    }
}
