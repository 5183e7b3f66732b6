/*
 * Turns samples into table content. The constructor asks the factory for one column builder per
 * column, and Build asks each builder for its header and, for each sample, for one cell. The
 * nested list collects a row's cells and, as they arrive, records whether raw data is present and
 * which background color the row takes. Rows whose raw cells are all empty are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.SampleTable
{
    public class SampleTableContentBuilder
    {
        private readonly IColumnBuilder[] columnBuilders;

        public SampleTableContentBuilder(IColumnBuilderFactory factory, IEnumerable<SampleTableColumnBase> columns, int zContainerIndex)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            // ToArray runs the factory once per column here, so later builds reuse the same
            // builders, and every builder gets the same container index.
            this.columnBuilders = columns.Select(c => factory.Build(c, zContainerIndex)).ToArray();
        }

        private IColumnBuilder[] ColumnBuilders
        {
            get
            {
                return this.columnBuilders;
            }
        }

        public SampleTableContent Build(IEnumerable<ISampleReference> samples)
        {
            if (samples == null)
            {
                throw new ArgumentNullException("samples");
            }

            // With no columns the result is empty even when samples are given, because no row
            // would have any cells.
            if (!this.ColumnBuilders.Any())
            {
                return new SampleTableContent(
                    headers: new SampleTableData.Header[0],
                    rows: new SampleTableData.Row[0]);
            }

            return new SampleTableContent(
                headers: this.ColumnBuilders.Select(builder => builder.GetHeader()).ToArray(),
                rows: samples.Select(s => this.BuildRow(s)).Where(r => r != null).ToArray());
        }

        private SampleTableData.Row BuildRow(ISampleReference sample)
        {
            RowCells row = this.BuildCells(sample);

            // A row whose raw cells are all empty is left out, while a row with no raw cells at
            // all is kept.
            if (row.HasRawData && !row.HasSignificantRawData)
            {
                return null;
            }

            return new SampleTableData.Row(this.ColumnBuilders.Length)
            {
                Cells = row,
                BackgroundColor = row.BackgroundColor
            };
        }

        private RowCells BuildCells(ISampleReference sample)
        {
            // Each builder adds exactly one entry, null cells included, so the cell at position i
            // lines up with header i.
            var list = new RowCells();

            foreach (IColumnBuilder builder in this.ColumnBuilders)
            {
                var cellProperties = builder.BuildCell(sample);

                list.AddCell(cellProperties);
            }

            return list;
        }

        private class RowCells : List<Cell>
        {
            private string background;
            private bool anyRawDataPresent;
            private bool significantRawDataPresent;

            public string BackgroundColor
            {
                get
                {
                    return this.background;
                }
                private set
                {
                    this.background = value;
                }
            }

            public bool HasRawData
            {
                get
                {
                    return this.anyRawDataPresent;
                }
                private set
                {
                    this.anyRawDataPresent = value;
                }
            }

            public bool HasSignificantRawData
            {
                get
                {
                    return this.significantRawDataPresent;
                }
                private set
                {
                    this.significantRawDataPresent = value;
                }
            }

            public void AddCell(CellProperties cellProperties)
            {
                this.KeepTrackOfRawDataPresence(cellProperties);

                var cell = cellProperties.Data;
                this.Add(cell);

                // A null cell still takes its slot and offers ExcelColors.None as its color.
                this.KeepTrackOfRowBackgroundColor(cell == null ? ExcelColors.None : cell.RowBackgroundColor);
            }

            private void KeepTrackOfRawDataPresence(CellProperties cellProperties)
            {
                // Non-raw cells affect neither flag.
                if (!cellProperties.IsRaw)
                {
                    return;
                }

                this.HasRawData = true;
                // The flag is or-ed, so one non-empty raw cell keeps it true for the rest of the
                // row.
                this.HasSignificantRawData |= !cellProperties.IsEmpty;
            }

            private void KeepTrackOfRowBackgroundColor(string cellBackground)
            {
                // The first non-blank color wins; later cell colors are ignored, and blank ones
                // never set it.
                if (!string.IsNullOrEmpty(this.BackgroundColor) || string.IsNullOrWhiteSpace(cellBackground))
                {
                    return;
                }

                this.BackgroundColor = cellBackground;
            }
        }
    }
}
