/*
 * Describes a multiplex slide layout: the sample in each numbered block, the analyte at each
 * row-major position of the array grid, and each protein's top standard concentration. It is built
 * either from plug-in settings or from a text file of four sections separated by lines holding a
 * single comma, and both paths share the same CSV splitting helpers. Both paths check counts and
 * throw ApplicationException on a mismatch. Once built, it answers block-to-sample and
 * position-to-analyte lookups and produces dilution series for standards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using AssayPlugIns.Utility.LinqExtensions;
using AssayRun.Utility;

namespace AssayPlugIns.Plugins.Multiplex
{
    class BlockArrayLayout
    {
        /// <summary>
        /// Maps each protein name to the top concentration that GetConcSeries starts its dilutions
        /// from.
        /// </summary>
        private Dictionary<string, double> ProteinDictionary;
        public int NumColsArrayLayout { get; private set; }
        public int NumRowsArrayLayout { get; private set; }
        public int NumBlocks { get; private set; }
        /// <summary>
        /// BlocksInt and BlockLayout are parallel arrays: the sample name for BlocksInt[k] is
        /// BlockLayout[k].
        /// </summary>
        public int[] BlocksInt { get; private set; }
        public string[] BlockLayout { get; private set; }
        /// <summary>
        /// Row-major, with NumColsArrayLayout entries per row.
        /// </summary>
        public string[] ArrayLayout { get; private set; }
        public string[] AnalytesInArrayLayout { get; private set; }

        public BlockArrayLayout(int[] blocksInt, string[] blockLayout, string[] arrayLayout, int numColsArrayLayout, int numRowsArrayLayout,
                                    Dictionary<string, double> proteinDictionary, string[] analyteInArrayLayout)
        {
            this.BlocksInt = blocksInt;
            this.BlockLayout = blockLayout;
            this.ArrayLayout = arrayLayout;
            this.NumColsArrayLayout = numColsArrayLayout;
            this.NumRowsArrayLayout = numRowsArrayLayout;
            this.ProteinDictionary = proteinDictionary;
            this.AnalytesInArrayLayout = analyteInArrayLayout;
            
            // Also the highest block number GetSampleNameForBlock accepts.
            this.NumBlocks = blocksInt.Length;
        }

        public static BlockArrayLayout CreateFromMultiplexSettings(PlugInSettings.Multiplex settings, string[] sampleLayout)
        {
            int[] blocksInt = ProcessBlocks(settings.BlockLayout.Value);

            // All three counts must agree; a 4x4 block layout needs 16 sample names and 16 block
            // numbers. The sample names then become BlockLayout, and the grid dimensions come from
            // settings rather than being inferred.
            int expectedNumBlockSamples = settings.BlockLayout.Width * settings.BlockLayout.Height;
            if (expectedNumBlockSamples != sampleLayout.Length)
            {
                throw new ApplicationException("The number of arrays (sample IDs) defined in the SampleLayout does not match the number of arrays defined in the BlockLayout (width * height).");
            }

            if (sampleLayout.Length != blocksInt.Length)
            {
                throw new ApplicationException("The number of arrays (sample IDs) defined in the SampleLayout does not match the BlockLayout");
            }
            
            string[] arrayLayout = ProcessArrayLayout(settings.ArrayLayout);

            Dictionary<string, double> proteinDictionary = ProcessProteins(settings.Proteins);

            string[] analyteInArrayLayout = ExtractUsedCytokines(arrayLayout);

            BlockArrayLayout bal = new BlockArrayLayout(blocksInt, sampleLayout, arrayLayout, settings.ArrayLayout.Width, settings.ArrayLayout.Height,
                                                            proteinDictionary, analyteInArrayLayout);
            return bal;
        }

        /// <summary>
        /// Sections are read in fixed order: blocks, block layout, array layout, proteins. Each
        /// ends at a line that is exactly a comma, and a missing separator leaves the later
        /// sections empty.
        /// </summary>
        public static BlockArrayLayout CreateFromLayoutsFile(string layoutsFilePath)
        {
            string fileContents = File.ReadAllText(layoutsFilePath);

            using (StringReader reader = new StringReader(fileContents))
            {
                string sectionBlocks = ReadUntilSingleCommaLine(reader);
                string sectionBlockLayout = ReadUntilSingleCommaLine(reader);
                string sectionArrayLayout = ReadUntilSingleCommaLine(reader);
                string sectionProteins = ReadUntilSingleCommaLine(reader);

                int[] blocksInt = ProcessBlocks(sectionBlocks);

                string[] blockLayout = SplitCsvSection(sectionBlockLayout);
                // Block names come from the file here, and only their count against the block
                // numbers is checked.
                if (blockLayout.Length != blocksInt.Length)
                {
                    throw new ApplicationException("The number of arrays in the block layout does not match the blocks definition");
                }
                
                int numRowsArrayLayout, numColsArrayLayout;
                string[] arrayLayout = ProcessArrayLayout(sectionArrayLayout, out numRowsArrayLayout, out numColsArrayLayout);

                Dictionary<string, double> proteinDictionary = ProcessProteins(sectionProteins);

                string[] analyteInArrayLayout = ExtractUsedCytokines(arrayLayout);

                BlockArrayLayout bal = new BlockArrayLayout(blocksInt, blockLayout, arrayLayout, numColsArrayLayout, numRowsArrayLayout,
                                                            proteinDictionary, analyteInArrayLayout);
                return bal;
            }
        }

        private static string[] ExtractUsedCytokines(string[] arrayLayout)
        {
            // POS1 and POS2 entries are never returned, so Calculate runs no fit for them and they
            // need no protein entry.
            var q = arrayLayout.Distinct().Where(x => x != "POS1" && x != "POS2");

            return q.ToArray();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when two proteins share a name.
        /// </summary>
        private static Dictionary<string, double> ProcessProteins(PlugInSettings.MultiplexProtein[] multiplexProtein)
        {
            Dictionary<string, double> proteinDictionary = new Dictionary<string, double>();

            foreach (var p in multiplexProtein)
            {
                proteinDictionary.Add(p.Name, p.Conc);
            }

            return proteinDictionary;
        }

        /// <summary>
        /// Each CRLF-separated line must be exactly name,conc. Names keep any spaces, since this
        /// path does not strip them, and double.Parse uses the current culture. Duplicate names
        /// throw as in the settings overload.
        /// </summary>
        private static Dictionary<string, double> ProcessProteins(string sectionProteins)
        {
            string[] proteins = SplitLines(sectionProteins);
            
            Dictionary<string, double> proteinDictionary = new Dictionary<string, double>();

            foreach (string proteinLine in proteins)
            {
                string[] lineComponents = proteinLine.Split(',');
                if (lineComponents.Length != 2)
                {
                    throw new ApplicationException("Protein data is not in correct format");
                }

                proteinDictionary.Add(lineComponents[0], double.Parse(lineComponents[1]));
            }
            
            return proteinDictionary;
        }

        /// <summary>
        /// Rows equal the number of non-empty CRLF lines, and columns are the total divided by
        /// rows. Only the total is checked: 24 entries over 3 lines gives 8 columns, while 25
        /// throws.
        /// </summary>
        private static string[] ProcessArrayLayout(string sectionArrayLayout, out int numRowsArrayLayout, out int numColsArrayLayout)
        {
            string[] arrayLayout = SplitCsvSection(sectionArrayLayout);

            numRowsArrayLayout = CountLines(sectionArrayLayout);
            int total = arrayLayout.Count();
            if (total % numRowsArrayLayout != 0)
            {
                throw new ApplicationException("There is an inconsitent number of columns defined in each row of the array layout");
            }

            numColsArrayLayout = total / numRowsArrayLayout;
            
            return arrayLayout;
        }
     
        /// <summary>
        /// Dimensions come from settings, so the entry count must equal Width times Height; an 8 by
        /// 3 grid needs 24 entries.
        /// </summary>
        private static string[] ProcessArrayLayout(PlugInSettings.MultiplexArrayLayout multiplexArrayLayout)
        {
            string[] arrayLayout = SplitCsvSection(multiplexArrayLayout.Value);

            var analytesCount = arrayLayout.Count();
            if (multiplexArrayLayout.Height * multiplexArrayLayout.Width != analytesCount)
            {
                throw new ApplicationException(
                    $"There ArrayLayout Width and Height do not correspond to the number of positiosn defined {analytesCount}");
            }

            return arrayLayout;
        }

        /// <summary>
        /// Strips the literal text Block before parsing, so Block1,Block2 gives 1 and 2. Any other
        /// leftover text makes int.Parse throw FormatException.
        /// </summary>
        private static int[] ProcessBlocks(string sectionBlocks)
        {
            sectionBlocks = sectionBlocks.Replace("Block", "");
            string[] blocks = SplitCsvSection(sectionBlocks);

            int[] blocksInt = blocks.Select(blockNumber => int.Parse(blockNumber)).ToArray();

            return blocksInt;
        }

        private static int CountLines(string section)
        {
            string[] lines = SplitLines(section);
            int count = lines.Count();

            return count;
        }

        /// <summary>
        /// Splits only on CRLF and drops empty lines, so the trailing newline added while reading a
        /// section creates no extra row.
        /// </summary>
        private static string[] SplitLines(string section)
        {
            return section.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Removes all spaces and tabs, then splits on commas and line breaks and drops empties, so
        /// a multi-line grid flattens into one row-major list.
        /// </summary>
        private static string[] SplitCsvSection(string section)
        {
            section = section.Replace(" ", "").Replace("\t", "");
            string[] components = section.Split(new[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            return components;
        }

        /// <summary>
        /// Consumes lines up to and including the next line that is exactly a comma, returning the
        /// earlier lines each with a line break appended. At end of input it returns what was
        /// gathered, possibly an empty string.
        /// </summary>
        private static string ReadUntilSingleCommaLine(StringReader stringReader)
        {
            string fileLine;

            StringBuilder sb = new StringBuilder();

            while ((fileLine = stringReader.ReadLine()) != null)
            {
                if (fileLine == ",")
                {
                    break;
                }
                sb.AppendLine(fileLine);
            }

            return sb.ToString();
        }

        internal string GetSampleNameForBlock(int blockNumber)
        {
            // Accepts 1 to NumBlocks only, so a block number above the block count is rejected
            // even if it is present in BlocksInt.
            if (blockNumber <= 0 || blockNumber > NumBlocks)
            {
                throw new ArgumentException();
            }

            // Finds where the block number sits, then reads the sample name at that same position
            // in BlockLayout.
            int index = BlocksInt.IndexWhere(x => x == blockNumber);
            if (index == -1)
            {
                throw new InvalidProgramException("Block number not found");
            }

            return BlockLayout[index];
        }

        /// <summary>
        /// Row and column are 1-based; with 8 columns, row 2 column 3 maps to index 1*8+2 = 10.
        /// </summary>
        internal string GetCytokineId(int row, int column)
        {
            if (row < 1 || column < 1 || row > NumRowsArrayLayout || column > NumColsArrayLayout)
            {
                throw new ArgumentException();
            }

            row--;
            column--;
            int index = row * NumColsArrayLayout + column;
            
            return ArrayLayout[index];
        }

        /// <summary>
        /// Looks up the analyte's top concentration and returns numStandards values, each the
        /// previous one divided by dilutionDivisor. Throws ApplicationException for an unknown
        /// analyte.
        /// </summary>
        internal double[] GetConcSeries(string analyteName, double dilutionDivisor, int numStandards, bool setLastAsZero = false)
        {
            double topConc;
            if (!ProteinDictionary.TryGetValue(analyteName, out topConc))
            {
                throw new ApplicationException(String.Format("{0} is not in the protein list", analyteName));
            }

            return GetConcValuesSeries(topConc, numStandards, dilutionDivisor, setLastAsZero).ToArray();
        }
        
        /// <summary>
        /// The first value is always startingConc, so a numStandards of 0 or 1 yields one value.
        /// With setLastAsZero the final value becomes 0: a start of 90, divisor 3 and 4 standards
        /// gives 90, 30, 10, 0.
        /// </summary>
        IEnumerable<double> GetConcValuesSeries(double startingConc, int numStandards, double dilutionDivisor, bool setLastAsZero = false)
        {                       
            double curValue = startingConc;
            yield return curValue;

            for (int i = 1; i < numStandards; i++)
            {
                if (setLastAsZero)
                {
                    if (i < numStandards - 1)
                    {
                        curValue /= dilutionDivisor;
                    }
                    else
                    {
                        curValue = 0;
                    }
                }
                else
                {
                    curValue /= dilutionDivisor;
                }

                yield return curValue;
            }
         
        }
    }
}
