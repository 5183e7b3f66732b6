/*
 * Predicate that decides which log records are included when records are enumerated or deleted.
 */
namespace NormeRex.Security.Data.Interfaces
{
    public delegate bool LogRecordFilter(ILogRecord record);
}
