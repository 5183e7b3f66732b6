using System;
using System.Linq;

using System.Collections.Generic;

using AssayRun;
using AssayRun.Utility;

namespace AssayRun
{
    /// <summary>
	/// Provides a data access layer for reading processed results of an assay. This class hides the plate layout from the programmer and makes data access easier.
	/// </summary>
    public class ResultsAccess
    {
        /// <summary>
        /// One plate position: its measured value, its layout type and group, and whether it is
        /// flagged.
        /// </summary>
        private struct PositionData
        {
            public double Data
            {
                get;
                set;
            }
            public bool IsFlagged
            {
                get;
                set;
            }
            public int Type
            {
                get;
                set;
            }
            public int Group
            {
                get;
                set;
            }
        }
        
        /// <summary>
        /// The position data for one plate together with the plate number taken from its layout.
        /// </summary>
        private class PlatePositionData
        {
            public PlatePositionData(List<PositionData> positionData, int plate)
            {
                PositionData = positionData;
                Plate = plate;
            }
            internal List<PositionData> PositionData
            {
                get;
                private set;
            }
            internal int Plate
            {
                get;
                private set;
            }
        }
        private List<PlatePositionData> platePositionData;

		/// <summary>
		/// Default constructor on an existing instance of the Sample results data access object.
		/// </summary>
		/// <param name="dataPlates">Collection of the data each position in the plate, a value for each position in each plate in the assay.</param>
      /// <param name="listPlatePositions">Collection of Plate Layout.</param>
      /// <param name="flaggedPositionsPlates">Collection of positions that are flagged.</param>
        public ResultsAccess(List<double[]> dataPlates, List<LayoutDetails.PlatePositions> listPlatePositions, List<int[]> flaggedPositionsPlates)
        {
            // Initialize each of the parameters provided and set the corresponding properties.
            int numPlates = dataPlates.Count();
            int numLayouts = listPlatePositions.Count();

            bool hasFlags = true;
            // A single empty flag array means no flags were supplied for any plate, so it is
            // accepted even when there are several plates.
            if (flaggedPositionsPlates.Count == 1)
            {
                if (flaggedPositionsPlates[0].Count() == 0)
                    hasFlags = false;
            }
            if (hasFlags)
            {
                // Otherwise there must be exactly one flag array per data plate.
                if (flaggedPositionsPlates.Count != numPlates)
                    throw new InvalidProgramException
                    (
                        string.Format(
                            "The number of containers used in the flagged list {0} does not match the number of containers used {1}.", flaggedPositionsPlates.Count, numPlates)
                    );
            }
            platePositionData = new List<PlatePositionData>();
            for (int currPlate = 0; currPlate < numPlates; currPlate++)
            {
                // Assign each plate a layout. The layout in the collection of layout is reused if 
                // we have more plates than layouts. Choose the last one defined. 
                LayoutDetails.PlatePositions layout;
                // Plates beyond the number of layouts reuse the last layout, e.g. 3 plates with 2
                // layouts gives plate 2 layout 1. An empty layout list fails here with an index
                // error.
                if (currPlate < numLayouts)
                {
                    layout = listPlatePositions[currPlate];
                }
                else
                {
                    layout = listPlatePositions[numLayouts - 1];
                }
                List<LayoutDetails.Position> platePositions = layout.Positions;
                // Keeps the layout's own plate number, which may differ from the data plate index.
                int currLayout = layout.Plate;

                double[] currPlateData = dataPlates[currPlate];
                int[] currPlateFlaggedPositions = hasFlags ? flaggedPositionsPlates[currPlate] : null;

                int numPositions = platePositions.Count;
                // Each data value is matched to a layout position by index, so the counts must
                // agree exactly.
                if (currPlateData.Length != numPositions)
                    throw new InvalidProgramException();
                List<PositionData> indivPlatePositionData = new List<PositionData>();
                for (int pos = 0; pos < numPositions; pos++)
                {
                    // Flag arrays hold one-based position numbers while pos is zero-based, so flag
                    // 1 marks pos 0.
                    bool isFlagged = hasFlags ? currPlateFlaggedPositions.Contains(pos + 1) : false;
                    indivPlatePositionData.Add
                    (
                        new PositionData
                        {
                            Data = currPlateData[pos],
                            Group = platePositions[pos].Group,
                            Type = platePositions[pos].Type,
                            IsFlagged = isFlagged
                        }
                    );
                }
                platePositionData.Add(new PlatePositionData(indivPlatePositionData, currLayout));
            }
        }

        /// <summary>
        /// plateNum is a zero-based index into the data plates, not the layout's plate number.
        /// </summary>
        private List<PositionData> GetPlatePositionData(int plateNum)
        {
            return platePositionData[plateNum].PositionData;
        }

        /// <summary>
        /// Gets the number of positions of a given type.
        /// </summary>
        /// <param name="plateNum">Index of the plate to retrieve the information from.</param>
        /// <param name="type">Type of position to get the number of positions for.</param>
        /// <returns></returns>
      public int GetNumPositionsOfType(int plateNum, int type)
		{
			return GetPlatePositionData(plateNum).Count(x => x.Type == type);
		}

