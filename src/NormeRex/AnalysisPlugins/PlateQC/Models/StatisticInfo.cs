/*
 * Bundles a double-valued container, its layout and a two-level map of flagged positions keyed
 * first by container number, then by matrix number. GetFlaggedPositions reads that map, and the
 * row and column item counts come from the layout's width and height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;

namespace NormeRex.AnalysisPlugins.PlateQC.Models
{
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;

    public class StatisticInfo
    {
        private Dictionary<int, Dictionary<int, int[]>> _flaggedPositions;

        /// <summary>
        /// The flagged-position map is stored as passed in, not copied.
        /// </summary>
        public StatisticInfo( Containers<double> continer, Layout layout, Dictionary<int, Dictionary<int, int[]>> flaggedPositions)
        {
            Containers = continer;
            Layout = layout;
            _flaggedPositions = flaggedPositions;
        }
        public Containers<double> Containers { get; set; }
        
        public Layout Layout { get; set; }

        public List<int> GetFlaggedPositions(int uContainerNum, int uMatrixNum)
        {
            if (_flaggedPositions.ContainsKey(uContainerNum))
            {
                if (_flaggedPositions[uContainerNum].ContainsKey(uMatrixNum))
                {
                    // ToList builds a new list, so callers can change it without altering the
                    // stored array.
                    return _flaggedPositions[uContainerNum][uMatrixNum].ToList();
                }
            }
            // An unknown container or matrix number gives an empty list, not null.
            return new List<int>();
        }

        public Int32 ItemsInRow
        {
            get { return this.Layout.Width; }
        }
        public Int32 ItemsInCol
        {
            get { return this.Layout.Height; }
        }
    }
}
