/*
 * Small static helpers that cast objects to UI, grid, pager, session and filtering types, reset
 * nullable dates and task awaiters to their default value, join two to four strings, allocate
 * row-group arrays and add a span to a date. They also include a session-handler interface and
 * three static holders for an error, a record list and a text value. Explicit casts throw on a
 * type mismatch. AsFilterableItem returns null instead. The holders are plain static fields shared
 * by every caller, with no locking shown.
 */
namespace Reporting
{
    internal sealed class ButtonCaster
    {
        /// <summary>
        /// A direct cast throws InvalidCastException when the value is some other type, while a
        /// null value comes back as null.
        /// </summary>
        internal static System.Windows.Controls.Button AsButton(object value)
        {
            return (System.Windows.Controls.Button)value;
        }
    }

    internal sealed class NullableDateHelper
    {
        /// <summary>
        /// Because the parameter is passed by ref, the caller's own variable becomes a nullable
        /// date with no value.
        /// </summary>
        internal static void ResetDate(ref System.Nullable<System.DateTime> value)
        {
            value = default (System.Nullable<System.DateTime>);
        }
    }

    internal sealed class FilterControlCaster
    {
        internal static NormeRex.Security.Common.UI.FilterControl AsFilterControl(object value)
        {
            return (NormeRex.Security.Common.UI.FilterControl)value;
        }
    }

    internal sealed class StringEventHandlerCaster
    {
        internal static System.EventHandler<string> AsStringEventHandler(object value)
        {
            return (System.EventHandler<string>)value;
        }
    }

    internal sealed class SessionHandlerCaster
    {
        internal static ISessionHandler AsSessionHandler(object value)
        {
            return (ISessionHandler)value;
        }
    }

    internal sealed class LoginLogAwaiterHelper
    {
        /// <summary>
        /// Overwrites the caller's awaiter through ref with the default awaiter, so it no longer
        /// refers to the login-log task.
        /// </summary>
        internal static void ResetLoginLogAwaiter(ref System.Runtime.CompilerServices.TaskAwaiter<NormeRex.Security.Data.Models.LoginLog> awaiter)
        {
            awaiter = default (System.Runtime.CompilerServices.TaskAwaiter<NormeRex.Security.Data.Models.LoginLog>);
        }
    }

    internal sealed class StringConcatenator4
    {
        internal static string Concat(string first, string second, string third, string fourth)
        {
            // String concatenation treats null as empty, so ("a", null, "b", "c") gives "abc"
            // rather than throwing.
            return first + second + third + fourth;
        }
    }

    internal sealed class FilterableItemCaster
    {
        internal static NormeRex.Security.Common.Filtering.IFilterableItem AsFilterableItem(object value)
        {
            // Uses "as" rather than a cast, so a value that does not implement the interface
            // yields null and callers must check for it.
            return value as NormeRex.Security.Common.Filtering.IFilterableItem;
        }
    }

    internal sealed class DataGridCaster
    {
        internal static Syncfusion.UI.Xaml.Grid.SfDataGrid AsDataGrid(object value)
        {
            return (Syncfusion.UI.Xaml.Grid.SfDataGrid)value;
        }
    }

    internal sealed class TextColumnCaster
    {
        internal static Syncfusion.UI.Xaml.Grid.GridTextColumn AsTextColumn(object value)
        {
            return (Syncfusion.UI.Xaml.Grid.GridTextColumn)value;
        }
    }

    internal sealed class StringConcatenator3
    {
        internal static string Concat(string first, string second, string third)
        {
            return first + second + third;
        }
    }

    internal sealed class RowGroupArrayFactory
    {
        internal static System.Windows.Documents.TableRowGroup[] CreateRowGroups(int length)
        {
            // Every slot starts as null, a length of zero gives an empty array, and a negative
            // length throws OverflowException.
            return new System.Windows.Documents.TableRowGroup[length];
        }
    }

    internal sealed class AwaiterHelper
    {
        internal static void ResetAwaiter(ref System.Runtime.CompilerServices.TaskAwaiter awaiter)
        {
            awaiter = default (System.Runtime.CompilerServices.TaskAwaiter);
        }
    }

    internal sealed class DataPagerCaster
    {
        internal static Syncfusion.UI.Xaml.Controls.DataPager.SfDataPager AsDataPager(object value)
        {
            return (Syncfusion.UI.Xaml.Controls.DataPager.SfDataPager)value;
        }
    }

    internal sealed class AuditTrailAwaiterHelper
    {
        internal static void ResetAuditTrailAwaiter(ref System.Runtime.CompilerServices.TaskAwaiter<NormeRex.Security.Data.Models.AuditTrail> awaiter)
        {
            awaiter = default (System.Runtime.CompilerServices.TaskAwaiter<NormeRex.Security.Data.Models.AuditTrail>);
        }
    }

    internal sealed class DateTimeHelper
    {
        internal static System.DateTime AddTimeSpan(System.DateTime date, System.TimeSpan span)
        {
            // A negative span moves the date backwards, and a result outside the DateTime range
            // throws ArgumentOutOfRangeException.
            return date + span;
        }
    }

    internal sealed class StringConcatenator2
    {
        internal static string Concat(string first, string second)
        {
            return first + second;
        }
    }

    internal sealed class ErrorHolder
    {
        /// <summary>
        /// This single static slot is shared across the program, stays null until assigned, and
        /// each write replaces the previous exception.
        /// </summary>
        internal static System.Exception LastError;
    }

    /// <summary>
    /// Implementations raise StatusChanged with a string, and they expose start and stop as
    /// awaitable tasks while GetStatus returns synchronously.
    /// </summary>
    internal interface ISessionHandler
    {
        event System.EventHandler<string> StatusChanged;
        System.Threading.Tasks.Task StartAsync();
        string GetStatus();
        System.Threading.Tasks.Task StopAsync();
    }

    internal sealed class ItemListHolder
    {
        /// <summary>
        /// This static list is null until some caller assigns it, so readers must not assume it
        /// exists.
        /// </summary>
        internal static System.Collections.Generic.List<AuditRecordBase> Items;
    }

    internal sealed class TextHolder
    {
        /// <summary>
        /// Null until assigned, and any code in the assembly can change it.
        /// </summary>
        internal static string DefaultText;
    }
}