        /// <summary>
        /// Gets the number of groups of a certain type on a plate. Groups are assumed to start at 1 and end with the 
        /// highest defined group on the plate of the given type. Groups are assumed to be sequential.
        /// </summary>
        /// <param name="plateNum">Index of the plate to retrieve the information from.</param>
        /// <param name="type">Type of the group to get the number of groups for.</param>
        /// <returns></returns>
		public int GetNumGroupsOfType(int plateNum, int type)
		{
            // Distinct group numbers for the type. Groups {1,2,3} give 3, {2,3} throws because
            // numbering does not start at 1, and {1,3} throws because of the gap.
            var groups = GetPlatePositionData(plateNum).Where(g => g.Type == type).Select(g => g.Group).Distinct();
			// A type with no positions on the plate has no groups, which is not an error.
			if (!groups.Any()) return 0;
			int min = groups.Min();
            if (min != 1)
                throw new InvalidProgramException(string.Format("Group numbering for type {0} does not start at 1", type));
			int max = groups.Max();
			int expectedNumGroups = 1 + max - min;
			if (expectedNumGroups != groups.Count())
                throw new InvalidProgramException(string.Format("Group numbering for type {0} is not sequential", type));
			return expectedNumGroups;
		}

		/// <summary>
		///  Gets the list of the non-flagged positions of a specified group with a specific type.
		/// </summary>
		/// <param name="plateNum">Index of the plate to retrieve the information from.</param>
      /// <param name="typeIndex">Type of the group to calculate the value from.</param>
      /// <param name="groupNumber">Number of the group to calculate the value from.</param>
      /// <returns>List of non-flagged positions.</returns>
      public IEnumerable<double> GetNonFlaggedValues(int plateNum, int typeIndex, int groupNumber)
		{
			// The query is deferred, so it runs each time the result is enumerated.
			return GetPlatePositionData(plateNum).Where(pos => pos.Group == groupNumber && pos.Type == typeIndex && !pos.IsFlagged).Select(pos => pos.Data);
		}

        /// <summary>
        /// Gets the list of the non-flagged positions of a specified type.
        /// </summary>
        /// <param name="plateNum">Index of the plate to retrieve the information from.</param>
        /// <param name="typeIndex">Type of the group to calculate the value from.</param>
        /// <returns>List of non-flagged positions.</returns>
        public IEnumerable<double> GetNonFlaggedValues(int plateNum, int typeIndex)
        {
            return GetPlatePositionData(plateNum).Where(pos => pos.Type == typeIndex && !pos.IsFlagged).Select(pos => pos.Data);
        }

        /// <summary>
        /// Gets the zero-based indexes of the flagged positions for a given type on a plate.
        /// </summary>
        /// <param name="plateNum">Index of the plate to retrieve the information from.</param>
        /// <param name="typeIndex">Type of the positions to get the indexes for.</param>
        /// <returns></returns>
        public IEnumerable<int> GetFlaggedPositionsOfType(int plateNum, int typeIndex)
        {
                // Indexes are zero-based positions on the whole plate, not positions within the
                // type.
                return GetPlatePositionData(plateNum).IndexesWhere(pos => pos.Type == typeIndex && pos.IsFlagged);
        }

        /// <summary>
        /// Gets the zero-based indexes of the flagged positions on a plate.
        /// </summary>
        /// <param name="plateNum">Index of the plate to retrieve the information from.</param>
        /// <returns></returns>
        public IEnumerable<int> GetFlaggedPositions(int plateNum)
        {
            return GetPlatePositionData(plateNum).IndexesWhere(pos => pos.IsFlagged);
        }

		/// <summary>
		///  Gets the list of the positions of a specified group with a specific type. 
		///  Those positions flagged as NaN.
		/// </summary>
		/// <param name="plateNum">Index of the plate to retrieve the information from.</param>
		/// <param name="typeIndex">Type of the group to calculate the value from.</param>
      /// <param name="groupNumber">Number of the group to calculate the value from.</param>
      /// <param name="values"></param>
      /// <param name="average"></param>
      public bool GetGroupValueWithFlaggedAsNaN(int plateNum, int typeIndex, int groupNumber, out double[] values, out double average)
		{
			// Values keep the plate order of the group's positions, and flagged ones become NaN so
			// array positions still line up with the replicates.
			var group = GetPlatePositionData(plateNum).Where(pos => pos.Group == groupNumber && pos.Type == typeIndex);
            values = group.Select(rep => rep.IsFlagged ? double.NaN : rep.Data).ToArray();
            // A measured value that is already NaN is also left out of the average, just like a
            // flagged one.
            var nonNanValues = values.Where(d => !double.IsNaN(d));
            if (nonNanValues.Any())
            {
                average = nonNanValues.Average();
                return true;
            }
            else
            {
                // With every replicate flagged, or the group empty, the average is NaN and false
                // is returned.
                average = double.NaN;
                return false;
            }
		}

        /// <summary>
        ///  Gets average of a specified group with a specific type.
        /// </summary>
        /// <param name="plateNum">Index of the plate to retrieve the information from.</param>
        /// <param name="typeIndex">Type of the group to calculate the value from.</param>
        /// <param name="groupNumber">Number of the group to calculate the value from.</param>
        /// <returns>True or false indicating whether the value could be calculated. If false (i.e. no non-flagged positions in the group), the average is set to 0.</returns>
        public bool GetGroupValue(int plateNum, int typeIndex, int groupNumber, out double average)
		{
			// Same filter as the three-argument GetNonFlaggedValues. It is enumerated twice, by
			// Any and by Average.
			var values = GetNonFlaggedValues(plateNum, typeIndex, groupNumber);
            if (values.Any())
            {
                average = values.Average();
                return true;
            }
            else
            {
                // Callers must check the return value, because 0 here is not a real average.
                average = 0; // Not Used
                return false;
            }
        }
    }
}
