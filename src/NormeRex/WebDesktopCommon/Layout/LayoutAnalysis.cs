using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.WebDesktopCommon.Layout
{
    /// <summary>
    /// Counts the groups and replicates of each sample type in a layout, for the rule checks of
    /// LayoutValidation. Unused positions (type 1) are not counted. The types named in
    /// mergedTypes share their groups: asking about any of them counts the groups of all of them.
    /// </summary>
    public class LayoutAnalysis
    {
        /// <summary>
        /// The layout cannot be analysed (a position of a sample type the population does not
        /// define, or a type whose group numbers leave a gap).
        /// </summary>
        public class InvalidLayoutException : Exception
        {
            public InvalidLayoutException(string message) : base(message)
            {
            }
        }

        private readonly List<LayoutPos> positions;
        private readonly List<SampleType> sampleTypes;
        private readonly List<int> mergedTypes;

        /// <summary>
        /// With validate set, the layout is checked here and InvalidLayoutException thrown when
        /// it cannot be analysed.
        /// </summary>
        public LayoutAnalysis(IEnumerable<LayoutPosEditor> layoutPositions, List<SampleType> sampleTypes, bool validate, IEnumerable<int> mergedTypes)
        {
            this.positions = layoutPositions.Select(c => c.LayoutPos).Where(c => c != null && c.IsUsed).ToList();
            this.sampleTypes = sampleTypes ?? new List<SampleType>();
            this.mergedTypes = (mergedTypes ?? Enumerable.Empty<int>()).ToList();

            if (validate)
                Validate();
        }

        private void Validate()
        {
            foreach (var typeId in this.positions.Select(c => c.TypeId).Distinct())
            {
                if (this.sampleTypes.All(c => c.Id != typeId))
                    throw new InvalidLayoutException(string.Format(Text.ValidationUnknownSampleType, typeId));

                var groups = GetGroups(typeId);
                if (groups.Count > 0 && groups[groups.Count - 1] - groups[0] + 1 != groups.Count)
                    throw new InvalidLayoutException(string.Format(Text.ValidationGroupsNotContiguous, GetSampleTypeNameFromTypeId(typeId)));
            }
        }

        private IEnumerable<LayoutPos> GetPositionsOfType(int typeId)
        {
            if (this.mergedTypes.Contains(typeId))
                return this.positions.Where(c => this.mergedTypes.Contains(c.TypeId));
            return this.positions.Where(c => c.TypeId == typeId);
        }

        /// <summary>
        /// The group numbers of a type, lowest first.
        /// </summary>
        private List<int> GetGroups(int typeId)
        {
            return GetPositionsOfType(typeId).Select(c => c.Group).Distinct().OrderBy(c => c).ToList();
        }

        public int GetNumGroupsOfType(int typeId)
        {
            return GetGroups(typeId).Count;
        }

        /// <summary>
        /// Zero when the type has no groups.
        /// </summary>
        public int GetLowestGroupNum(int typeId)
        {
            var groups = GetGroups(typeId);
            return groups.Count == 0 ? 0 : groups[0];
        }

        /// <summary>
        /// The number of positions of one group (by its group number) of a type.
        /// </summary>
        public int GetNumReplicates(int typeId, int group)
        {
            return GetPositionsOfType(typeId).Count(c => c.Group == group);
        }

        /// <summary>
        /// The number of positions of the index-th group (counted from zero, lowest group first).
        /// </summary>
        public int GetNumReplicatesZeroIndex(int typeId, int index)
        {
            var groups = GetGroups(typeId);
            return GetNumReplicates(typeId, groups[index]);
        }

        /// <summary>
        /// True when every group of the type has the same number of replicates.
        /// </summary>
        public bool GetReplicatesConsistent(int typeId)
        {
            return GetGroups(typeId).Select(c => GetNumReplicates(typeId, c)).Distinct().Count() <= 1;
        }

        /// <summary>
        /// The number of the lowest group whose replicates differ from numReplicates; zero when
        /// every group has them.
        /// </summary>
        public int GetFirstGroupWhichDoesNotHaveSpecifiedReplicates(int typeId, int numReplicates)
        {
            return GetGroups(typeId).FirstOrDefault(c => GetNumReplicates(typeId, c) != numReplicates);
        }

        /// <summary>
        /// The name of the sample type; the id itself when the population does not name it.
        /// </summary>
        public string GetSampleTypeNameFromTypeId(int typeId)
        {
            var sampleType = this.sampleTypes.FirstOrDefault(c => c.Id == typeId);
            return sampleType != null ? sampleType.Name : typeId.ToString();
        }

        /// <summary>
        /// A group as the user sees it: the type name followed by the group number.
        /// </summary>
        public string GetGroupNameForDisplay(int typeId, int group)
        {
            return GetSampleTypeNameFromTypeId(typeId) + group;
        }
    }
}
