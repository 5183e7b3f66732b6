/*
 * Reads a Raybiotech export, keeps the block, column and row columns plus one chosen value column,
 * and checks their numbering against a BlockArrayLayout. It then turns the rows into a Slide XML
 * document. Each run of consecutive rows with the same block becomes an Array element tagged with
 * the sample name that the layout gives that block. Each row becomes a Spot element carrying its
 * row, its column, the cytokine Id from the layout and the imported value. Layout mismatches are
 * raised as the nested RaybiotechImportException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using AssayPlugIns.Utility;
using AssayPlugIns.ReportElements;

namespace AssayPlugIns.Plugins.Multiplex
{
    internal class RaybiotechImport
    {
        [Serializable]
        public class RaybiotechImportException : Exception
        {
            public RaybiotechImportException() { }
            public RaybiotechImportException(string message) : base(message) { }
            public RaybiotechImportException(string message, Exception inner) : base(message, inner) { }
            protected RaybiotechImportException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }
        }

        public static XDocument Import(string rawDataFilePath, string rowStartText, string columnNameToImport, BlockArrayLayout blockArrayLayout)
        {
            string data = File.ReadAllText(rawDataFilePath);
            using (StringReader sr = new StringReader(data))
            {
                // The same reader is passed to ImportColumns next, so this call has to run first;
                // the index it returns becomes the fourth import column.
                int colImportIndex = AssayPlugIns.Utility.ImportHelpers.InitImportAndDetermineDataColumn(sr, rowStartText, columnNameToImport);

                var importColumns = new List<Tuple<string, int>>() 
                {
                    new Tuple<string,int>("Block",0), 
                    new Tuple<string,int>("Column",1), 
                    new Tuple<string,int>("Row",2), 
                    new Tuple<string,int>(columnNameToImport,colImportIndex) 
                };

                // Block, Column and Row are read from positions 0 to 2 as ints; the Value at
                // position 3 is kept as imported and is not parsed.
                var imported = (from item in AssayPlugIns.Utility.ImportHelpers.ImportColumns(sr, importColumns)
                               select new { Block = (int)item[0], Column = (int)item[1], Row = (int)item[2], Value = item[3] }).ToArray();

                int[] blocks = imported.Select(x => x.Block).ToArray();
                int[] columns = imported.Select(x => x.Column).ToArray();
                int[] rows = imported.Select(x => x.Row).ToArray();

                // Validation covers the whole file before any XML is built, so a mismatch throws
                // without producing a partial document.
                VerifyData(blockArrayLayout, blocks, columns, rows);

                var sortedByBlocks = new XDocument(new XElement("Slide"));

                int previousBlock = -1;
                XElement xArray = null;
                foreach (var item in imported)
                {
                    // A new Array starts whenever the block differs from the previous row's block.
                    // Because previousBlock starts at -1, the first row always opens one. A block
                    // that reappears after a different block gets a second Array.
                    if (item.Block != previousBlock)
                    {
                        xArray = new XElement("Array", new XAttribute("Block", item.Block),
                                                        new XAttribute("Sample", blockArrayLayout.GetSampleNameForBlock(item.Block))
                            );
                        sortedByBlocks.Root.Add(xArray);
                        previousBlock = item.Block;
                    }
                    if (xArray == null)
                        throw new InvalidProgramException();

                    xArray.Add(new XElement("Spot",
                        new XAttribute("Row", item.Row),
                        new XAttribute("Column", item.Column),
                        ReportElementHelpers.NewAttributeId(blockArrayLayout.GetCytokineId(item.Row, item.Column)),
                        item.Value
                        )
                    );
                }
                return sortedByBlocks;
            }
        }

        /// <summary>
        /// The block numbers must start at 1 and reach exactly NumBlocks. Columns and rows only
        /// have to start at 1 and not exceed the layout. For a 16-block layout, data whose highest
        /// block is 14 throws, while data that uses fewer columns than the layout passes.
        /// </summary>
        private static void VerifyData(BlockArrayLayout blockArrayLayout, int[] blocks, int[] columns, int[] rows)
        {
            CheckAnyAndStartsAtOne("Blocks", blocks);
            CheckAnyAndStartsAtOne("Columns", columns);
            CheckAnyAndStartsAtOne("Rows", rows);

            int maxBlock = blocks.Max();
            int maxColumn = columns.Max();
            int maxRow = rows.Max();
            if (maxBlock != blockArrayLayout.NumBlocks)
                throw new RaybiotechImportException(string.Format("Imported data does not match layout and does not contain {0} blocks - it contains {1} blocks", blockArrayLayout.NumBlocks, maxBlock));

            if (maxColumn > blockArrayLayout.NumColsArrayLayout)
                throw new RaybiotechImportException(string.Format("Imported data does not match layout.  The layout defines {0} columns whereas the data contains {1} columns",
                    blockArrayLayout.NumColsArrayLayout, maxColumn));

            if (maxRow > blockArrayLayout.NumRowsArrayLayout)
                throw new RaybiotechImportException(string.Format("Imported data does not match layout.  The layout defines {0} rows whereas the data contains {1} rows",
                    blockArrayLayout.NumRowsArrayLayout, maxRow));
        }

        /// <summary>
        /// Throwing on an empty array here also keeps the later Min and Max calls from hitting an
        /// empty sequence; after that, the smallest number must be 1.
        /// </summary>
        private static void CheckAnyAndStartsAtOne(string info, int[] blocks)
        {
            if (!blocks.Any())
                throw new RaybiotechImportException(string.Format("There are no {0} defined",info));

            int minBlock = blocks.Min();
            if (minBlock != 1)
                throw new RaybiotechImportException(string.Format("{0} numbering does not start at 1",info));
        }

    }
}
