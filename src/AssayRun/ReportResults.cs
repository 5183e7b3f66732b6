using System.Collections.Generic;

namespace AssayRun
{
    /// <summary>
    /// The results of an analysis as the report's group table shows them. Only its layout choices
    /// stand here so far (the report elements write them as attributes); the matrices of results
    /// come with the analysis plug-ins.
    /// </summary>
    public partial class ReportResults
    {
        /// <summary>
        /// numMatrices result columns, each over a plate layout of layoutWidth x layoutHeight.
        /// </summary>
        public ReportResults(int numMatrices, bool areAllGroupsSinglet, int layoutWidth, int layoutHeight)
        {
            this.AreAllGroupsSinglet = areAllGroupsSinglet;
            this.LayoutWidth = layoutWidth;
            this.LayoutHeight = layoutHeight;
            this.Matrices = new List<Matrix>();
            for (int i = 0; i < numMatrices; i++)
                this.Matrices.Add(new Matrix(layoutWidth));
            this.IncludePositions = true;
            this.IncludeSampleIcon = true;
            this.TransNumDilutionFactors = -1;
        }

        public List<Matrix> Matrices { get; private set; }

        public Matrix this[int index] => this.Matrices[index];

        public int Count => this.Matrices.Count;

        public void Add(Matrix matrix)
        {
            this.Matrices.Add(matrix);
        }

        /// <summary>
        /// Every sample group is read in one well, so the table has no replicate columns.
        /// </summary>
        public bool AreAllGroupsSinglet { get; set; }

        public int LayoutWidth { get; set; }

        public int LayoutHeight { get; set; }

        public double HeaderRowHeight { get; set; }

        public bool IncludePositions { get; set; }

        public bool IncludeSampleIcon { get; set; }

        public int ColumnWidthWells { get; set; }

        public Orientation ReplicateOrienatation { get; set; }

        public SeparatorStyle GroupSeparatorStyle { get; set; }

        /// <summary>
        /// The group table shows the unknowns' dilution factors in a column of their own.
        /// </summary>
        public bool IncludeColumnForDilutionFactors { get; set; }

        /// <summary>
        /// The group table keeps an empty column where another table shows dilution factors.
        /// </summary>
        public bool IncludeEmptyColumnForDilutionFactors { get; set; }

        /// <summary>
        /// The transform number of the dilution factors table, -1 when the run has none.
        /// </summary>
        public int TransNumDilutionFactors { get; set; }

        public void UseDilutionFactors()
        {
            this.IncludeColumnForDilutionFactors = true;
        }

        public enum Orientation
        {
            Horizontal,
            Vertical,
            OneGroupPerRow,
            AlongMajor,
        }

        public enum SeparatorStyle
        {
            None,
            Solid,
            Dotted,
        }

        public class ColumnHeader
        {
            public enum Alignment
            {
                Left,
                Centre,
                Right,
            }
        }
    }
}
