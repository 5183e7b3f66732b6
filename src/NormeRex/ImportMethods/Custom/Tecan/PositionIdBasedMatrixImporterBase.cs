/*
 * Template for readers that find wells by a position label in a header cell. Import first builds
 * the header and row enumerators for the block, and then the subclass reads every labelled well.
 * Finally, the ref row moves to the further of the two enumerators' last rows. The enumerators are
 * stored in properties so that the per-well reading can reach them.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using System.Linq;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.Tecan
{

    internal abstract class PositionIdBasedMatrixImporterBase<TPosition> : MatrixImporterBase
        where TPosition : IPosition
    {
        protected IHeaderCellEnumerator HeaderCellEnumerator { get; private set; }

        protected IRowCellEnumerator RowCellEnumerator { get; private set; }


        protected PositionIdBasedMatrixImporterBase(Worksheet worksheet, SupportedMeasurements measurements)
            : base(worksheet, measurements)
        {
        }

        public override IMatrix<double> Import(ref int row)
        {
            HeaderCellEnumerator = InitializeHeaderCellEnumerator(row);
            RowCellEnumerator = InitializeRowCellEnumerator(row);
            IMatrix<double> result = ImportPrivate(row);
            // Both enumerators update their row only while being iterated, so this must run after
            // ImportPrivate has consumed them.
            row = Math.Max(HeaderCellEnumerator.CurrentRow, RowCellEnumerator.CurrentRow);
            return result;
        }

        protected abstract IMatrix<double> ImportPrivate(int row);

        protected abstract IHeaderCellEnumerator InitializeHeaderCellEnumerator(int row);

        protected abstract IRowCellEnumerator InitializeRowCellEnumerator(int row);

        protected IEnumerable<PositionHeaderCell> EnumeratePositionHeaders(int row)
        {
            foreach (CellLocation headerLocation in HeaderCellEnumerator.Enumerate(row))
            {
                if (!PositionHelpers.TryParsePositionId(GetStringValue(headerLocation.Row, headerLocation.Column),
                  Width, Height, out int positionId))
                {
                    // Header enumerators never end on their own. The first label that is not a
                    // valid position for this plate size ends the list.
                    break;
                }
                
                yield return new PositionHeaderCell(positionId, headerLocation);
            }
        }

        protected IReadOnlyDictionary<int, TPosition> ParsePositions(IReadOnlyList<PositionHeaderCell> positionHeaderCells)
        {
            var positions = new Dictionary<int, TPosition>();
            foreach (var headerCell in positionHeaderCells)
            {
                var p = ReadPosition(headerCell);
                // Add throws on a repeated position id, so a label that appears twice in one block
                // fails the import.
                positions.Add(headerCell.Value, p);
            }

            return positions;
        }

        protected abstract TPosition ReadPosition(PositionHeaderCell positionHeader);
    }
}
