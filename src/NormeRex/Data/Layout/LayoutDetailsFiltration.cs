/*
 * Checks a plate-style or rack-style layout against an assay layout configuration and returns
 * readable error messages instead of throwing on bad layouts. The public ValidateLayout picks the
 * path by runtime type. A plate layout is checked for dimensions, then for structural group
 * numbering (only the first such error is reported), then for curve-container references, then for
 * every configured rule. A rack layout is checked for width, then for known type ids, then for the
 * rules. Results are lazy iterators, so checks run only as the caller enumerates. Rule checks can
 * write NumGroups and NumReplicates back into the rule objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
// ReSharper disable LocalizableElement

namespace NormeRex.Data.Layout
{

    /// <summary>
    /// Stateless helpers; the only state touched outside a call is the rule objects, which the
    /// group and replicate checks may update.
    /// </summary>
    public static class LayoutDetailsFiltration
    {
        #region ValidateLayout

        /// <summary>
        /// Returns a deferred sequence, so neither the type dispatch nor any check runs until
        /// enumeration starts; an empty sequence means the layout passed every check.
        /// </summary>
        public static IEnumerable<string> ValidateLayout(LayoutDetails.BaseLayout layout, NormeRex.Data.Xml.assayLayouts layoutConfig)
        {
            if (layout is LayoutDetails.Layout layout1) return ValidateLayout(layout1, layoutConfig);
            if (layout is LayoutDetails.RackLayout rackLayout) return ValidateLayout(rackLayout, layoutConfig);
            // Any other BaseLayout subtype lands here, and so does a null layout, because both
            // pattern tests fail for null.
            throw new ArgumentOutOfRangeException(nameof(layout), layout, null);
        }

        /// <summary>
        /// A dimension mismatch is reported alone, because the group, curve and rule checks index
        /// positions by a grid that would not match the configuration.
        /// </summary>
        private static IEnumerable<string> ValidateLayout(LayoutDetails.Layout layout, NormeRex.Data.Xml.assayLayouts layoutConfig)
        {
            // Check: Matching layout dimensions
            if (layoutConfig.Width != layout.Width || layoutConfig.Height != layout.Height)
            {
                yield return string.Format("The layout dimensions are not correct, they should be {0}x{1}.", layoutConfig.Width, layoutConfig.Height);
            }
            else
            {
                // Type ids paired by a MergeGroupsWithType rule share one group-number sequence,
                // so they are passed on to relax the per-type numbering checks.
                var merges = GetMergedGroups(layoutConfig);
                // This stops at the first structural problem across all containers, so at most one
                // numbering message comes from here, while the curve and rule checks below can add
                // several.
                if (!ValidateLayoutGroupNumbering(layout, layoutConfig.SampleTypes, true, merges, out var error))
                {
                    yield return error;
                }

                foreach (var err in ValidateCurveContainers(layout))
                {
                    yield return err;
                }

                foreach (var err in ValidateRules(layout, layoutConfig))
                {
                    yield return err;
                }
            }
        }

        /// <summary>
        /// Only the width is compared for racks, and rules run only when every position's type id
        /// is known to the configuration.
        /// </summary>
        private static IEnumerable<string> ValidateLayout(LayoutDetails.RackLayout layout, NormeRex.Data.Xml.assayLayouts layoutConfig)
        {
            // Check: Matching layout width
            if (layoutConfig.Width != layout.Width)
            {
                yield return string.Format("The layout width is not correct, it should be {0}.", layoutConfig.Width);
            }
            else
            {
                // ToDictionary throws if the configuration lists the same sample type Id twice.
                var sampleTypeMap = layoutConfig.SampleTypes.ToDictionary(it => it.Id);
                if (!ValidateSampleTypePositions(layout, sampleTypeMap, out var error))
                {
                    yield return error;
                }
                else
                {
                    foreach (var err in ValidateRules(layout, layoutConfig))
                    {
                        yield return err;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks one container only, with no merged types, and discards the message. It passes the
        /// types actually used in that container rather than the configured list, so a caller gets
        /// a quick yes/no for the numbering rules.
        /// </summary>
        public static bool ValidateLayoutGroupNumbering(LayoutDetails.Layout layout, int zContainerIndex)
        {
            string error;
            return ValidateLayoutGroupNumbering(layout, zContainerIndex, layout.GetUsedSampleTypes(zContainerIndex), used: true, null, out error);
        }

        #region GetMergedGroups
        /// <summary>
        /// Builds the set of type ids whose group numbers are validated jointly. For example, a
        /// rule with TypeId 3 and MergeGroupsWithType 4 contributes 4 and 3. A null configuration,
        /// null Rules or no merging rule gives an empty list.
        /// </summary>
        private static List<int> GetMergedGroups(NormeRex.Data.Xml.assayLayouts layoutConfig)
        {
            List<int> result = new List<int>();
            if (layoutConfig?.Rules != null)
            {
                foreach (var rule in layoutConfig.Rules.Where(it => it.MergeGroupsWithType != 0))
                {
                    result.Add(rule.MergeGroupsWithType);
                    result.Add(rule.TypeId);
                }
            }
            // Distinct keeps a type listed once even when it appears in several merging rules, on
            // either side.
            return result.Distinct().ToList();
        }

        #endregion

        #region Validate*
        /// <summary>
        /// Runs four checks per container in container order and returns false at the first
        /// failure, with errorString set by that check. The unknown-type check comes first, because
        /// the later checks look up names and groups for the ids it has confirmed.
        /// </summary>
        private static bool ValidateLayoutGroupNumbering(LayoutDetails.Layout layout, NormeRex.Data.Xml.SampleType[] sampleTypes, 
            bool used, List<int> mergedGroups, out string errorString)
        {
            errorString = null;
            // Throws on duplicate sample type Ids, as in the rack path.
            var sampleTypeMap = sampleTypes.ToDictionary(it => it.Id);

            for (var j = 0; j < layout.Containers.Count; j++)
            {
                if (!ValidateSampleTypePositions(layout.Containers[j], sampleTypeMap, out errorString))
                {
                    return false;
                }
                // it is vital that the type ids are correct here!
                if (!ValidateLayoutGroupNumbering(layout, j, sampleTypeMap.Values, used, mergedGroups, out errorString))
                {
                    return false;
                }
                if (!ValidateGroupForSampleTypeId(layout, j, sampleTypeMap, mergedGroups, out errorString))
                {
                    return false;
                }

                if (!ValidateNumberOfGroupsForMergedSamples(layout, j, sampleTypeMap, mergedGroups, out errorString))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fails on the first position whose TypeId is not a configured Id and names that id; later
        /// positions are not examined.
        /// </summary>
        private static bool ValidateSampleTypePositions(LayoutDetails.Container container, Dictionary<int, NormeRex.Data.Xml.SampleType> sampleTypeMap,
            out string errorString)
        {
            errorString = null;
            foreach (var sampleInfo in container.Positions)
            {
                if (!sampleTypeMap.ContainsKey(sampleInfo.TypeId))
                {
                    errorString = string.Format("A layout position references a typeId {0} which is not listed in the SampleTypes. ", sampleInfo.TypeId);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same test as the container overload, applied to the rack's flat position list.
        /// </summary>
        private static bool ValidateSampleTypePositions(LayoutDetails.RackLayout layout, Dictionary<int, NormeRex.Data.Xml.SampleType> sampleTypeMap,
            out string errorString)
        {
            errorString = null;
            foreach (var sampleInfo in layout.Positions)
            {
                if (!sampleTypeMap.ContainsKey(sampleInfo.TypeId))
                {
                    errorString = string.Format("A layout position references a typeId {0} which is not listed in the SampleTypes. ", sampleInfo.TypeId);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// For each type that has groups and is not merged, the group numbers must start at 1 and
        /// end at their count. For example, numbers {1,2,4} give a highest of 4 against a count of
        /// 3, so they are reported as not contiguous. Types with no groups are skipped, and when
        /// used is false nothing is checked.
        /// </summary>
        private static bool ValidateLayoutGroupNumbering(LayoutDetails.Layout layout, int zContainerIndex, IEnumerable<NormeRex.Data.Xml.SampleType> sampleTypes,
            bool used, List<int> mergedGroups, out string errorString)
        {
            errorString = null;
            var container = layout.Containers[zContainerIndex];
            foreach (var sampleType in sampleTypes)
            {
                // Positions of the unused type carry no meaningful group, so their numbering is
                // never checked.
                if (sampleType.Id == LayoutDetails.UnusedType) continue;
                int maxgroups = container.NumGroupsOfTypeId(sampleType.Id);
                if (maxgroups <= 0) continue;
                // Merged types are excluded here because their numbers may legitimately begin
                // above 1 or have gaps that the partner type fills;
                // ValidateNumberOfGroupsForMergedSamples checks them together.
                if (used && !(mergedGroups?.Contains(sampleType.Id) ?? false)) 
                {
                    var min = container.LowestGroupNum(sampleType.Id);
                    if (min != 1)
                    {
                        errorString = "The group numbering for type " + layout.SampleName(sampleType.Id) + " does not start at 1. ";
                        return false;
                    }

                    if (container.HighestGroupNum(sampleType.Id) != container.GroupsNumsOfTypeIdCount(sampleType.Id))
                    {
                        errorString = "The group numbering for type " + layout.SampleName(sampleType.Id) + " is not contiguous. ";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fails when a group number listed for a type has no positions of that type, unless the
        /// type is merged. Types with Id 1 are skipped outright.
        /// </summary>
        private static bool ValidateGroupForSampleTypeId(LayoutDetails.Layout layout, int zContainerIndex,
            Dictionary<int, NormeRex.Data.Xml.SampleType> sampleTypes, List<int> mergedGroups, out string errorString)
        {
            errorString = null;
            var container = layout.Containers[zContainerIndex];
            foreach (var sampleType in sampleTypes.Values)
            {
                if (sampleType.Id == 1) continue;
                var maxgroups = container.NumGroupsOfTypeId(sampleType.Id);
                if (maxgroups <= 0) continue;
                var hasmerge = mergedGroups != null && mergedGroups.Contains(sampleType.Id);
                foreach (var i in container.GroupsNumsOfTypeId(sampleType.Id).ToList())
                {
                    var count = container.NumPositionsOfTypeIdGroupNum(sampleType.Id, i);
                    if (!hasmerge && count == 0)
                    {
                        errorString = "The group numbering is not contiguous in type " + layout.SampleName(sampleType.Id) + ", there is no " + layout.SampleName(new LayoutDetails.SampleInfo(sampleType.Id, i)) + ". ";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Treats all merged types in one container as sharing a single sequence of group numbers
        /// that must cover 1..max with no gaps. For example, type 3 with groups 1 and 2 and type 4
        /// with group 4 give a max of 4 and slot counts [n, n, 0, n], which reports "there is no
        /// group 3".
        /// </summary>
        private static bool ValidateNumberOfGroupsForMergedSamples(LayoutDetails.Layout layout, int zContainerIndex, Dictionary<int, NormeRex.Data.Xml.SampleType> sampleTypes,
            List<int> mergedGroups, out string errorString)
        {
            errorString = null;
            if (mergedGroups == null || !mergedGroups.Any())
            {
                return true;
            }
            var mappedPosition = new List<NormeRex.Data.Xml.SampleType>(sampleTypes.Values.Where(it => mergedGroups.Contains(it.Id)));
            // The array size is the largest group number used by any merged type; a max of 0 means
            // none of them has groups, and then there is nothing to check.
            var maxPosition = mappedPosition.Select(it => layout.Containers[zContainerIndex].HighestGroupNum(it.Id)).Max();
            if (maxPosition!=0)
            {
                // create an array that has the wanted size of certain samples
                var groupLookup = new int[maxPosition];
                // for each type that need to match
                var container = layout.Containers[zContainerIndex];
                // add the state for each type
                foreach (var type in mappedPosition)
                {
                    var data = type.Id;
                    if (container.NumGroupsOfTypeId(data)==0)
                    {
                        continue;
                    }
                    // This is the span from the lowest to the highest group of this type. Each
                    // slot g-1 adds the positions of group g, so a slot stays 0 only when no
                    // merged type has positions in that group.
                    var i = container.HighestGroupNum(data) - container.LowestGroupNum(data) + 1;
                    var min = container.LowestGroupNum(data);
                    for (int j = 0; j < i; j++)
                    {
                        groupLookup[min + j -1] = groupLookup[min + j -1] + 
                                                  container.NumPositionsOfTypeIdGroupNum(data,min+j);
                    }
                }
                // An empty first slot gets its own message, naming every merged type, before the
                // general gap search.
                if (groupLookup[0] == 0)
                {
                    errorString = "The group numbering should start from 1 for " + string.Join(" and/or ",mergedGroups.Select(layout.SampleName)) + ".";
                    return false;
                }
                // Only the first empty slot is reported, converted back to its 1-based group
                // number.
                var errorIndex = groupLookup.Select((it,i)=> new {Index =i, Value=it}).Where(it=> it.Value == 0).ToArray();
                if (errorIndex.Any())
                {
                    errorString = "The group numbering is not contiguous in types " + string.Join(" and ",mergedGroups.Select(layout.SampleName))
                                  + ", " + $"there is no group {errorIndex.First().Index + 1}.";
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region ValidateCurveContainers
        /// <summary>
        /// A container picks curve data either from a specific plate (UseCurveContainer is 1-based
        /// and above 0) or, when it is 0, from the average across plates. Containers with either
        /// setting null are skipped.
        /// </summary>
        private static IEnumerable<string> ValidateCurveContainers(LayoutDetails.Layout layout)
        {
            var reportedCurveTypes = new List<string>();
            foreach (var container in layout.Containers)
            {
                // The name is looked up before the null check; when no sample type matches, it
                // stays null and the message shows an empty name.
                var curveTypeName = layout.SampleTypes.FirstOrDefault(it => it.Id == (container.UseCurveType ?? -1))?.Name;
                if (!container.UseCurveType.HasValue || !container.UseCurveContainer.HasValue)
                {
                    continue;
                }
                // This is the 1-based number of the current container, used to tell whether the
                // curve plate is the container itself.
                var plate = layout.Containers.IndexOf(container) + 1;
                // The reference fails when it points past the last container or at a container
                // with no positions of the curve type. For example, plate 2 set to use plate 1
                // with no such samples gives "Plate 1 does not include any X samples (X is
                // selected as the curve data for plate 2)".
                if (container.UseCurveType > 0 && container.UseCurveContainer > 0
                    && (container.UseCurveContainer > layout.Containers.Count
                        || !layout.Containers[(container.UseCurveContainer ?? -1) - 1].Positions.Any(it => it.TypeId == container.UseCurveType)))
                {
                    var message = string.Format("Plate {0} does not include any {1} samples", container.UseCurveContainer, curveTypeName);
                    yield return container.UseCurveContainer == plate
                        ? message
                        : message + string.Format(" ({0} is selected as the curve data for plate {1})", curveTypeName, plate);
                }
                // The across-plates case is checked once per curve type name, because the name is
                // recorded even when samples were found, so later containers with the same setting
                // add no duplicate message.
                if (container.UseCurveType > 0 && container.UseCurveContainer == 0 && !reportedCurveTypes.Contains(curveTypeName))
                {
                    if (!layout.Containers.Exists(other => other.Positions.Any(it => it.TypeId == container.UseCurveType)))
                    {
                        yield return "Curve option " + curveTypeName + " (Average Across Plates) is selected but there are no "
                                     + curveTypeName + " samples on any plate.";
                    }
                    reportedCurveTypes.Add(curveTypeName);
                }
            }
        }
        #endregion

        #region ValidateRules*
        /// <summary>
        /// Applies each configured rule to the whole layout and concatenates the messages; a null
        /// Rules array yields no messages.
        /// </summary>
        private static IEnumerable<string> ValidateRules(LayoutDetails.BaseLayout layout, NormeRex.Data.Xml.assayLayouts layoutConfig)
        {
            return (layoutConfig.Rules ?? Enumerable.Empty<NormeRex.Data.Xml.LayoutRules>()).SelectMany(rule =>
            {
                if (layout is LayoutDetails.Layout layout1) return ValidateRule(rule, layout1);
                if (layout is LayoutDetails.RackLayout rackLayout) return ValidateRule(rule, rackLayout);
                throw new ArgumentOutOfRangeException(nameof(layout), layout, null);
            });
        }

        /// <summary>
        /// Runs the three rule checks on every container. validApp counts the containers that
        /// produced at least one message. When the rule limits how many containers it must hold for
        /// and that limit is met, every collected message is dropped; otherwise all of them are
        /// returned, so the rule is effectively required on each container.
        /// </summary>
        private static IEnumerable<string> ValidateRule(NormeRex.Data.Xml.LayoutRules layoutRule, LayoutDetails.Layout layout)
        {
            var validApp = 0;
            var messages = new List<string>();
            for (var container = 0; container < layout.Containers.Count; container++)
            {
                var temp = new List<string>();
                // AddRange enumerates each check at once, so any write-back into layoutRule
                // happens here, container by container.
                temp.AddRange(ValidateNumberOfGroupsRule(layoutRule, layout, container));
                temp.AddRange(ValidateNumberOfReplicatesPerGroupRule(layoutRule, layout, container));
                temp.AddRange(ValidateCreateSameNumberOfGroupsInTypeIdTheyAre(layoutRule, layout, container));
                if (temp.Any())
                {
                    validApp++;
                    messages.AddRange(temp);
                }
            }
            if (layoutRule.MultiLayoutApplicationSpecified && 
                IsValidMultiLayoutApplication(layoutRule.MultiLayoutApplication, 
                    layout.Containers.Count, validApp))
            {
                return Enumerable.Empty<string>();
            }
            return messages;
        }

        /// <summary>
        /// A rack has a single position list, so the checks apply once and multi-layout application
        /// is not considered.
        /// </summary>
        private static IEnumerable<string> ValidateRule(NormeRex.Data.Xml.LayoutRules layoutRule, LayoutDetails.RackLayout layout)
        {
            return ValidateNumberOfGroupsRule(layoutRule, layout)
                .Concat(ValidateNumberOfReplicatesPerGroupRule(layoutRule, layout))
                .Concat(ValidateCreateSameNumberOfGroupsInTypeIdTheyAre(layoutRule, layout));
        }

        /// <summary>
        /// The counts are of all containers and of failing ones. For example, with 3 containers and
        /// 2 failing: Every is false, One is true (exactly one passes), and OneOrMore is true. An
        /// unrecognised value never suppresses messages.
        /// </summary>
        private static bool IsValidMultiLayoutApplication(LayoutRulesMultiLayoutApplication application, 
            int coutContainers, int countValid)
        {
            switch (application)
            {
                case LayoutRulesMultiLayoutApplication.Every:
                    return countValid == 0;
                case LayoutRulesMultiLayoutApplication.One:
                    return coutContainers - countValid == 1;
                case LayoutRulesMultiLayoutApplication.OneOrMore:
                    return coutContainers - countValid >= 1;
                default:
                    return false;
            }
        }

        #region ValidateRules_Groups_SampleTypeId
        /// <summary>
        /// Counts groups in one container only, so each container must satisfy the group count on
        /// its own.
        /// </summary>
        private static IEnumerable<string> ValidateNumberOfGroupsRule(NormeRex.Data.Xml.LayoutRules layoutRule,
            LayoutDetails.Layout layout, int container)
        {
            var groups = layout.Containers[container].NumGroupsOfTypeId(layoutRule.TypeId);
            var sampleName = layout.SampleName(layoutRule.TypeId);
            return ValidateNumberOfGroupsRule(layoutRule, groups, sampleName);
        }

        private static IEnumerable<string> ValidateNumberOfGroupsRule(NormeRex.Data.Xml.LayoutRules layoutRule,
            LayoutDetails.RackLayout layout)
        {
            var groups = layout.NumGroupsOfTypeId(layoutRule.TypeId);
            var sampleName = layout.SampleName(layoutRule.TypeId);
            return ValidateNumberOfGroupsRule(layoutRule, groups, sampleName);
        }

        /// <summary>
        /// An exact NumGroups wins over the bounds; otherwise MinNumGroups and MaxNumGroups are
        /// checked, and a value of 0 means no bound. Because this is an iterator, the write-back
        /// below happens only when the result is enumerated.
        /// </summary>
        private static IEnumerable<string> ValidateNumberOfGroupsRule(NormeRex.Data.Xml.LayoutRules layoutRule,
            int groups, string sampleName)
        {
            // Equal min and max with no exact value are turned into an exact value by writing it
            // into the rule, which changes the rule for all later containers and calls. For
            // example, min 2 and max 2 set NumGroups to 2, so 3 groups report "There should be 2
            // ...". When min and max are both 0, NumGroups stays 0.
            if (layoutRule.MaxNumGroups == layoutRule.MinNumGroups && layoutRule.NumGroups == 0)
            {
                layoutRule.NumGroups = layoutRule.MaxNumGroups;
            }
            if (layoutRule.NumGroups != 0)
            {
                if (layoutRule.NumGroups != groups)
                {
                    yield return string.Format("There should be {0} {1} group(s), but there are {2} {1} group(s). ",
                        layoutRule.NumGroups, sampleName, groups);
                }
            }

            else
            {
                if (layoutRule.MinNumGroups != 0 && groups < layoutRule.MinNumGroups)
                {
                    yield return string.Format("There should be at least {0} {1} group(s), there are {2} {1} group(s). ",
                        layoutRule.MinNumGroups, sampleName, groups);
                }
                if (layoutRule.MaxNumGroups != 0 && groups > layoutRule.MaxNumGroups)
                {
                    yield return string.Format("There should be no more than {0} {1} group(s), there are {2} {1} group(s).",
                            layoutRule.MaxNumGroups, sampleName, groups);
                }
            }
        }
        #endregion

        #region ValidateRules_Groups_SampleTypeId_messages
        #region ValidateRule_ContentInGroup
        /// <summary>
        /// Used when an exact replicate count is set. If groups differ, the first group not
        /// matching NumReplicates is named; one must exist, since not every group can equal it.
        /// Separately, the first distinct count is compared with NumReplicates, so both messages
        /// can appear.
        /// </summary>
        private static IEnumerable<string> ValidateGroupHoldsAllTheSameContent(
            NormeRex.Data.Xml.LayoutRules layoutRule, IReadOnlyDictionary<int, int> positionsGroupedByGroup, string sampleName)
        {
            var distinct = positionsGroupedByGroup.Values.Distinct().ToArray();
            if (distinct.Length != 1)
            {
                var value = positionsGroupedByGroup.First(it => it.Value != layoutRule.NumReplicates);
                yield return $"All {sampleName} groups should have {layoutRule.NumReplicates} replicates, {value.Key} has {value.Value} replicate(s). ";
            }
            if (layoutRule.NumReplicates != distinct[0])
            {
                yield return $"There should be {layoutRule.NumReplicates} replicate(s) in each {sampleName} group, " 
                             + $"each {sampleName} group has {distinct[0]} replicate(s). " ;
            }
        }
        #endregion

        #region ValidateNumberOfReplicatesPerGroupRule
        /// <summary>
        /// Maps each group number of the rule's type to its position count in this container.
        /// ToDictionary throws if a group number is listed twice. A type with no groups produces no
        /// replicate messages.
        /// </summary>
        private static IEnumerable<string> ValidateNumberOfReplicatesPerGroupRule(NormeRex.Data.Xml.LayoutRules layoutRule,
            LayoutDetails.Layout layout, int container)
        {
            var containerObject = layout.Containers[container];
            var positionsGroupedByGroup = containerObject.GroupsNumsOfTypeId(layoutRule.TypeId)
                .ToDictionary(it => it, it => containerObject.NumPositionsOfTypeIdGroupNum(layoutRule.TypeId, it));
            if (!positionsGroupedByGroup.Any())
            {
                return Enumerable.Empty<string>();
            }
            var sampleName = layout.SampleName(layoutRule.TypeId);
            return ValidateNumberOfReplicatesPerGroupRule(layoutRule, positionsGroupedByGroup, sampleName);
        }

        /// <summary>
        /// For racks, groups are formed directly from positions of the rule's type, keyed by their
        /// Group value.
        /// </summary>
        private static IEnumerable<string> ValidateNumberOfReplicatesPerGroupRule(NormeRex.Data.Xml.LayoutRules layoutRule,
            LayoutDetails.RackLayout layout)
        {
            var position = layout.Positions.Where(it => it.TypeId == layoutRule.TypeId);
            var positionsGroupedByGroup = position.GroupBy(it => it.Group).ToDictionary(it => it.Key, it => it.Count());
            if (!positionsGroupedByGroup.Any())
            {
                return Enumerable.Empty<string>();
            }
            var sampleName = layout.SampleName(layoutRule.TypeId);
            return ValidateNumberOfReplicatesPerGroupRule(layoutRule, positionsGroupedByGroup, sampleName);
        }

        /// <summary>
        /// First applies the same min-equals-max write-back as the group rule, this time to
        /// NumReplicates. Then it reports unequal group sizes if required, and then checks either
        /// the exact count or the min/max bounds.
        /// </summary>
        private static IEnumerable<string> ValidateNumberOfReplicatesPerGroupRule(NormeRex.Data.Xml.LayoutRules layoutRule,
            IReadOnlyDictionary<int, int> positionsGroupedByGroup, string sampleName)
        {
            if (layoutRule.MaxNumReplicates == layoutRule.MinNumReplicates && layoutRule.NumReplicates == 0)
            {
                layoutRule.NumReplicates = layoutRule.MaxNumReplicates;
            }

            // This message is independent of the exact or ranged check below, so it can accompany
            // their messages.
            if (layoutRule.AllGroupsSameReplicates && positionsGroupedByGroup.Values.Distinct().Count() > 1)
            {
                yield return "All " + sampleName + " groups should have the same number of replicates, this is not the case.";
            }

            // case where you want all groups to be the same
            var errors = layoutRule.NumReplicates != 0
                ? ValidateGroupHoldsAllTheSameContent(layoutRule, positionsGroupedByGroup, sampleName)
                : ValidateReplicatesPerGroup(layoutRule, positionsGroupedByGroup, sampleName);
            foreach (var error in errors)
            {
                yield return error;
            }
        }

        /// <summary>
        /// Uniform group sizes are checked once, as a single count. Mixed sizes are checked group
        /// by group, so each offending group is named.
        /// </summary>
        private static IEnumerable<string> ValidateReplicatesPerGroup(NormeRex.Data.Xml.LayoutRules layoutRule,
            IReadOnlyDictionary<int, int> positionsGroupedByGroup, string sampleName)
        {
            return positionsGroupedByGroup.Values.Distinct().Count() == 1
                ? ValidateGroupsHaveNumberReplicates(layoutRule, positionsGroupedByGroup, sampleName)
                : ValidateEachGroupReplicates(layoutRule, positionsGroupedByGroup, sampleName);
        }

        private static IEnumerable<string> ValidateEachGroupReplicates(NormeRex.Data.Xml.LayoutRules layoutRule,
            IReadOnlyDictionary<int, int> positionsGroupedByGroup, string sampleName)
        {
            // When groups must match and sizes already differ, the caller has reported that, so
            // per-group bound messages are not added on top.
            if (layoutRule.AllGroupsSameReplicates)
            {
                yield break;
            }

            // case where you want to have a max or/and a min for all groups,
            // so we will validate each groups
            // if an error is found for a group, we will describe it
            // and continue to check until all groups are done
            foreach (var groupNumberReplicatesPair in positionsGroupedByGroup)
            {
                // A bound of 0 means that side is unchecked. The message names the group as sample
                // name plus group number, for example a name followed directly by 3.
                if (layoutRule.MinNumReplicates != 0 && groupNumberReplicatesPair.Value < layoutRule.MinNumReplicates)
                    yield return string.Format("There should be at least {0} replicate(s) in each {1} group, ",
                        layoutRule.MinNumReplicates, sampleName)
                                 + string.Format("{0}{1} has {2} replicate(s).", sampleName, groupNumberReplicatesPair.Key, groupNumberReplicatesPair.Value);
                if(layoutRule.MaxNumReplicates != 0 && groupNumberReplicatesPair.Value > layoutRule.MaxNumReplicates)
                    yield return string.Format("There should be no more than {0} replicate(s) in each {1} group, ",
                        layoutRule.MaxNumReplicates, sampleName)
                                 + string.Format("{0}{1} has {2} replicate(s). ", sampleName, groupNumberReplicatesPair.Key, groupNumberReplicatesPair.Value);
            }
        }

        /// <summary>
        /// All groups share one count here, so the first value stands for all of them. Each bound
        /// is checked only when it is non-zero.
        /// </summary>
        private static IEnumerable<string> ValidateGroupsHaveNumberReplicates(NormeRex.Data.Xml.LayoutRules layoutRule,
            IReadOnlyDictionary<int, int> positionsGroupedByGroup, string sampleName)
        {
            var replicatesCount = positionsGroupedByGroup.Values.First();
            if (layoutRule.MinNumReplicates != 0 || layoutRule.MaxNumReplicates != 0)
            {
                if (layoutRule.MinNumReplicates != 0 && replicatesCount < layoutRule.MinNumReplicates)
                {
                    yield return string.Format("There should be at least {0} replicate(s) in each {1} group, ", layoutRule.MinNumReplicates, sampleName)
                                 + string.Format("there are {0} replicates in all {1} group(s). ", replicatesCount, sampleName);
                }
                if (layoutRule.MaxNumReplicates != 0 && replicatesCount > layoutRule.MaxNumReplicates)
                {
                    yield return string.Format("There should be no more than {0} replicate(s) in each {1} group, ", layoutRule.MaxNumReplicates, sampleName)
                                 + string.Format("there are {0} replicates in all {1} group(s). ", replicatesCount, sampleName);
                }
            }
        }
        #endregion

        #region ValidateRules_Consistency
        /// <summary>
        /// Compares the rule type's group count with the group count of the type named by
        /// MatchGroupsInTypeId. A zero id turns the check off. For example, 4 groups against 3
        /// produce one message naming both types.
        /// </summary>
        private static IEnumerable<string> ValidateMatchGroupsInTypeIdRule(NormeRex.Data.Xml.LayoutRules layoutRule, 
            LayoutDetails.BaseLayout layout, int numberOfGroups, int numberOfMatchGroups)
        {
            if (layoutRule.MatchGroupsInTypeId != 0)
            {
                if (numberOfGroups != numberOfMatchGroups)
                {
                    yield return string.Format("The number of {0} groups ({1}) ", layout.SampleName(layoutRule.TypeId), numberOfGroups)
                                 + string.Format("should equal the number of {0} groups ({1}). ", layout.SampleName(layoutRule.MatchGroupsInTypeId), numberOfMatchGroups);
                }
            }
        }

        private static IEnumerable<string> ValidateCreateSameNumberOfGroupsInTypeIdTheyAre(NormeRex.Data.Xml.LayoutRules rowCreate,
            LayoutDetails.Layout layout, int container)
        {
            // Both counts are taken from the same container; the second is computed even when
            // MatchGroupsInTypeId is 0, but it is then ignored.
            var numberOfGroups = layout.Containers[container].NumGroupsOfTypeId(rowCreate.TypeId);
            var numberOfMatchGroups = layout.Containers[container].NumGroupsOfTypeId(rowCreate.MatchGroupsInTypeId);
            return ValidateMatchGroupsInTypeIdRule(rowCreate, layout, numberOfGroups, numberOfMatchGroups);
        }

        private static IEnumerable<string> ValidateCreateSameNumberOfGroupsInTypeIdTheyAre(NormeRex.Data.Xml.LayoutRules rowCreate,
            LayoutDetails.RackLayout layout)
        {
            // For racks, the counts come from the whole position list rather than per container.
            var numberOfGroups = layout.NumGroupsOfTypeId(rowCreate.TypeId);
            var numberOfMatchGroups = layout.NumGroupsOfTypeId(rowCreate.MatchGroupsInTypeId);
            return ValidateMatchGroupsInTypeIdRule(rowCreate, layout, numberOfGroups, numberOfMatchGroups);
        }
        #endregion
        #endregion
        #endregion
    }
}
