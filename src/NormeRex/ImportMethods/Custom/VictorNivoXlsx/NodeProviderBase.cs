/*
 * Scans a worksheet row by row and offers each row to an ordered list of readers. It yields the
 * node built by the first reader whose IsMatch accepts the row. Subclasses choose the readers and
 * may narrow the stop condition; by default scanning ends after the worksheet's last data row.
 * When a node spans several rows, scanning resumes just after its end row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal abstract class NodeProviderBase
    {
        #region Constructors and Destructor
        protected NodeProviderBase(NodeWorksheet nodeWorksheet) =>
            NodeWorksheet = nodeWorksheet ?? throw new ArgumentNullException(nameof(nodeWorksheet));
        #endregion
        #region Abstract methods
        protected abstract IEnumerable<INodeReader> GetNodeResolvers();
        #endregion
        #region Properties
        protected NodeWorksheet NodeWorksheet { get; }
        #endregion
        #region Public methods
        public IEnumerable<NodeBase> Enumerate(int startRow = 1)
        {
            // Built once for each enumeration. Reader order sets priority, since the first reader
            // that matches wins.
            var nodeReaders = GetNodeResolvers().ToArray();
            for (var rowIndex = startRow; ShouldContinue(rowIndex); rowIndex++)
            {
                var nodeReader = nodeReaders.FirstOrDefault(res => res.IsMatch(rowIndex));
                if (nodeReader == null)
                    continue;
                // If a reader claims a row but cannot parse it, the whole enumeration stops with
                // an exception naming the row and the worksheet.
                if (!nodeReader.TryParse(rowIndex, out var node))
                    throw new Exception($"Failed to determine the data on row {rowIndex} of {NodeWorksheet.GetName()}.");
                // Moves to the node's last row, and the loop increment then steps to the next
                // unread row. For example, a node spanning rows 5 to 9 makes scanning resume at
                // row 10.
                rowIndex = node.Address.EndRow;
                yield return node;
            }
        }
        #endregion
        #region Protected methods

        protected virtual bool ShouldContinue(int row) => 
            row <= NodeWorksheet.Worksheet.Cells.MaxDataRow;
        #endregion
    }
}
