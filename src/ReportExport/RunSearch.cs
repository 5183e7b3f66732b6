/*
 * Finds the first run whose own text contains a string and splits that run so the match sits alone
 * in it. Nodes are searched depth-first, with tables walked row by row and cell by cell. The
 * search is lazy, so FirstOrDefault stops at the first hit, and only that run is split. Text
 * spread across several runs is never matched, because each run is tested on its own.
 */
using System.Collections.Generic;
using System.Linq;
using Aspose.Words;
using Aspose.Words.Tables;

namespace ReportExport
{
    /// <summary>
    /// Extension methods to Aspose.Words Document.
    /// </summary>
    internal static class RunSearch
    {
        /// <summary>
        /// Returns null when no run contains the text. Otherwise it returns the original run, now
        /// holding only the match.
        /// </summary>
        public static Run FindFirstRun(this Document doc, string textToFind)
        {
            return GetRuns(doc, textToFind).FirstOrDefault();
        }

        private static IEnumerable<Run> GetRuns(CompositeNode compositeNode, string textToFind)
        {
            return compositeNode.SelectMany(node => GetRuns(node, textToFind));
        }

        private static IEnumerable<Run> GetRuns(Node node, string textToFind)
        {
            Run run = node as Run;
            if (run != null)
            {
                Run foundRun = GetRun(run, textToFind);
                if (foundRun != null)
                {
                    yield return foundRun;
                }
            }
            Table table = node as Table;
            if (table != null)
            {
                foreach (Run foundRun in
                    table.Rows.OfType<Row>()
                        .SelectMany(row => row.Cells.OfType<Cell>(), (row, cell) => new { row, cell })
                        .SelectMany(rowCell => GetRuns(rowCell.cell, textToFind), (rowCell, cellRun) => cellRun))
                {
                    yield return foundRun;
                }
            }
            // Nodes that are neither a run nor a table are recursed into only if they are
            // composite; leaf nodes yield nothing.
            if (run == null && table == null)
            {
                if (!node.IsComposite) yield break;
                CompositeNode compositeNode = (CompositeNode) node;
                foreach (Run foundRun in GetRuns(compositeNode, textToFind))
                {
                    yield return foundRun;
                }
            }
        }

        private static Run GetRun(Run run, string textToFind)
        {
            // Contains uses an ordinal, case-sensitive comparison.
            if (!run.Text.Contains(textToFind))
            {
                return null;
            }
            SplitRuns(run, textToFind);
            return run;
        }

        private static void SplitRuns(Run run, string textToFind)
        {
            // Example: run "Total: {X} EUR" with "{X}" gives i=7, first "Total: ", later " EUR".
            // The original run keeps "{X}" between two cloned runs.
            int i = run.Text.IndexOf(textToFind, System.StringComparison.OrdinalIgnoreCase);
            string first = run.Text.Substring(0, i);
            string later = run.Text.Substring(i + textToFind.Length);
            if (!string.IsNullOrEmpty(first))
            {
                // Deep clones keep the run's formatting on the split-off text.
                Run firstRun = (Run)run.Clone(true);
                firstRun.Text = first;
                run.ParentNode.InsertBefore(firstRun, run);
            }
            if (!string.IsNullOrEmpty(later))
            {
                Run laterRun = (Run)run.Clone(true);
                laterRun.Text = later;
                run.ParentNode.InsertAfter(laterRun, run);
            }
            // This trim must come last, because first, later and the substring all read the run's
            // unchanged text.
            run.Text = run.Text.Substring(i, textToFind.Length);
        }
    }
}
