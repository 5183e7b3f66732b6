/*
 * Renders calculation logs as indented plain text. Output is a "Type:" header, one line per
 * metadata entry, then each log tree; a log emits its text, then its children one level deeper,
 * recursively. Each subtree is joined with newlines, so the outer join flattens everything into
 * one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Desktop.CalculationLogging
{
    public class CalculationLogsFormatter :ICalculationLogsFormatter
    {
        const char IndentSpace = ' ';
        const int IndentSize = 4;

        public CalculationLogsFormatter()
        {
            
        }

        /// <summary>
        /// Throws on null input; null metadata or log collections are treated as empty instead.
        /// </summary>
        public string Format(CalculationLogs calculationLogs)
        {
            if(calculationLogs == null)
            {
                throw new ArgumentNullException(nameof(calculationLogs));
            }
            
            return string.Join(Environment.NewLine, CalculationLogsText(calculationLogs));
        }

        IEnumerable<string> CalculationLogsText(CalculationLogs calculationLog)
        {
            // Level zero yields an empty prefix, so the header and metadata lines start at column
            // zero.
            var indentText = IndentText(0);
            yield return $"{indentText}Type: {calculationLog.Text}";

            var metaDatas = calculationLog.MetaData ?? Array.Empty<Meta>();
            foreach(var metaData in metaDatas)
            {
                yield return $"{metaData.Name}: {metaData.Value}";
            }

            var logs = calculationLog.Logs ?? Array.Empty<CalculationLog>();
            foreach (var log in logs)
            {
                yield return CalculationLogText(log, 0);
            }
        }
        
        string CalculationLogText(CalculationLog log, int indent)
        {
            return string.Join(Environment.NewLine, EnumerateCalculationLogTextLines(log, indent));
        }

        IEnumerable<string> EnumerateCalculationLogTextLines(CalculationLog log, int indent)
        {
            var indentText = IndentText(indent);
            yield return $"{indentText}{log.Text}";

            // Covers both a null and an empty child list; either ends the subtree after the log's
            // own line.
            if(log.Log?.Any() != true)
            {
                yield break;
            }

            var nextIndent = indent + 1;
            foreach(var childLog in log.Log)
            {
                yield return CalculationLogText(childLog, nextIndent);
            }
        }

        string IndentText(int indentLevel)
        {
            // Four spaces per level, so level 2 gives 8 spaces.
            return new string(IndentSpace, IndentSize * indentLevel);
        }
    }
}
