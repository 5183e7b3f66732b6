/*
 * Produces a copy of CalculationLogs that keeps only the entries whose level passes a predicate
 * chosen by a maximum level, plus any ancestors needed to reach them. The entry tree is rebuilt
 * recursively from the leaves up, and metadata passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Desktop.CalculationLogging
{
  public class CalculationLogsFilter
    : ICalculationLogsFilter
  {
    /// <summary>
    /// Keyed by the maximum level to keep: None keeps no entry by itself, Detailed keeps all,
    /// Summary keeps Summary and Error.
    /// </summary>
    readonly Dictionary<CalculationLogLevel, LevelPredicate>
      filters
      = new Dictionary<CalculationLogLevel, LevelPredicate>
      {
        { CalculationLogLevel.None, (logLevel) => false },
        { CalculationLogLevel.Error, (logLevel) => logLevel == CalculationLogLevel.Error },
        { CalculationLogLevel.Summary, (logLevel) => logLevel == CalculationLogLevel.Error || logLevel == CalculationLogLevel.Summary },
        { CalculationLogLevel.Detailed, (logLevel) => true }
      };

    private Dictionary<CalculationLogLevel, LevelPredicate>
      Filters
      => filters;

    public CalculationLogs Filter(CalculationLogs logs,
      CalculationLogLevel maxLevel)
    {
      if (logs == null)
        throw new ArgumentNullException(nameof(logs));
      // A maxLevel that has no key in filters makes the indexer throw KeyNotFoundException.
      return FilterLogs(logs, Filters[maxLevel]);
    }

    private CalculationLogs FilterLogs(
      CalculationLogs source,
      LevelPredicate predicate)
    {
      CalculationLog[] logs
        = FilterEntries(source.Logs,
            predicate)
          .ToArray();
      // MetaData is the source array itself, not a copy, and it is kept even when every entry is
      // filtered out.
      return new CalculationLogs
      {
        MetaData = source.MetaData,
        Logs = logs.Any() ? logs : Array.Empty<CalculationLog>()
      };
    }

    /// <summary>
    /// A null entry array is treated as empty; FilterEntry returns null for rejected entries, and
    /// those are dropped here.
    /// </summary>
    private IEnumerable<CalculationLog> FilterEntries(
      IEnumerable<CalculationLog> entries,
      LevelPredicate predicate)
      => (entries?.Select(
        (entry)
          => FilterEntry(entry,
            predicate))
        .Where((entry)
          => entry != null))
             ?? Enumerable.Empty<CalculationLog>();

    private CalculationLog FilterEntry(
      CalculationLog entry,
      LevelPredicate predicate)
    {
      CalculationLog[] log
        = FilterEntries(entry.Log,
            predicate)
          .ToArray();
      // An entry is kept if its own level passes or if any descendant survives. For example, with
      // Summary, a Detailed parent holding an Error child is kept with only that child.
      if (log.Any() || IsAccepted(entry, predicate))
      {
        return new CalculationLog
        {
          Log = log,
          Text = entry.Text,
          Level = entry.Level,
          Timestamp = entry.Timestamp,
        };
      }
      return null;
    }

    private bool IsAccepted(
      CalculationLog log,
      LevelPredicate predicate)
      => predicate(log.Level);

    private delegate bool LevelPredicate(CalculationLogLevel logLevel);
  }
}
