/*
 * Extension methods that query and convert plate layouts (containers of positions) and rack
 * layouts (a single grid of positions) by sample type and group. The counting queries look at one
 * container at a time. The plate-based queries first map a plate index to a container through
 * GetCorrespondingContainer, which clamps indexes past the last container to the last one. Group
 * numbers are local to a container, so GetAbsoluteZGroupIndex adds up the groups of earlier
 * containers to number samples across the whole layout; the naming and global-sample methods
 * depend on it. The rest converts layouts to and from the serializable
 * UserLayoutType/ExtendedLayout forms, copies SampleType values, and builds short human-readable
 * summaries of how many groups of each type a layout holds.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;


#endregion

namespace NormeRex.Data.Layout
{
    /// <summary>
    /// Provides methods to query and convert plate and rack layout data.
    /// </summary>
    public static class LayoutDetailsExtensions
    {
        /// <summary>
        /// Name returned by both SampleName overloads for unused positions, in place of a type name
        /// and group number.
        /// </summary>
        private const string Unused = "Unused";

		/// <summary>
		/// Calculates number of used Positions
		/// </summary>
		public static Int32 NumPositionsUsed( this LayoutDetails.Container container )
		{
			// Counts every position whose TypeId is not LayoutDetails.UnusedType, so positions of
			// any defined or undefined type are counted as used.
			return container.Positions.Count(cbSample => cbSample.TypeId != LayoutDetails.UnusedType);
		}

		public static Int32 NumPositionsOfTypeId( this LayoutDetails.Container container, Int32 typeId )
		{
			return container.Positions.Count(cbSample => cbSample.TypeId == typeId);
		}

	    /// <summary>
	    /// Filters through GetSamples for the type, then counts only those whose Group equals
	    /// groupNum; in practice this is the replicate count of one group.
	    /// </summary>
	    public static Int32 NumPositionsOfTypeIdGroupNum( this LayoutDetails.Container container, Int32 typeId, Int32 groupNum )
		{
			return container.GetSamples( typeId ).Count( cbSample => cbSample.Group == groupNum );
		}

		public static IEnumerable<Int32> GroupsNumsOfTypeId( this LayoutDetails.Container container, Int32 typeId )
		{
			// Distinct keeps the first-seen order of group numbers as they appear in the
			// container, so the result is not sorted.
			return container.GetSamples( typeId ).Select( cbSample => cbSample.Group ).Distinct();
		}

		public static Int32 GroupsNumsOfTypeIdCount( this LayoutDetails.Container container, Int32 typeId )
		{
			return GroupsNumsOfTypeId(container, typeId).Count();
		}

		/// <summary>
		/// Unlike the RackLayout overload below, this returns the span of group numbers rather than
		/// how many distinct groups exist; e.g. groups {1, 2, 4} give 1 + (4 - 1) = 4, not 3. An
		/// empty container for the type gives 0.
		/// </summary>
		public static Int32 NumGroupsOfTypeId( this LayoutDetails.Container container, Int32 typeId )
		{
			var groups = GroupsNumsOfTypeId( container, typeId ).ToArray();
			if ( !groups.Any() )
			{
				return 0;
			}

			var lowestSampleNum = groups.Min();
			var highestSampleNum = groups.Max();

			// Because some samples might not be there, we can't just count the entries
			return 1 + ( highestSampleNum - lowestSampleNum );
		}

        /// <summary>
        /// Counts distinct group numbers of the type across the rack, so groups {1, 2, 4} give 3
        /// here.
        /// </summary>
        public static int NumGroupsOfTypeId(this LayoutDetails.RackLayout layout, int typeId)
        {
            return layout.Positions.Where(cbSample => cbSample.TypeId == typeId).Select(s => s.Group).Distinct().Count();
        }

        /// <summary>
        /// Yields one count per group of the type, e.g. groups with 2, 2 and 3 positions yield 2,
        /// 2, 3. When the container has no samples of the type, DefaultIfEmpty makes the grouping
        /// yield a single null, which is mapped to 0.
        /// </summary>
        private static IEnumerable<Int32> ReplicateCountsOfTypeId(this LayoutDetails.Container container, Int32 typeId)
        {
            return container.GetSamples(typeId).GroupBy(cbSample => cbSample.Group).DefaultIfEmpty()
                .Select(ig => ig == null ? 0 : ig.Count());
        }

        public static Int32 GetCommonReplicateCount( this LayoutDetails.Layout layout, Int32 typeId )
        {
            // Uses the layout's real container count, so each container is checked exactly once.
            return GetCommonReplicateCount(layout, layout.Containers.Count, typeId);
        }

        public static Int32 GetCommonReplicateCount(this LayoutDetails.Layout layout, Int32 containerCount, Int32 typeId)
        {
            // Flattens the replicate counts of every enumerated container into one sequence and
            // hands it to AllEqualOrDefault with -1 as the fallback value.
            return EnumerateContainers(layout, containerCount).SelectMany(cd => ReplicateCountsOfTypeId(cd, typeId))
                .AllEqualOrDefault(-1);
        }

        public static IEnumerable<LayoutDetails.Container> EnumerateContainers(this LayoutDetails.Layout layout,
            int containerCount)
        {
            // Because GetCorrespondingContainer clamps, asking for more containers than exist
            // repeats the last one; with 2 containers and containerCount 4 the sequence is
            // containers 0, 1, 1, 1. A containerCount of 0 yields nothing.
            return Enumerable.Range(0, containerCount).Select(layout.GetCorrespondingContainer);
        }

		public static Int32 LowestGroupNum( this LayoutDetails.Container container, Int32 typeId )
		{
			// Returns 0 when the type has no samples, which callers cannot tell apart from a real
			// group number 0.
			var groups = GroupsNumsOfTypeId( container, typeId ).ToList();
			if ( !groups.Any() )
			{
				return 0;
			}

			return groups.Min();
		}

		public static Int32 HighestGroupNum( this LayoutDetails.Container container, Int32 typeId )
		{
			// Like LowestGroupNum, an absent type gives 0.
			var groups = GroupsNumsOfTypeId( container, typeId ).ToList();
			if ( !groups.Any() )
			{
				return 0;
			}

			return groups.Max();
		}

        public static IEnumerable<LayoutDetails.SampleInfo> SampleGroups(this LayoutDetails.Layout layout, int zContainerNum)
        {
            var container = layout.GetCorrespondingContainer(zContainerNum);
            // For each type id in UsedSampleTypeIds, in that order, appends that container's
            // ordered unique samples, so the result is grouped by type first.
            return layout.UsedSampleTypeIds.SelectMany(container.GetOrderedUniqueSamples);
        }

        public static int GetTotalSampleGroups(this LayoutDetails.Layout layout, Int32 zContainerNum, Int32[] types)
        {
            // Counts the sample groups of the container whose type id appears in types; a type
            // listed twice in types is still counted once per group.
            return SampleGroups(layout,zContainerNum).Count(cb => types.Contains(cb.TypeId));
        }

        public static IEnumerable<Int32> Positions(this LayoutDetails.Layout layout, Int32 zContainerNum,
            LayoutDetails.SampleInfo sampleInfo)
        {
            return layout.GetCorrespondingContainer(zContainerNum).GetPositions(sampleInfo);
        }
        
        public static IEnumerable<Int32> Positions(this LayoutDetails.Layout layout, Int32 zContainerNum, Int32 typeId)
        {
            var container = layout.GetCorrespondingContainer(zContainerNum);
            // Concatenates the positions of each unique sample of the type, following the order
            // given by GetOrderedUniqueSamples.
            return container.GetOrderedUniqueSamples(typeId).SelectMany(container.GetPositions);
        }

        public static IEnumerable<string> PositionIds(this LayoutDetails.Layout layout, Int32 zContainerNum,
            LayoutDetails.SampleInfo sampleInfo)
        {
            // Selecting with a method group over Int32 values binds to the Int32 overload of
            // GetPositionId, not to the uint overload further down that subtracts 1.
            return Positions(layout, zContainerNum, sampleInfo).Select(layout.GetPositionId);
        }
        
        public static IEnumerable<LayoutDetails.IndexedPosition> IndexedPositions(this LayoutDetails.Container container)
        {
            // Index is 1-based and follows the order of Positions: the first position gets 1, the
            // tenth gets 10.
            return container.Positions.Select((samp, idx) => new LayoutDetails.IndexedPosition((uint)idx + 1, samp));
        }

        public static IEnumerable<LayoutDetails.IndexedPosition> IndexedUsedPositionsByType(this LayoutDetails.Layout layout, Int32 zContainerIndex, Int32? typeId = null)
        {
            var positions = layout.GetCorrespondingContainer(zContainerIndex).IndexedPositions();
            // A null typeId, or any id of 1 or lower, selects every used position of the container
            // instead of filtering by type.
            if (typeId == null || typeId <= 1)
            {
                return positions.Where(ip => ip.IsUsed);
            }
            return positions.Where(ip => ip.TypeId == typeId.Value);
        }

        public static string GetAbsoluteSampleName(this LayoutDetails.Layout layout, Int32 zPlateNum, LayoutDetails.ISampleInfo sampleInfo)
        {
            var sampleType = layout.GetSampleType(sampleInfo);
            // Adds 1 to the zero-based absolute index, so the second group of a type in container
            // 1 after 4 groups in container 0 gives 4 + 2 - 1 + 1 = 6, and a type named "Std"
            // becomes "Std6".
            var group = layout.GetAbsoluteZGroupIndex(zPlateNum, sampleInfo, sampleType) + 1;
            return String.Format("{0}{1}", sampleType.Name, group);
        }

        public static SampleType GetSampleType(this LayoutDetails.Layout layout,
            LayoutDetails.ISampleInfo sampleInfo)
        {
            return layout.GetSampleType(sampleInfo.TypeId);
        }

        public static SampleType GetSampleType(this LayoutDetails.BaseLayout layout,
            int typeId, bool throwOnError = false)
        {
            // Types is looked up by id; when the id is missing the result is null unless
            // throwOnError asks for an ArgumentException.
            if (layout.Types.ContainsKey(typeId))
            {
                return layout.Types[typeId];
            }
            if (throwOnError) {
                throw new ArgumentException(
                    String.Format("There is no sample type of id {0} defined in SampleTypes",
                                  typeId));
            }
            return null;
        }

        public static string SampleName(this LayoutDetails.Layout layout, LayoutDetails.SampleInfo sampleInfo)
        {
            // The casts make overload resolution pick the BaseLayout/ISampleInfo overload below;
            // without them this call would bind back to this method and recurse.
            return SampleName((LayoutDetails.BaseLayout)layout, (LayoutDetails.ISampleInfo)sampleInfo);
        }
        
        public static string SampleName(this LayoutDetails.BaseLayout layout, LayoutDetails.ISampleInfo sampleInfo)
        {
            // Unused positions short-circuit before any type lookup, so they never throw even when
            // their type id is not defined.
            if (!sampleInfo.IsUsed)
            {
                return Unused;
            }

            // Throws ArgumentException for an undefined type. Uses the group stored in the sample,
            // which is local to its container, e.g. type "Std" with Group 2 gives "Std2".
            var sampleType = layout.GetSampleType(sampleInfo.TypeId, true);
            return String.Format("{0}{1}", sampleType.Name, sampleInfo.Group);
        }
        
        public static string SampleName(this LayoutDetails.BaseLayout layout, int typeId)
        {
            // Compared to LayoutDetails.UnusedType by id, not by looking at a sample; any other
            // undefined id returns null through the null-conditional access.
            if (typeId == LayoutDetails.UnusedType)
            {
                return Unused;
            }

            return layout.GetSampleType(typeId)?.Name;
        }

        /// <summary>
        /// Copies the five fields one by one into a new SampleType; a null argument throws
        /// ArgumentNullException rather than returning null.
        /// </summary>
        public static SampleType ToSampleType(this ProtocolWizardSettingsSampleType pwsSampleType)
        {
            if (pwsSampleType == null)
            {
                throw new ArgumentNullException("pwsSampleType");
            }

            return new SampleType
                       {
                           Id = pwsSampleType.Id,
                           Name = pwsSampleType.Name,
                           Colour = pwsSampleType.Colour,
                           InherentType = pwsSampleType.InherentType,
                           InherentTypeSpecified = pwsSampleType.InherentTypeSpecified,
                       };
        }

        /// <summary>
        /// The mirror of ToSampleType, with the same five fields and the same null check, so a
        /// round trip keeps every copied field.
        /// </summary>
        public static ProtocolWizardSettingsSampleType ToPwsSampleType(this SampleType sampleType)
        {
            if (sampleType == null)
            {
                throw new ArgumentNullException("sampleType");
            }

            return new ProtocolWizardSettingsSampleType
            {
                Id = sampleType.Id,
                Name = sampleType.Name,
                Colour = sampleType.Colour,
                InherentType = sampleType.InherentType,
                InherentTypeSpecified = sampleType.InherentTypeSpecified
            };
        }

        /// <summary>
        /// Builds a new SampleType with the same five fields, so changing the copy's fields leaves
        /// the original unchanged.
        /// </summary>
        public static SampleType Clone(this SampleType sampleType)
        {
            if (sampleType == null)
            {
                throw new ArgumentNullException("sampleType");
            }

            return new SampleType
                       {
                           Id = sampleType.Id,
                           Name = sampleType.Name,
                           Colour = sampleType.Colour,
                           InherentType = sampleType.InherentType,
                           InherentTypeSpecified = sampleType.InherentTypeSpecified,
                       };
        }

        public static string ToCustomString(this SampleType sampleType)
        {
            // The inherent type is appended with a leading space only when InherentTypeSpecified
            // is true, e.g. id 3, name "Std", colour "Red" with nothing specified gives "3 Std
            // Red".
            var inherentType = sampleType.InherentTypeSpecified ? string.Format(" {0}", sampleType.InherentType) : string.Empty;
            return string.Format("{0} {1} {2}{3}", sampleType.Id, sampleType.Name, sampleType.Colour, inherentType);
        }

        [Obsolete("Delete when proven that no legacy plugins use it.")]
        public static SampleType ToUserLayoutTypeSampleType(this LayoutDetails.Layout layout, string typeName)
        {
            // Throws when no type has this name, because it forwards to FindSampleTypeByName.
            return layout.FindSampleTypeByName(typeName);
        }

        public static SampleType FindSampleTypeByName(this LayoutDetails.Layout layout, string typeName)
        {
            // Wraps the lookup below and turns a missing name into an ArgumentException.
            var sampleType = layout.TryFindSampleTypeByName(typeName);
            if (sampleType == null) {
                throw new ArgumentException("There is no sample type with name " + typeName);
            }
            return sampleType;
        }

        public static SampleType TryFindSampleTypeByName(this LayoutDetails.Layout layout, string typeName)
        {
            // Matches names case-insensitively with the invariant culture and takes the first
            // match in SampleTypes order when names repeat.
            return layout.SampleTypes.FirstOrDefault(stype => typeName.Equals(stype.Name, StringComparison.InvariantCultureIgnoreCase));
        }

        public static Int32 GetContainerIndexByPlateIndex(this LayoutDetails.BaseLayout layout,
            Int32 zContainerIndex)
        {
            // Only plate layouts have several containers; any other layout kind, such as a rack,
            // maps every plate to index 0.
            var layoutAsLayout = layout as LayoutDetails.Layout;
            if (layoutAsLayout == null)
            {
                return 0;
            }
            return layoutAsLayout.GetContainerIndexByPlateIndex(zContainerIndex);
        }

        public static Int32 GetContainerIndexByPlateIndex( this LayoutDetails.Layout layout, Int32 zContainerIndex )
        {
			// A negative index throws. An index at or past the container count maps to the last
			// container, e.g. with 3 containers plate 5 maps to 2, so later plates reuse the last
			// container's layout.
			if ( zContainerIndex < 0 )
			{
				throw new NormeRex.Data.Helpers.UserFriendlyMessageException( "Container index must be greater than 0" );
			}
			else if ( layout.Containers.Count <= zContainerIndex )
			{
				return layout.Containers.Count - 1;
			}
            else
            {
			    return zContainerIndex;
            }
        }

        /// <summary>
        /// Gets the index of the curve Container for the given Plate index. Returns -1 if there is none. Use before GetCorrespondingContainer
        /// to ensure there is a curve Container for the given target Plate index.
        /// </summary>
        public static Int32 GetCurveContainerIndex( this LayoutDetails.Layout layout, Int32 zContainerIndex )
        {
            // The lookup clamps the index, so a plate past the last container reads the last
            // container's setting.
            LayoutDetails.Container defaultCont = layout.GetCorrespondingContainer(zContainerIndex);
            if (defaultCont.UseCurveContainer == 0)
            {
                return -1; // zero means don't use
            }
            if (layout.Containers.Count == 1)
            {
                // As curve Containers each contain the same sample positions as the corresponding default Container,
                // there is no point to calculate curves more than once for the same positions.
                return zContainerIndex;
            }
            // UseCurveContainer is 1-based, e.g. 3 gives container index 2. When it is null the
            // subtraction yields null and the plate's own index is used.
            return (defaultCont.UseCurveContainer - 1) ?? zContainerIndex;
        }

        public static LayoutDetails.Container GetCorrespondingContainer(this LayoutDetails.Layout layout, Int32 zContainerIndex)
        {
            // Every plate-based query below goes through this clamped lookup, so a plate index
            // past the last container never fails here.
            return layout.Containers[layout.GetContainerIndexByPlateIndex(zContainerIndex)];
        }

        /// <summary>
        ///   Retrieves the layout position of the indicated Container. Wraps around based on Container instance.
        /// </summary>
        public static LayoutDetails.SampleInfo GetLayoutPosition( this LayoutDetails.Layout userLayout, Int32 zContainerIndex, Int32 zPositionIndex )
        {
            // ElementAtOrDefault returns the default SampleInfo for a position index outside the
            // container instead of throwing.
            return userLayout.GetCorrespondingContainer(zContainerIndex).Positions.ElementAtOrDefault( zPositionIndex );
        }

        /// <summary>
        /// Gets the positon ID for the given position (from 1 to N, not 0 based)
        /// </summary>
        public static string GetPositionId(this LayoutDetails.BaseLayout userLayout, uint uPosition)
        {
            // Converts the 1-based position to the 0-based form the Int32 overload expects, e.g.
            // position 1 becomes 0.
            return userLayout.GetPositionId((Int32)uPosition - 1);
        }

        /// <summary>
        /// Gets the column index (zero based)
        /// </summary>
        public static Int32 GetColFromPos(this LayoutDetails.BaseLayout userLayout, uint uPosition)
        {
            // The same 1-based to 0-based shift; the subtraction is done on uint before the cast.
            return PositionHelpers.GetColFromPos((Int32)(uPosition - 1), userLayout.Width);
        }

        /// <summary>
        /// Gets the row index (zero based)
        /// </summary>
        public static Int32 GetRowFromPos(this LayoutDetails.BaseLayout userLayout, uint uPosition)
        {
            return PositionHelpers.GetRowFromPos((Int32)(uPosition - 1), userLayout.Width);
        }
        
        public static LayoutDetails.ISampleInfo GetSampleAt(this LayoutDetails.BaseLayout layout, Int32 zLayoutContainerIndex, Int32 zRow, Int32 zColumn)
        {
            // Dispatches on the runtime layout kind. Plate layouts resolve the container by index;
            // racks have one grid, so the container index is ignored.
            var asLayout = layout as LayoutDetails.Layout;
            if (asLayout != null) {
                return asLayout.GetSampleAt(zLayoutContainerIndex, zRow, zColumn);
            }

            var asRackLayout = layout as LayoutDetails.RackLayout;
            if (asRackLayout != null) {
                return asRackLayout.GetSampleAt(zRow, zColumn);
            }

            // Any other BaseLayout subtype throws NotSupportedException.
            throw new NotSupportedException(string.Format("The {0} layout type is not supported.", layout.GetType()));
        }

        public static LayoutDetails.SampleInfo GetSampleAt(this LayoutDetails.Layout layout, Int32 zLayoutContainerIndex, Int32 zPositionIndex)
        {
            // Returns the default (empty) SampleInfo for any container or position index out of
            // range. Unlike GetCorrespondingContainer, this does not clamp to the last container.
            if (!CheckIndexMax(layout, zLayoutContainerIndex) || !CheckIndexMaxPerPlate(layout, zPositionIndex))
            {
                return default(LayoutDetails.SampleInfo);
            }
            // Reached only after both bounds checks pass, so the direct indexing here cannot go
            // out of range.
            return GetContainerPosition(layout, zLayoutContainerIndex, zPositionIndex);
        }

        /// <summary>Gets sample information from a layout given layout Container index and layout row/column and this layout's width.</summary>
        /// <param name="zLayoutContainerIndex">Zero-based layout Container index.</param>
        public static LayoutDetails.SampleInfo GetSampleAt(this LayoutDetails.Layout layout, Int32 zLayoutContainerIndex, Int32 zRow, Int32 zColumn)
        {
            //Calculate index of sample in Container.
            Int32 zPIndex = PositionHelpers.CalculateZPositionIndex(zRow, zColumn, layout.Width);
            //Use zPIndex to get sample.
            return layout.GetSampleAt(zLayoutContainerIndex, zPIndex);
        }

        private static Boolean CheckIndexMaxPerPlate(LayoutDetails.Layout layout, Int32 zPositionIndex)
        {
            // NumPositions is a layout-wide count, so every container is checked against the same
            // limit.
            return zPositionIndex > -1 && zPositionIndex < layout.NumPositions;
        }

	    private static Boolean CheckIndexMax(LayoutDetails.Layout layout, Int32 zLayoutContainerIndex)
	    {
	        return zLayoutContainerIndex > -1 && zLayoutContainerIndex < layout.Containers.Count;
	    }

        private static LayoutDetails.SampleInfo GetContainerPosition(LayoutDetails.Layout layout, Int32 zLayoutContainerIndex, Int32 zPositionIndex)
        {
            // Indexes Containers directly without the clamping of GetCorrespondingContainer;
            // callers must check the indexes first, as GetSampleAt does.
            return layout.Containers[zLayoutContainerIndex].Positions[zPositionIndex];
        }

		public static LayoutDetails.RackSampleInfo GetSampleAt( this LayoutDetails.RackLayout layout, Int32 zRow, Int32 zColumn )
        {
            // Rows or columns at or past Height or Width return the default RackSampleInfo.
            if (zRow >= layout.Height || zColumn >= layout.Width)
            {
                return default(LayoutDetails.RackSampleInfo);
            }

            // Row-major indexing: with Width 12, row 2 and column 3 give 2 * 12 + 3 = 27.
            var index = zRow * layout.Width + zColumn;
            return layout.Positions[index];
        }

        public static String GetSampleColor( this LayoutDetails.BaseLayout layout, LayoutDetails.ISampleInfo sample )
        {
            // Unlike GetSampleType, this scans SampleTypes by Id and always throws
            // ArgumentException for an undefined type, including the type of an unused position if
            // it is not listed.
            var sampleType = layout.SampleTypes.FirstOrDefault(cbSampleType => cbSampleType.Id == sample.TypeId);

            if (sampleType == null)
            {
                throw new ArgumentException(string.Format("There is no sample type of id {0} defined in SampleTypes", sample.TypeId));
            }

            return sampleType.Colour;
        }

        public static Boolean GetPositionsConsistent( this LayoutDetails.Container container, Int32 typeId )
        {
			// True only when every group of the type has the same number of positions, e.g. groups
			// with 3, 3 and 3 give true, while 3, 3 and 2 give false. A type with no groups gives
			// a distinct count of 0 and so returns false.
			var groupsNums = GroupsNumsOfTypeId( container, typeId ).ToList();

			var PositionNumbers = new List<Int32>();
			foreach ( var iGroupNum in groupsNums )
			{
				PositionNumbers.Add( NumPositionsOfTypeIdGroupNum( container, typeId, iGroupNum ) );
			}

            return PositionNumbers.Distinct().Count() == 1;
        }

        public static Int32 GetAbsoluteZGroupIndex(this LayoutDetails.Layout layout,
            Int32 zContainerIndex, LayoutDetails.ISampleInfo sample)
        {
            // Resolves the sample's type so the private overload can treat calibrators
            // differently.
            var sampleType = layout.GetSampleType(sample);
            return layout.GetAbsoluteZGroupIndex(zContainerIndex, sample, sampleType);
        }

        /// <summary>
        /// Gets the sample at the first occurence of this sample group that can be
        /// found starting on the first Plate.
        /// </summary>
        /// <returns>The global sample, i.e. the sample type with the appropriate group.</returns>
        public static LayoutDetails.ISampleInfo GetGlobalSample(this LayoutDetails.Layout layout,
            Int32 zContainerIndex, LayoutDetails.ISampleInfo sampleInfo)
        {
            // The zero-based absolute index becomes a 1-based group again, so the returned sample
            // numbers its group across all containers rather than within one.
            var group = layout.GetAbsoluteZGroupIndex(zContainerIndex, sampleInfo);
            return new LayoutDetails.SampleInfo(sampleInfo.TypeId, group + 1);
        }

        private static int GetAbsoluteZGroupIndex(this LayoutDetails.Layout layout,
            Int32 zContainerIndex, LayoutDetails.ISampleInfo sampleInfo,
            SampleType sampleType)
        {
            // Calibrator groups keep their own number, because the same calibrator groups are not
            // numbered on from one container to the next.
            if (sampleType.IsCalibrator())
            {
                return sampleInfo.Group - 1;
            }
            var groups = 0;
            // Adds up the group span of the type in every earlier container, e.g. for container 2
            // with 4 groups in each of containers 0 and 1, group 3 gives 4 + 4 + 3 - 1 = 10.
            for (var i = 0; i < zContainerIndex; i++)
            {
                var corrContainer = layout.GetCorrespondingContainer(i);
                groups += corrContainer.NumGroupsOfTypeId(sampleInfo.TypeId);
            }
            return groups + sampleInfo.Group - 1;
        }

        public static IEnumerable<LayoutDetails.ISampleInfo> GetPositions( this LayoutDetails.BaseLayout baseLayout )
        {
			// Any BaseLayout that is not a plate layout is cast to RackLayout, so another subtype
			// throws InvalidCastException.
			var layout = baseLayout as LayoutDetails.Layout;
			if ( layout == null )
			{
				return ((LayoutDetails.RackLayout)baseLayout).Positions.OfType<LayoutDetails.ISampleInfo>();
			}
			else
			{
				// Flattens all containers in order, so positions of later containers follow those
				// of earlier ones.
				return layout.Containers.SelectMany( cd => cd.Positions ).OfType<LayoutDetails.ISampleInfo>();
			}
        }

        /// <summary>
        /// Gets an ordered array of unique SampleTypes for the specified Container.
        /// </summary>
        public static SampleType[] GetUsedSampleTypes(this LayoutDetails.BaseLayout baseLayout, int zContainerNum)
        {
            // For plate layouts zContainerNum indexes Containers directly, without clamping; for
            // racks it is ignored.
            var layout = baseLayout as LayoutDetails.Layout;
            IEnumerable<LayoutDetails.ISampleInfo> samples;
            if (layout != null) {
                samples = layout.Containers[zContainerNum].Positions.OfType<LayoutDetails.ISampleInfo>();
            } else {
                samples = ((LayoutDetails.RackLayout)baseLayout).Positions.OfType<LayoutDetails.ISampleInfo>();
            }
            var typeIdsInContainer = samples.Select(cd => cd.TypeId).Distinct();
            // The result follows SampleTypes order, not the order of positions, and an id present
            // in positions but not defined in SampleTypes is left out.
            return baseLayout.SampleTypes.Where(cd => typeIdsInContainer.Contains(cd.Id)).ToArray();
        }

        public static IEnumerable<UInt32> GetPositionIdsByType(this LayoutDetails.Container container, Int32 typeId)
        {
            // Returns 1-based position indexes from IndexedPositions.
            return container.IndexedPositions().Where(cb => cb.TypeId == typeId).Select(cb => cb.Index);
        }

        public static IEnumerable<UInt32> GetPositionIdsByTypeAndGroup(
            this LayoutDetails.Container container,
            LayoutDetails.SampleInfo sampleInfo,
            LayoutRowCountMeaning groupMeaning = LayoutRowCountMeaning.LayoutGroups,
            Int32 numberOfsequentialReplicates = 1)
        {
            // In LayoutGroups mode a group of 0 stands for every group of the type.
            if (sampleInfo.Group == 0 && groupMeaning == LayoutRowCountMeaning.LayoutGroups)
            {
                return container.GetPositionIdsByType(sampleInfo.TypeId);
            }

            if (groupMeaning == LayoutRowCountMeaning.LayoutGroups)
            {
                // In LayoutGroups mode only positions whose type and group both match are
                // returned.
                return container.IndexedPositions().Where(cd => cd.TypeId == sampleInfo.TypeId && cd.Group == sampleInfo.Group).Select(cb => cb.Index); ;
            }

            // In the other mode Group is a 1-based replicate offset inside each layout group: from
            // each group of the type, numberOfsequentialReplicates positions are taken starting at
            // that offset. E.g. groups at positions {1, 2, 3} and {4, 5, 6} with Group 2 and one
            // replicate give 2 and 5.
            var typeId = sampleInfo.TypeId;
            var groupIndex = sampleInfo.Group - 1;
            var containerGroupIndex = container.IndexedPositions().Where(cd => cd.TypeId == typeId).GroupBy(cd => cd.Group);

            return containerGroupIndex.SelectMany(
                cd => cd.Skip(groupIndex).Take(numberOfsequentialReplicates)).Select(cb => cb.Index);
        }
        /// <summary>
        /// Gets the index of the sample group of the specified sample relative to the specified container.
        /// </summary>
        public static Int32 GetGroupIndexInContainer(this LayoutDetails.Layout layout,
            Int32 zContainerIndex, LayoutDetails.ISampleInfo sample)
        {
            // The inverse of the absolute numbering: subtracts the group span of each earlier
            // container, e.g. absolute group 10 with 4 groups in each of two earlier containers
            // gives 2. A group that belongs to an earlier container ends up at zero or below.
            var tempSampleGroupIndex = sample.Group;
            for (var i = 0; i < zContainerIndex; i++)
            {
                var numTmpGroupsOfType = layout.GetCorrespondingContainer(i).NumGroupsOfTypeId(sample.TypeId);
                tempSampleGroupIndex = tempSampleGroupIndex - numTmpGroupsOfType;
            }
            return tempSampleGroupIndex;
        }

        public static LayoutDetails.Layout RebuildForMultipleMode(this LayoutDetails.Layout layout)
        {
            // A layout that is already multiple is returned as the same instance, not a copy.
            if (layout.IsMultiple)
            {
                return layout;
            }

            // Only the first container's positions are carried over, so any other containers are
            // dropped.
            var singleContainer = new LayoutDetails.Container(layout.Containers.First().Positions);
            // 1-based container number, so the single container points to itself for curves;
            // GetCurveContainerIndex returns the plate's own index anyway when there is one
            // container.
            singleContainer.UseCurveContainer = 1;
            // Uses the first calibrator type in SampleTypes order, or null when there is none.
            singleContainer.UseCurveType = layout.SampleTypes.FirstOrDefault(cb => cb.IsCalibrator())?.Id;

            // The final argument is the one RepackWithSampleTypes fills from IsMultiple.
            return new LayoutDetails.Layout(layout.SampleTypes, layout.Width, layout.Height, new List<LayoutDetails.Container> { singleContainer }, true);
        }

        public static UserLayoutType ToUserLayout(this LayoutDetails.BaseLayout layout)
        {
            var rackLayout = layout as LayoutDetails.RackLayout;
            if (rackLayout == null)
            {
                // Any layout that is not a rack is cast to Layout; a null raw data path means a
                // plain UserLayoutType rather than an ExtendedLayout.
                return ToUserLayout((LayoutDetails.Layout) layout, null, "", "","");
            }
            return ToUserLayout(rackLayout);
        }

        public static UserLayoutType ToUserLayout(this LayoutDetails.Layout layout, string extLayoutRawDataPath = null, string caption = "", string thumb = "", string fieldData = "")
        {
            UserLayoutType userLayout;

            // A raw data path, even an empty one, selects ExtendedLayout so caption, thumbnail and
            // field data are carried along.
            if (extLayoutRawDataPath == null)
            {
                userLayout = new UserLayoutType();
            }
            else
            {
                userLayout = new ExtendedLayout { RawData = extLayoutRawDataPath, Caption = caption, Thumb = thumb, FieldData = fieldData };
            }
            userLayout.LayoutDimensions = new UserLayoutTypeLayoutDimensions
            {
                Width = layout.Width,
                Height = layout.Height,
            };
            userLayout.SampleTypes = layout.SampleTypes;
            // Exactly one of SingleLayoutLight and MultiLayout is set, chosen by IsMultiple; the
            // other stays null.
            userLayout.SingleLayoutLight = layout.IsMultiple ? null : CreateSingleLayoutLight(layout);
            userLayout.MultiLayout = layout.IsMultiple ? CreateMultiLayout(layout) : null;

            return userLayout;
        }

        private static UserLayoutTypeLayoutPositions[] CreateMultiLayout(LayoutDetails.Layout layout)
        {
            // Writes one entry per container with 1-based position ids. The *Specified flags
            // follow the XmlSerializer pattern, so a null curve setting is written as not
            // specified with a 0 placeholder value.
            var multiLayout = layout.Containers.Select(ce => new UserLayoutTypeLayoutPositions
            {
                LayoutPos = ce.IndexedPositions().Select(cd => new UserLayoutTypeLayoutPositionsLayoutPos
                                                                   {
                                                                       Id = (int)cd.Index,
                                                                       Group = cd.Group,
                                                                       TypeId = cd.TypeId,
                                                                   }).ToArray(),
                UseCurveContainerSpecified = ce.UseCurveContainer != null,
                UseCurveContainer = ce.UseCurveContainer ?? 0,
                UseCurveTypeSpecified = ce.UseCurveType != null,
                UseCurveType = ce.UseCurveType ?? 0,
            }).ToArray();
            return multiLayout;
        }

        private static UserLayoutTypeSingleLayoutLight CreateSingleLayoutLight(LayoutDetails.Layout layout)
        {
            // Only the first container is written. NumPositions is taken from the grid size Width
            // * Height, not from that container's position count.
            var singleLayout = new UserLayoutTypeSingleLayoutLight
            {
                NumPositions = layout.Width * layout.Height,
                LayoutPositions =
                    layout.Containers[0].IndexedPositions().Select(
                        cd =>
                        new UserLayoutTypeSingleLayoutLightLayoutPos
                        {
                            Id = (int)cd.Index,
                            Group = cd.Group,
                            TypeId = cd.TypeId,
                        }).ToArray(),
            };
            return singleLayout;
        }

        public static UserLayoutType ToUserLayout(this LayoutDetails.RackLayout layout)
        {
            var positions = new List<SampleGroupSequence>();
            var groupTypes = new List<ItemsChoiceType>();
            var sampleList = new List<SampleGroupSequenceSample>();

            // Run-length encodes the rack: each run of consecutive used samples that compare equal
            // becomes one entry with a Replicates count. Runs of the same static or dynamic kind
            // are collected into one SampleGroupSequence. A rack with no used position produces
            // empty arrays.
            if (layout.Positions.Count > 0 && layout.Positions.Any(cb => cb.IsUsed))
            {
                // Skip unused leading samples.
                var i = 0;
                // Leading unused positions are skipped so the first entry starts at the first used
                // sample.
                while (i < layout.Positions.Count && !layout.Positions[i].IsUsed)
                {
                    i++;
                }

                // The kind of the first used sample decides the element name of the first
                // sequence.
                var groupType = layout.Positions[i].IsDynamic ? ItemsChoiceType.DynamicSample : ItemsChoiceType.Sample;

                // Add first group start type.
                groupTypes.Add(groupType);
                positions.Add(new SampleGroupSequence());

                // Add the first group.
                sampleList.Add(new SampleGroupSequenceSample()
                                   {
                                       Group = layout.Positions[i].Group,
                                       TypeId = layout.Positions[i].TypeId,
                                       Replicates = 1
                                   });
                var previous = layout.Positions[i];

                // Loop through the rest of the wells
                for (var j = i + 1; j < layout.Positions.Count; j++)
                {
                    var sample = layout.Positions[j];

                    // Unused positions are skipped without updating previous, so equal samples on
                    // both sides of a gap merge into one entry; e.g. S1, S1, unused, S1 gives S1
                    // with 3 replicates.
                    if (sample.IsUsed)
                    {
                        // If the sample is exactly the same as the previous sample then we will increment the replicate count
                        if (previous.Equals(layout.Positions[j]))
                        {
                            //last sample
                            var last = sampleList.Last();
                            last.Replicates = last.Replicates + 1;
                        }
                        else
                        {
                            previous = layout.Positions[j];

                            // We need to start a new sample group if the group type is different.
                            var newGroupType = layout.Positions[j].IsDynamic ? ItemsChoiceType.DynamicSample : ItemsChoiceType.Sample;
                            // A change between static and dynamic closes the current sequence and
                            // opens a new one, so groupTypes stays parallel to positions, one
                            // element name per sequence.
                            if (groupType != newGroupType)
                            {
                                // Add the list of samples to the appropriate position
                                positions.Last().Sample = sampleList.ToArray();
                                // Make a new SampleList
                                sampleList = new List<SampleGroupSequenceSample>();
                                // Set the new group type.
                                groupType = newGroupType;

                                // Add the new group type.
                                groupTypes.Add(groupType);
                                positions.Add(new SampleGroupSequence());
                            }

                            sampleList.Add(new SampleGroupSequenceSample()
                                               {
                                                   Group = layout.Positions[j].Group,
                                                   TypeId = layout.Positions[j].TypeId,
                                                   Replicates = 1
                                               });
                        }
                    }
                }

                // Closes the last open sequence, which the loop never closes itself.
                positions.Last().Sample = sampleList.ToArray();
            }

            var userLayout = new UserLayoutType
            {
                TypeSpecified = true,
                Type = LayoutType.Rack,
                LayoutDimensions = new UserLayoutTypeLayoutDimensions
                {
                    Width = layout.Width,
                    Height = layout.Height,
                },
                SampleTypes = layout.SampleTypes,
                GroupSequence = new UserLayoutTypeGroupSequence()
                {
                    Items = positions.ToArray(),
                    ItemsElementName = groupTypes.ToArray()
                }
            };

            return userLayout;
        }

        public static UserLayoutType ToUserLayout(this ExtendedLayout layout, SampleType[] sampleTypes = null)
        {
            // Copies the plain UserLayoutType fields and leaves out the extended ones. Passing
            // sampleTypes replaces the stored sample types; null keeps them.
            return new UserLayoutType
            {                
                GroupSequence = layout.GroupSequence,
                Type = layout.Type,
                TypeSpecified = layout.TypeSpecified,
                SampleTypes = sampleTypes ?? layout.SampleTypes,
                LayoutDimensions = layout.LayoutDimensions,
                MultiLayout = layout.MultiLayout,
                SingleLayoutLight = layout.SingleLayoutLight
            };
        }

        /// <summary>
        /// A rack becomes a single-container, non-multiple plate layout: each position keeps its
        /// type and group, the dynamic flag is dropped, and the third SampleInfo argument is null.
        /// The sampleNumber argument is not read.
        /// </summary>
        public static LayoutDetails.Layout ToLayout(this LayoutDetails.BaseLayout layout, Int32 sampleNumber = -1)
        {            
            var rackLayout = layout as LayoutDetails.RackLayout;
            if (rackLayout != null)
            {
                var samples = new List<LayoutDetails.SampleInfo>();
                foreach (var pos in rackLayout.Positions)
                {
                    samples.Add(new LayoutDetails.SampleInfo(pos.TypeId, pos.Group, null));
                }

                var containers = new List<LayoutDetails.Container> { new LayoutDetails.Container(samples) };
                return new LayoutDetails.Layout(layout.SampleTypes, layout.Width, layout.Height, containers, false);
            }
            // A plate layout is returned as is; any other subtype gives null through the as cast.
            return layout as LayoutDetails.Layout;
        }

        public static ExtendedLayout ToExtendedLayout(this LayoutDetails.RackLayout layout,
            string rawData = "", string fieldData = "", string caption = "Default", string thumb = "")
        {
            // Reuses the rack run-length encoding and copies its results into an ExtendedLayout
            // together with the extra string fields.
            var userType = layout.ToUserLayout();

            return new ExtendedLayout
                       {
                           GroupSequence = userType.GroupSequence,
                           LayoutDimensions = userType.LayoutDimensions,
                           SampleTypes = userType.SampleTypes,
                           Type = userType.Type,
                           TypeSpecified = userType.TypeSpecified,
                           Caption = caption,
                           RawData = rawData,
                           FieldData = fieldData,
                           Thumb = thumb
                       };
        }



        public static Int32 GetTotalSampleGroupCount(this LayoutDetails.Layout layout, InherentType type, bool usePlexContainers)
        {
            // Adds up the per-type totals of every sample type whose inherent type matches, using
            // the max-or-sum rule of the overload below.
            return
                layout.SampleTypes.Where(st => st.GetInherentType() == type).ToArray().Sum(
                    st => layout.GetTotalSampleGroupCount(st, usePlexContainers));
        }
        
        public static Int32 GetTotalSampleGroupCount(this LayoutDetails.Layout layout, Int32 sampleTypeId, bool usePlexContainers, Int32? numContainers = null)
        {
            // An undefined id gives a null sample type, which is passed on to the overload below.
            var sampleType = layout.GetSampleType(sampleTypeId);
            return layout.GetTotalSampleGroupCount(sampleType, usePlexContainers, numContainers);
        }

        public static Int32 GetTotalSampleGroupCount( this LayoutDetails.Layout layout, SampleType sampleType, bool usePlexContainers, Int32? numContainers = null )
        {
            // Calibrators and normalizers repeat the same groups in every container, so the
            // largest per-container count is taken; other types are summed. E.g. 8, 8 and 8
            // calibrator groups give 8, while 40, 40 and 10 unknown groups give 90. Max throws on
            // an empty sequence, such as numContainers 0.
            return sampleType.IsCalibratorOrNormalizer() ? GetCalibratorSums(layout, sampleType.Id, usePlexContainers, numContainers).Max() : GetCalibratorSums(layout, sampleType.Id, usePlexContainers, numContainers).Sum();
        }
        
        private static IEnumerable<int> GetCalibratorSums(LayoutDetails.Layout layout, int typeId, bool usePlexContainers, int? containerNum = null)
        {
            IEnumerable<LayoutDetails.Container> containers;
            if (containerNum.HasValue)
            {
                // With an explicit count, container 0 is repeated that many times in plex mode;
                // otherwise plates 0 to count - 1 are resolved through the clamping lookup.
                containers = Enumerable.Range(0, containerNum.Value).Select(i => layout.GetCorrespondingContainer(usePlexContainers ? 0 : i));
            }
            else if (!usePlexContainers)
            {
                containers = layout.Containers;
            }
            else
            {
                containers = layout.Containers.Take(1);
            }

            // Counts distinct group numbers per container, not the span of numbers that the
            // Container NumGroupsOfTypeId uses.
            return containers.Select(container => container.Positions.Where(cb => cb.TypeId == typeId).Select(cb => cb.Group).Distinct().Count());
        }

        public static string GetSampleName(this LayoutDetails.Layout layout, LayoutDetails.ISampleInfo sampleInfo, Int32 zContainerIndex, bool usePlexContainers, List<String> unknownSampleNames)
        {
            const Int32 stInherentTypeIdUnknown = 5;
            // Only samples whose TypeId equals this constant can take a caller-supplied name.
            if (sampleInfo.TypeId == stInherentTypeIdUnknown)
            {
                // In plex mode the sample number is the group within the container; otherwise it
                // is the 1-based absolute group, e.g. group 2 after 4 groups in earlier containers
                // gives 6 and reads unknownSampleNames[5].
                var zSample = usePlexContainers ? sampleInfo.Group : layout.GetAbsoluteZGroupIndex(zContainerIndex, sampleInfo) + 1;

                if (unknownSampleNames != null)
                {
                    // A list too short for the sample number falls through to the generated name
                    // instead of throwing.
                    if (unknownSampleNames.Count >= zSample)
                    {
                        return unknownSampleNames[zSample - 1];
                    }
                }
                // Otherwise we use the standard behaviour
            }

            return layout.GetSampleName(sampleInfo, zContainerIndex, usePlexContainers);
        }

        public static string GetSampleName(this LayoutDetails.Layout layout, LayoutDetails.SampleInfo sampleInfo,
            bool shouldExcludeNumbers, Int32 zContainerIndex, bool usePlexContainers,
            SampleIdsDataCollection sampleIdsDataCollection)
        {
            var arrayIndex = usePlexContainers ? 0 : zContainerIndex;
            // Custom ids are looked up per container (always 0 in plex mode) and per type, then
            // indexed by the 1-based group; a missing or too short array falls back to generated
            // names.
            if (sampleIdsDataCollection.ContainsCustomData)
            {
                var ids = sampleIdsDataCollection.GetSampleIdData(arrayIndex, sampleInfo.TypeId);
                if (ids != null)
                {
                    if (ids.Length >= sampleInfo.Group)
                    {
                        return ids[sampleInfo.Group - 1];
                    }
                }
            }

            if (!shouldExcludeNumbers)
            {
                return layout.GetSampleName(sampleInfo, zContainerIndex, usePlexContainers);
            }

            // Without numbers only the type name is returned, looked up directly in Types.
            return layout.Types[sampleInfo.TypeId].Name;
        }

        private static string GetSampleName(this LayoutDetails.Layout layout, LayoutDetails.ISampleInfo sampleInfo,
                                            Int32 zContainerIndex, bool usePlexContainers)
        {
            // Plex mode names by the group within the container; otherwise by the absolute group
            // across containers.
            return usePlexContainers
                    ? layout.SampleName(sampleInfo)
                    : layout.GetAbsoluteSampleName(
                        zContainerIndex, sampleInfo);
        }

        public static LayoutDetails.Layout RepackWithSampleTypes(this LayoutDetails.Layout layout, SampleType[] sampleTypes)
        {
            // Builds a new layout from the existing dimensions, containers and multiple flag with
            // only the sample types replaced.
            return new LayoutDetails.Layout(
                sampleTypes,
                layout.Width,
                layout.Height,
                layout.Containers,
                layout.IsMultiple);
        }

        public static LayoutDetails.RackLayout RepackWithSampleTypes(this LayoutDetails.RackLayout layout, SampleType[] sampleTypes)
        {
            // Passes only Width and the existing positions along with the new types.
            return new LayoutDetails.RackLayout(
                sampleTypes,
                layout.Width,
                layout.Positions);
        }
        
        public static LayoutDetails.BaseLayout RepackWithSampleTypes(this LayoutDetails.BaseLayout layout, SampleType[] sampleTypes)
        {
            // Dispatches on the runtime type; anything that is not a rack is cast to Layout.
            var rackLayout = layout as LayoutDetails.RackLayout;
            if (rackLayout != null)
            {
                return rackLayout.RepackWithSampleTypes(sampleTypes);
            }
            return ((LayoutDetails.Layout) layout).RepackWithSampleTypes(sampleTypes);
        }

        public static bool IsFixedRackLayout(this LayoutDetails.RackLayout layout)
        {
            // Any dynamic position makes the rack not fixed; a rack with no positions counts as
            // fixed.
            foreach (var rsi in layout.Positions)
            {
                if (rsi.IsDynamic)
                {
                    return false;
                }
            }

            return true;
        }

        public static String ConvertToSummaryData(this LayoutDetails.BaseLayout layout)
        {
            // Dispatches on the runtime type; any other layout subtype gives an empty string.
            var rackLayout = layout as LayoutDetails.RackLayout;
            if (rackLayout != null)
            {
                return rackLayout.ConvertToSummaryData();
            }

            var platesLayout = layout as LayoutDetails.Layout;
            if (platesLayout != null)
            {
                return platesLayout.ConvertToSummaryData();
            }

            return string.Empty;
        }

        private static String ConvertToSummaryData( this LayoutDetails.RackLayout layout )
        {
            // For each defined type other than UnusedType, records the highest group number
            // present, or 0 through the DefaultIfEmpty placeholder when the type is absent.
            // ToDictionary throws if SampleTypes repeats an id.
            var typeIdToTypeNumPositions = layout.SampleTypes.Where(cbType => cbType.Id != LayoutDetails.UnusedType).ToDictionary(cbType => cbType.Id,
                cbType => layout.Positions.Where(cbSample => cbSample.TypeId == cbType.Id)
                    .DefaultIfEmpty(new LayoutDetails.RackSampleInfo(cbType.Id, 0, false))
                    .Max(cbSample => cbSample.Group));
            return typeIdToTypeNumPositions.ConvertToSummaryData(layout.SampleTypes);
        }

        private static String ConvertToSummaryData( this LayoutDetails.Layout layout )
        {
            var sampleTypes = layout.SampleTypes.Where(cbType => cbType.Id != LayoutDetails.UnusedType).ToList();

            // A single container gives one summary without a plate prefix.
            if (layout.Containers.Count == 1)
            {
                var typeIdToTypeNumPositions = sampleTypes.ToDictionary(cbType => cbType.Id,
                    cbType => layout.Containers.First().Positions.Where(cbSample => cbSample.TypeId == cbType.Id)
                        .DefaultIfEmpty(new LayoutDetails.SampleInfo(cbType.Id, 0, null))
                        .Max(cbSample => cbSample.Group));
                return typeIdToTypeNumPositions.ConvertToSummaryData(layout.SampleTypes);
            }
            else if ( layout.Containers.Count > 1 )
            {
                var stringBuilder = new StringBuilder();
                var containerNumber = 1;
                foreach ( var container in layout.Containers )
                {
                    // The same highest-group map as the single-container case, built for each
                    // container in turn.
                    var typeIdToTypeNumPositions = sampleTypes.ToDictionary(cbType => cbType.Id,
                        cbType => container.Positions.Where(cbSample => cbSample.TypeId == cbType.Id)
                            .DefaultIfEmpty(new LayoutDetails.SampleInfo(cbType.Id, 0, null))
                            .Max(cbSample => cbSample.Group));

                    // Plate numbers are 1-based, e.g. "Plate 1: 8 Stds. Plate 2: 4 Stds. " before
                    // trimming.
                    stringBuilder.Append( String.Format( "Plate {0}: {1}. ", containerNumber, typeIdToTypeNumPositions.ConvertToSummaryData(layout.SampleTypes)));
                    containerNumber++;
                }

                // Removes the trailing ". " left by the last plate.
                stringBuilder.Remove(stringBuilder.Length - 2, 2);

                return stringBuilder.ToString();
            }

            // A layout with no containers summarises as an empty string.
            return String.Empty;
        }

        private static String ConvertToSummaryData( this IDictionary<Int32, Int32> typeIdToTypeNumPositions, IEnumerable<SampleType> sampleTypeIds )
        {
            // Types with a count of 0, or missing from the map, are left out; those left keep
            // SampleTypes order.
            var sampleTypeIdsValidInPlate =
                sampleTypeIds.Where(
                    cbSampleType =>
                    typeIdToTypeNumPositions.ContainsKey( cbSampleType.Id ) &&
                    typeIdToTypeNumPositions[ cbSampleType.Id ] > 0 );

            // The count is the highest group number, pluralised with "s" above 1, e.g. 8 and "Std"
            // give "8 Stds" and 1 and "Blank" gives "1 Blank".
            var descriptions = sampleTypeIdsValidInPlate.Select(
                cbSampleType =>
                String.Format(
                    "{0} {1}{2}", typeIdToTypeNumPositions[ cbSampleType.Id ], cbSampleType.Name,
                    typeIdToTypeNumPositions[ cbSampleType.Id ] > 1 ? "s" : String.Empty ) );

            return string.Join(", ", descriptions);
        }

        public static IEnumerable<Int32> ResolveSampleTypes(this LayoutDetails.Layout layout, String types, Boolean treatNullAsEmpty = false, Boolean addUnusedSampleTypes = false)
        {
            // A non-null string is parsed as comma-separated ids. Null gives either nothing or the
            // layout's own type ids, all of them or just the used ones.
            if (types != null)
            {
                return CsvFormatter.ReadCsvToInts(types);
            }
            if (treatNullAsEmpty)
            {
                return Enumerable.Empty<int>();
            }
            return addUnusedSampleTypes ? layout.SampleTypeIds : layout.UsedSampleTypeIds;
        }

		public static IEnumerable<string> GetUsedContainerPositions( this LayoutDetails.Layout layout, Int32 containerNumber = 0 )
		{
			// containerNumber indexes Containers directly, without clamping, so an index past the
			// last container throws.
			var sampleInfos = layout.Containers[ containerNumber ].Positions;
			return EnumerableExtensions.IndexesWhere( sampleInfos, cd => cd.IsUsed ).Select( layout.GetPositionId ).ToArray();
		}

		/// <summary>
		/// Two samples are the same when their type and group match (as SampleInfo's equality:
		/// the dilution factor and a rack sample's dynamic flag take no part).
		/// </summary>
		public static bool SameSample(this LayoutDetails.ISampleInfo sample, LayoutDetails.ISampleInfo other)
		{
			return sample.TypeId == other.TypeId && sample.Group == other.Group;
		}
	}
}
