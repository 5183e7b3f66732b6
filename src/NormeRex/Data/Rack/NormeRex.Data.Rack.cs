namespace NormeRex.Data.Rack
{
    using System;
    using System.Collections.Generic;

    using System.Linq;

    using NormeRex.Data.Layout;
    using NormeRex.Data.Rack.Exceptions;
    using NormeRex.Data.Xml;

    /// <summary>
    /// Rack Layout Extensions.
    /// </summary>
    public static class RackLayoutExtensions
    {
        /// <summary>
        /// Sequence the user Rack layout.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <param name="numberOfSamples">
        /// The number of samples.
        /// </param>
        /// <param name="rackSize">
        /// Size of the rack.
        /// </param>
        public static void SequenceRackLayout(this UserLayoutType userLayoutType, int numberOfSamples, int rackSize)
        {
            // Validate runs first because the checks that follow read LayoutDimensions,
            // GroupSequence and SampleTypes, and this call throws when they are null.
            userLayoutType.Validate();
            Validate(userLayoutType, rackSize, numberOfSamples);
            userLayoutType.AdjustNumberOfSamples(ref numberOfSamples);
            userLayoutType.SequenceLayout(numberOfSamples, rackSize);
        }

        /// <summary>
        /// Sequence the user layout.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <param name="numberOfSamples">
        /// The number of samples.
        /// </param>
        public static void SequenceRackLayout(this UserLayoutType userLayoutType, int numberOfSamples)
        {
            userLayoutType.Validate();

            // The rack width is taken from the layout itself, and CheckWidth has already ensured
            // it is positive.
            var rackSize = userLayoutType.LayoutDimensions.Width;

            Validate(userLayoutType, rackSize, numberOfSamples);
            userLayoutType.AdjustNumberOfSamples(ref numberOfSamples);
            userLayoutType.SequenceLayout(numberOfSamples, rackSize);
        }

        /// <summary>
        /// Sequence Rack Layout.
        /// </summary>
        /// <param name="userLayoutType">
        /// The user layout type.
        /// </param>
        public static void SequenceRackLayout(this UserLayoutType userLayoutType)
        {
            userLayoutType.Validate();
            var rackSize = userLayoutType.LayoutDimensions.Width;
            // This fills the whole declared rack: its width times its height positions.
            var numberOfSamples = userLayoutType.LayoutDimensions.Width * userLayoutType.LayoutDimensions.Height;
            Validate(userLayoutType, rackSize, numberOfSamples);
            userLayoutType.AdjustNumberOfSamples(ref numberOfSamples);
            userLayoutType.SequenceLayout(numberOfSamples, rackSize);
        }

        /// <summary>
        /// Validate the User Layout Type.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <param name="rackSize">
        /// The rack size.
        /// </param>
        /// <param name="numberOfSamples">
        /// The number of samples.
        /// </param>
        /// <exception cref="ArgumentException">
        /// throws If the Type is right to work with
        /// </exception>
        private static void Validate(UserLayoutType userLayoutType, int rackSize, int numberOfSamples)
        {
            if (userLayoutType.ValidType() == false)
            {
                throw new ArgumentException(
                    string.Format(
                        "{0} : {1} is invalid, it must be {2} type",
                        "Type",
                        userLayoutType.Type,
                        LayoutType.Rack));
            }

            if (numberOfSamples <= 0)
            {
                throw new ArgumentException(
                    string.Format("{0} : {1} is invalid, it must be more than 0", "numberOfSamples", numberOfSamples));
            }

            if (rackSize <= 0)
            {
                throw new ArgumentException(
                    string.Format("{0} : {1} is invalid, it must be more than 0", "rackSize", rackSize));
            }
        }

        /// <summary>
        /// Validate User Layout Type.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// throws If the User Layout type is null
        /// </exception>
        public static void Validate(this UserLayoutType userLayoutType)
        {
            if (userLayoutType == null)
            {
                throw new ArgumentNullException("userLayoutType");
            }

            userLayoutType.ValidateLayoutContent();
            userLayoutType.CheckTypeIds();
            userLayoutType.CheckGroupsContiguous();
        }

        /// <summary>
        /// Ajust number of source samples to the size of the layout.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <param name="numberOfSamples">
        /// The number of samples.
        /// </param>
        private static void AdjustNumberOfSamples(this UserLayoutType userLayoutType, ref int numberOfSamples)
        {
            var numberOfPositionsNeeded = 0;
            var groupsItemsName = userLayoutType.GroupSequence.ItemsElementName;
            for (var ind = 0; ind < groupsItemsName.Length; ind++)
            {
                if (groupsItemsName[ind] == ItemsChoiceType.UnusedSpace)
                {
                    // When an unused-space group exists, the count is left as given, so the unused
                    // group can absorb any samples beyond the other groups' replicates.
                    return;
                }
            }

            var sampleGroups = userLayoutType.GroupSequence.Items;
            for (var ind = 0; ind < sampleGroups.Length; ind++)
            {
                var samples = sampleGroups[ind].Sample;
                for (var subInd = 0; subInd < samples.Length; subInd++)
                {
                    var currentSample = samples[subInd];
                    numberOfPositionsNeeded += currentSample.Replicates;
                }
            }

            // Without an unused-space group, the sample count is capped at the total replicates,
            // so the layout never asks for more positions than the groups can fill. For example,
            // replicates of 3 + 2 with 10 requested samples give 5.
            if (numberOfSamples > numberOfPositionsNeeded)
            {
                numberOfSamples = numberOfPositionsNeeded;
            }
        }

        /// <summary>
        /// Sequence Layout.
        /// </summary>
        /// <param name="userLayoutType">
        /// The user layout type.
        /// </param>
        /// <param name="numberOfSamples">
        /// The number of samples.
        /// </param>
        /// <param name="rackSize">
        /// Size of the rack.
        /// </param>
        private static void SequenceLayout(
            this UserLayoutType userLayoutType, int numberOfSamples, int rackSize)
        {
            // The contiguity check is repeated here. It reads GroupSequence as it stands at
            // sequencing time.
            userLayoutType.CheckGroupsContiguous();

            userLayoutType.SingleLayoutLight = new UserLayoutTypeSingleLayoutLight();

            userLayoutType.LayoutDimensions.Width = rackSize;
            // Rounds up so a partial last row still gets a row: 10 samples in a rack of width 4
            // give Height 3 and 12 positions, of which 2 are filled with unused entries.
            userLayoutType.LayoutDimensions.Height = (numberOfSamples + rackSize - 1) / rackSize;
            var numPositions = userLayoutType.LayoutDimensions.Width * userLayoutType.LayoutDimensions.Height;
            userLayoutType.SingleLayoutLight.NumPositions = numPositions;
            userLayoutType.SingleLayoutLight.LayoutPositions = new UserLayoutTypeSingleLayoutLightLayoutPos[numPositions];
            var groupsItemsName = userLayoutType.GroupSequence.ItemsElementName.Length;

            var itemsChoicesType = userLayoutType.GroupSequence.ItemsElementName;
            // FirstOrDefault returns the enum default when no UnusedSpace entry exists, so the
            // index can then point at whatever entry holds that default value, or be -1 when none
            // does.
            var indexOfFirstSampleItem = Array.IndexOf(
                itemsChoicesType, 
                itemsChoicesType.FirstOrDefault(x => x == ItemsChoiceType.UnusedSpace));
            // Looking up the first element's value gives the first index holding that value, which
            // here is always 0. The lookup throws when ItemsElementName is empty.
            var indexOfFirstGroup = Array.IndexOf(
                userLayoutType.GroupSequence.ItemsElementName, 
                userLayoutType.GroupSequence.ItemsElementName.First());
            // Like the lookup above, this gives the last index holding the last element's value,
            // which is always Length - 1.
            var indexOfLastGroup = Array.LastIndexOf(
                userLayoutType.GroupSequence.ItemsElementName, 
                userLayoutType.GroupSequence.ItemsElementName.Last());

            // This builds, in priority order, how many positions each group entry receives out of
            // numberOfSamples. The result is indexed by group entry, not by order.
            var sampleGroupOrder = AddSampleGroupOrder(
                SetUpSampleGroupOrder(indexOfFirstSampleItem, indexOfFirstGroup, indexOfLastGroup, groupsItemsName), 
                userLayoutType.GroupSequence.Items, groupsItemsName, numberOfSamples, indexOfFirstSampleItem);

            // The result is a flat list of samples and replicate counts, one per layout run, in
            // group-entry order. DetailPositions expands it into one position per replicate.
            var sampleGroupsBool = AddPlaceholders(userLayoutType.GroupSequence.Items,
                                                   sampleGroupOrder,
                                                   groupsItemsName,
                                                   indexOfFirstSampleItem,
                                                   indexOfLastGroup,
                                                   indexOfFirstGroup);
            // ElementAtOrDefault gives null when indexOfFirstSampleItem is -1, so renumbering is
            // skipped when no unused-space group exists.
            var unusedSampleGroup = userLayoutType.GroupSequence.Items.ElementAtOrDefault(indexOfFirstSampleItem);

            if (unusedSampleGroup != null)
            {
                var indexesOfSamples = GetSampleIndexesOfSampleGroup(unusedSampleGroup);
                ShuffleGroupIndexes(ref sampleGroupsBool, userLayoutType.SampleTypes, indexesOfSamples);
            }

            var groups = DetailPositions(sampleGroupsBool, numPositions, userLayoutType, numberOfSamples);

            userLayoutType.SingleLayoutLight.LayoutPositions = groups.ToArray();
        }

        /// <summary>
        /// Get Sample Indexes of Sample Group.
        /// </summary>
        /// <param name="sampleGroup">
        /// The sample Group.
        /// </param>
        /// <returns>
        /// Sample indexes 
        /// </returns>
        private static List<int> GetSampleIndexesOfSampleGroup(SampleGroupSequence sampleGroup)
        {
            var listSampleIndexes = new List<int>();
            foreach (var sample in sampleGroup.Sample)
            {
                if (!listSampleIndexes.Contains(sample.TypeId))
                {
                    listSampleIndexes.Add(sample.TypeId);
                }
            }

            return listSampleIndexes;
        }

        /// <summary>
        /// Shuffle Group Indexes.
        /// </summary>
        /// <param name="groups">
        /// The groups.
        /// </param>
        /// <param name="sampleTypes">
        /// The sample types.
        /// </param>
        /// <param name="listSamplesIndexes">
        /// The list samples indexes.
        /// </param>
        private static void ShuffleGroupIndexes(
            ref List<SampleGroupSequenceSample> groups, 
            SampleType[] sampleTypes, 
            List<int> listSamplesIndexes)
        {
            // Every sample type starts with no group seen yet. A TypeId missing from SampleTypes
            // is rejected earlier by CheckTypeIds, so the lookup cannot fail.
            var dictionaryGroupOrder = new Dictionary<int, int>();
            foreach (var sampleType in sampleTypes)
            {
                dictionaryGroupOrder.Add(sampleType.Id, 0);
            }

            foreach (var sampleGroup in groups)
            {
                var groupOrderForSample = dictionaryGroupOrder[sampleGroup.TypeId];

                if (listSamplesIndexes.Contains(sampleGroup.TypeId) == false)
                {
                    continue;
                }

                if (sampleGroup.TypeId == LayoutDetails.UnusedType)
                {
                    continue;
                }

                // Repeats of a group already seen leave the counter unchanged.
                if (sampleGroup.Group < groupOrderForSample)
                {
                    continue;
                }

                // Group numbers of types used by the unused-space group are compacted. A gap of
                // more than one after the last number seen is closed to the next number, so a
                // clipped fill still counts 1, 2, 3 without gaps.
                if (sampleGroup.Group - groupOrderForSample == 1)
                {
                    dictionaryGroupOrder[sampleGroup.TypeId]++;
                }
                else if (sampleGroup.Group - groupOrderForSample > 1)
                {
                    dictionaryGroupOrder[sampleGroup.TypeId]++;

                    sampleGroup.Group = dictionaryGroupOrder[sampleGroup.TypeId];
                }
            }
        }

        /// <summary>
        /// Set Up SampleGroup Order.
        /// </summary>
        /// <param name="indexOfFirstSampleItem">
        /// The index of first sample item.
        /// </param>
        /// <param name="indexOfFirstGroup">
        /// The index of first group.
        /// </param>
        /// <param name="indexOfLastGroup">
        /// The index of last group.
        /// </param>
        /// <param name="groupsItemsName">
        /// The groups items name.
        /// </param>
        /// <returns>
        /// The SampleGroup order.
        /// </returns>
        private static List<int> SetUpSampleGroupOrder(
            int indexOfFirstSampleItem, int indexOfFirstGroup, int indexOfLastGroup, int groupsItemsName)
        {
            var sampleGroupsOrder = new List<int>();
            // The order is: first entry, then last entry, then the remaining entries in index
            // order, with the unused-space entry always last so it only receives what is left
            // over. The first entry is added here only when it is not the unused-space entry and
            // an unused-space entry exists.
            if (indexOfFirstSampleItem != indexOfFirstGroup && indexOfFirstSampleItem != -1)
            {
                sampleGroupsOrder.Add(indexOfFirstGroup);
            }

            // The last entry is skipped when it is the unused-space entry or when it is the same
            // entry as the first, so a single-group layout does not list that group twice.
            if (indexOfFirstSampleItem != indexOfLastGroup && indexOfFirstGroup != indexOfLastGroup)
            {
                sampleGroupsOrder.Add(indexOfLastGroup);
            }

            for (var ind = 0; ind < groupsItemsName; ind++)
            {
                if (indexOfFirstSampleItem == ind || sampleGroupsOrder.Contains(ind))
                {
                    continue;
                }

                if (indexOfFirstSampleItem != ind)
                {
                    sampleGroupsOrder.Add(ind);
                }
            }

            if (indexOfFirstSampleItem != -1)
            {
                sampleGroupsOrder.Add(indexOfFirstSampleItem);
            }

            return sampleGroupsOrder;
        }

        /// <summary>
        /// Add SampleGroup Order.
        /// </summary>
        /// <param name="sampleGroupsOrder">
        /// The sampleGroups Order.
        /// </param>
        /// <param name="sampleGroups">
        /// The sample groups.
        /// </param>
        /// <param name="groupsItemsName">
        /// The groups items name.
        /// </param>
        /// <param name="numberOfSamples">
        /// The Number of Samples.
        /// </param>
        /// <param name="indexOfFirstSampleItem">
        /// The index of first sample item.
        /// </param>
        /// <returns>
        /// The Sample Groups Order.
        /// </returns>
        private static List<int> AddSampleGroupOrder(
            List<int> sampleGroupsOrder, 
            SampleGroupSequence[] sampleGroups, 
            int groupsItemsName, 
            int numberOfSamples, 
            int indexOfFirstSampleItem)
        {
            var numberOfSamplesCopy = numberOfSamples;
            var addReplications = Enumerable.Repeat(0, groupsItemsName).ToList();
            // Groups take their full replicate sum in priority order until the sample budget runs
            // out. The group where the budget ends gets only the remainder, and later groups get
            // 0. Example: sums of 4, 4 and 4 with a budget of 6 give 4, 2 and 0.
            for (var ind = 0; ind < groupsItemsName && numberOfSamplesCopy > 0; ind++)
            {
                var samplesInGroup = sampleGroups[sampleGroupsOrder[ind]].Sample;
                var sumReplicatesInGroup = samplesInGroup.Sum(sample => sample.Replicates);
                if (numberOfSamplesCopy >= sumReplicatesInGroup)
                {
                    addReplications[sampleGroupsOrder[ind]] = sumReplicatesInGroup;
                    numberOfSamplesCopy -= sumReplicatesInGroup;
                    continue;
                }

                addReplications[sampleGroupsOrder[ind]] = numberOfSamplesCopy;
                numberOfSamplesCopy = 0;
                break;
            }

            // Any budget left after every group is full goes to the unused-space entry. With no
            // such entry, AdjustNumberOfSamples has already capped the budget, so the remainder is
            // 0 here.
            if (numberOfSamplesCopy != 0)
            {
                addReplications[indexOfFirstSampleItem] += numberOfSamplesCopy;
            }

            return addReplications;
        }

        /// <summary>
        /// Add Placeholders.
        /// </summary>
        /// <param name="sampleGroups">
        /// The sample groups.
        /// </param>
        /// <param name="sampleGroupsOrder">
        /// The sampleGroups Order.
        /// </param>
        /// <param name="groupsItemsName">
        /// The groups items name.
        /// </param>
        /// <param name="indexOfSampleGroup">
        /// The index of sample group.
        /// </param>
        /// <param name="indexOfLastGroup">
        /// The index of last group.
        /// </param>
        /// <param name="indexOfFirstGroup">
        /// The index of first group.
        /// </param>
        /// <returns>
        /// The Sample Groups Bool.
        /// </returns>
        private static List<SampleGroupSequenceSample> AddPlaceholders(
            SampleGroupSequence[] sampleGroups, 
            List<int> sampleGroupsOrder, 
            int groupsItemsName, 
            int indexOfSampleGroup, 
            int indexOfLastGroup, 
            int indexOfFirstGroup)
        {
            var index = 0;
            var sampleGroupsBool = new List<SampleGroupSequenceSample>();

            while (index < groupsItemsName)
            {
                // The unused-space entry is checked first, so it gets its repeating fill even when
                // it is also the first or last entry.
                if (index == indexOfSampleGroup)
                {
                    AddPlaceholderForSampleGroup(sampleGroups, sampleGroupsOrder, ref index, sampleGroupsBool);
                }
                else if (index == indexOfFirstGroup)
                {
                    AddPlaceholdersForFirstGroup(sampleGroups, sampleGroupsOrder, ref index, sampleGroupsBool);
                }
                else if (index == indexOfLastGroup)
                {
                    AddPlacehoplderForLastGroup(sampleGroups, sampleGroupsOrder, ref index, sampleGroupsBool);
                }
                else
                {
                    // Middle entries are filled front to back, the same way as the first entry.
                    AddPlaceholdersForFirstGroup(sampleGroups, sampleGroupsOrder, ref index, sampleGroupsBool);
                }
            }

            return sampleGroupsBool;
        }

        /// <summary>
        /// Add Placeholders for Last Group.
        /// </summary>
        /// <param name="sampleGroups">
        /// The sample groups.
        /// </param>
        /// <param name="sampleGroupsOrder">
        /// The sampleGroups Order.
        /// </param>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="sampleGroupBool">
        /// The sample group bool.
        /// </param>
        private static void AddPlacehoplderForLastGroup(
            SampleGroupSequence[] sampleGroups, 
            List<int> sampleGroupsOrder, 
            ref int index, 
            List<SampleGroupSequenceSample> sampleGroupBool)
        {
            var sampleCount = 0;
            var addCurrentTypeGroup = 0;
            var lastSampleGroupsIndex = sampleGroups[index].Sample.Length - 1;
            var tempSampleGroup = new List<SampleGroupSequenceSample>();
            var increaseSampleGroupIndex = -1;

            // The last group is taken from its final sample backwards and then reversed into the
            // output. When it is cut short, the samples at its end are kept and the ones at its
            // start are dropped.
            while (lastSampleGroupsIndex >= 0 && sampleCount != sampleGroupsOrder[index])
            {
                PlaceholderDuringSort(
                    sampleGroups,
                    sampleGroupsOrder,
                    index,
                    ref lastSampleGroupsIndex,
                    tempSampleGroup,
                    increaseSampleGroupIndex,
                    false,
                    ref sampleCount,
                    ref addCurrentTypeGroup);
            }

            for (var sampleIndex = tempSampleGroup.Count - 1; sampleIndex >= 0; sampleIndex--)
            {
                sampleGroupBool.Add(tempSampleGroup[sampleIndex]);
            }

            index = index + 1;
        }

        /// <summary>
        /// AddPlaceholders for First Group.
        /// </summary>
        /// <param name="sampleGroups">
        /// The sample groups.
        /// </param>
        /// <param name="sampleGroupsOrder">
        /// The sampleGroups Order.
        /// </param>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="sampleGroupBool">
        /// The sample group bool.
        /// </param>
        private static void AddPlaceholdersForFirstGroup(
            SampleGroupSequence[] sampleGroups, 
            List<int> sampleGroupsOrder, 
            ref int index, 
            List<SampleGroupSequenceSample> sampleGroupBool)
        {
            var sampleCount = 0;
            var sampleGroupsIndex = 0;
            var addCurrentTypeGroup = 0;
            var increaseSampleGroupIndex = 1;
            var tempSampleGroup = new List<SampleGroupSequenceSample>();

            while (sampleGroupsIndex < sampleGroups[index].Sample.Length && sampleCount != sampleGroupsOrder[index])
            {
                PlaceholderDuringSort(
                    sampleGroups,
                    sampleGroupsOrder,
                    index,
                    ref sampleGroupsIndex,
                    tempSampleGroup,
                    increaseSampleGroupIndex,
                    false,
                    ref sampleCount,
                    ref addCurrentTypeGroup);
            }

            sampleGroupBool.AddRange(tempSampleGroup);
            index = index + 1;
        }

        /// <summary>
        /// Add Placeholders for Sample Group.
        /// </summary>
        /// <param name="sampleGroups">
        /// The sample groups.
        /// </param>
        /// <param name="sampleGroupsOrder">
        /// The sampleGroups Order.
        /// </param>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="sampleGroupBool">
        /// The sample group bool.
        /// </param>
        private static void AddPlaceholderForSampleGroup(
            SampleGroupSequence[] sampleGroups, 
            List<int> sampleGroupsOrder, 
            ref int index, 
            List<SampleGroupSequenceSample> sampleGroupBool)
        {
            var sampleCount = 0;
            var addCurrentTypeGroup = 0;
            var sampleGroupsIndex = 0;
            var increaseSampleGroupIndex = 1;
            var tempSampleGroup = new List<SampleGroupSequenceSample>();
            // For each type this holds the span of its groups (max - min + 1). That span is the
            // shift applied to group numbers on each further repeat of the sample list.
            var dictionaryForGroups = GroupFixer(sampleGroups[index].Sample);

            // There is no bound on the sample index, because PlaceholderDuringSort wraps it back
            // to 0 in this mode. The samples therefore repeat until the budget is met. If the
            // group has no samples, indexing fails.
            while (sampleCount != sampleGroupsOrder[index])
            {
                PlaceholderDuringSort(
                    sampleGroups,
                    sampleGroupsOrder,
                    index,
                    ref sampleGroupsIndex,
                    tempSampleGroup,
                    increaseSampleGroupIndex,
                    true,
                    ref sampleCount,
                    ref addCurrentTypeGroup,
                    dictionaryForGroups);
            }

            sampleGroupBool.AddRange(tempSampleGroup);
            index = index + 1;
        }

        /// <summary>
        /// Placeholder During Sort.
        /// </summary>
        /// <param name="sampleGroups">
        /// The sample groups.
        /// </param>
        /// <param name="sampleGroupsOrder">
        /// The sampleGroups Order.
        /// </param>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="initialGroupIndex">
        /// The initial group index.
        /// </param>
        /// <param name="sampleGroupsBool">
        /// The sample groups bool.
        /// </param>
        /// <param name="increaseSampleGroupIndex">
        /// The increase sample group index.
        /// </param>
        /// <param name="replicateForceSet">
        /// The replicate force set.
        /// </param>
        /// <param name="sampleCount">
        /// The sample count.
        /// </param>
        /// <param name="currentGroupIndex">
        /// The current group index.
        /// </param>
        /// <param name="dictionaryForGroups">
        /// The dictionary for groups.
        /// </param>
        private static void PlaceholderDuringSort(
            SampleGroupSequence[] sampleGroups, 
            List<int> sampleGroupsOrder, 
            int index, 
            ref int initialGroupIndex, 
            List<SampleGroupSequenceSample> sampleGroupsBool, 
            int increaseSampleGroupIndex, 
            bool replicateForceSet, 
            ref int sampleCount, 
            ref int currentGroupIndex, 
            Dictionary<int, int> dictionaryForGroups = null)
        {
            var replicates = sampleGroups[index].Sample[initialGroupIndex].Replicates;

            // The last sample taken is clipped so the running count never exceeds this entry's
            // budget, which is also what ends the callers' loops.
            if (replicates + sampleCount <= sampleGroupsOrder[index])
            {
                sampleCount += replicates;
            }
            else
            {
                replicates = sampleGroupsOrder[index] - sampleCount;
                sampleCount += replicates;
            }

            var typeId = sampleGroups[index].Sample[initialGroupIndex].TypeId;

            // Only the repeating fill shifts group numbers. On the k-th pass through the samples,
            // each type's groups move up by k times its span. Example: a type with groups 1 and 2
            // has span 2, so a second pass yields groups 3 and 4.
            var addReplicateAmount = replicateForceSet && (dictionaryForGroups != null)
                                     && dictionaryForGroups.ContainsKey(typeId)
                                         ? currentGroupIndex * dictionaryForGroups[typeId]
                                         : 0;

            sampleGroupsBool.Add(
                new SampleGroupSequenceSample
                {
                    TypeId = typeId,
                    Replicates = replicates,
                    Group = sampleGroups[index].Sample[initialGroupIndex].Group + addReplicateAmount
                });

            initialGroupIndex += increaseSampleGroupIndex;

            // After the last sample, the wrap to 0 and the pass counter only apply in repeating
            // mode. In the other modes the callers' loop bounds stop at the ends.
            if (replicateForceSet == false || sampleGroups[index].Sample.Length > initialGroupIndex)
            {
                return;
            }

            initialGroupIndex = 0;
            currentGroupIndex++;
        }

        /// <summary>
        /// Group Fixer.
        /// </summary>
        /// <param name="samples">
        /// The samples.
        /// </param>
        /// <returns>
        /// Dictionary of Group fixing
        /// </returns>
        private static Dictionary<int, int> GroupFixer(SampleGroupSequenceSample[] samples)
        {
            var sampleTemp = new Dictionary<int, List<int>>();
            foreach (var sample in samples)
            {
                if (sampleTemp.ContainsKey(sample.TypeId))
                {
                    sampleTemp[sample.TypeId].Add(sample.Group);
                }
                else
                {
                    sampleTemp.Add(sample.TypeId, new List<int> { sample.Group });
                }
            }

            var range = new Dictionary<int, int>();
            foreach (var sampleType in sampleTemp.Keys)
            {
                range.Add(sampleType, sampleTemp[sampleType].Max() - sampleTemp[sampleType].Min() + 1);
            }

            return range;
        }

        /// <summary>
        /// Detail Positions.
        /// </summary>
        /// <param name="sampleGroupBool">
        /// The sample group bool.
        /// </param>
        /// <param name="numPositions">
        /// The number of positions.
        /// </param>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <param name="numberOfSamples">
        /// The number of samples.
        /// </param>
        /// <returns>
        /// sample group cells
        /// </returns>
        private static List<UserLayoutTypeSingleLayoutLightLayoutPos> DetailPositions(
            List<SampleGroupSequenceSample> sampleGroupBool, int numPositions, UserLayoutType userLayoutType, int numberOfSamples)
        {
            var index = 0;
            var position = 1;

            var groups = new List<UserLayoutTypeSingleLayoutLightLayoutPos>();
            while (index < sampleGroupBool.Count)
            {
                var indexRep = 0;
                while (indexRep < sampleGroupBool[index].Replicates)
                {
                    groups.Add(
                        new UserLayoutTypeSingleLayoutLightLayoutPos
                        {
                            Id = position,
                            TypeId = sampleGroupBool[index].TypeId,
                            Group = sampleGroupBool[index].Group
                        });
                    position++;
                    indexRep++;
                }

                index++;
            }

            // Positions beyond the sample count become unused entries with group 0. This needs a
            // sample type named exactly "Unused"; without one, First throws.
            var remainingPositions = numPositions - numberOfSamples;

            for (var remainingIndex = 0; remainingIndex < remainingPositions; remainingIndex++)
            {
                groups.Add(
                    new UserLayoutTypeSingleLayoutLightLayoutPos
                    {
                        Group = 0,
                        Id = position,
                        TypeId = userLayoutType.SampleTypes.First(x => x.Name == "Unused").Id
                    });
                position++;
            }

            return groups;
        }

        /// <summary>
        /// Valid type for rack assay.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <returns>
        /// The IsValid type  <see cref="bool"/>.
        /// </returns>
        private static bool ValidType(this UserLayoutType userLayoutType)
        {
            // An unset Type counts as invalid, even when its default value equals Rack.
            if (userLayoutType.TypeSpecified)
            {
                return userLayoutType.Type == LayoutType.Rack;
            }

            return false;
        }

        /// <summary>
        /// Check ID exists in Sample Type for Rack Assay.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <returns>
        /// The Found Id  <see cref="bool"/>.
        /// </returns>
        private static bool FoundID(this UserLayoutType userLayoutType)
        {
            var groupTypeNames = new List<int>();
            foreach (var sampleType in userLayoutType.SampleTypes)
            {
                groupTypeNames.Add(sampleType.Id);
            }

            foreach (var sampleGroup in userLayoutType.GroupSequence.Items)
            {
                foreach (var sample in sampleGroup.Sample)
                {
                    if (groupTypeNames.Contains(sample.TypeId) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Check Width for Rack Assay.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <returns>
        /// The check width  <see cref="bool"/>.
        /// </returns>
        private static bool CheckWidth(this UserLayoutType userLayoutType)
        {
            return userLayoutType.LayoutDimensions.Width > 0;
        }

        /// <summary>
        /// Check Groups Contiguous.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <exception cref="InvalidRackException">
        /// Invalid Rack
        /// </exception>
        private static void CheckGroupsContiguous(this UserLayoutType userLayoutType)
        {
            var unusedTypes = new List<int>();
            // Keyed by every declared type. Duplicate type Ids make ToDictionary throw.
            var sampleTypes = userLayoutType.SampleTypes.ToDictionary(x => x.Id, x => new List<int>());

            for (var itemGroupind = 0;
                 itemGroupind < userLayoutType.GroupSequence.Items.Length;
                 itemGroupind++)
            {
                var samples = userLayoutType.GroupSequence.Items[itemGroupind].Sample;
                for (var indSample = 0; indSample < samples.Length; indSample++)
                {
                    var currentSample = samples[indSample];

                    sampleTypes[currentSample.TypeId].Add(currentSample.Group);

                    if (userLayoutType.GroupSequence.ItemsElementName[itemGroupind] == ItemsChoiceType.UnusedSpace)
                    {
                        if (unusedTypes.Contains(currentSample.TypeId) == false)
                        {
                            unusedTypes.Add(currentSample.TypeId);
                        }
                    }
                }
            }

            foreach (var sampleType in sampleTypes.Keys)
            {
                if (sampleTypes[sampleType].Count == 0)
                {
                    continue;
                }

                // Group numbers start at 1, and 0 is reserved for the filler positions added by
                // DetailPositions.
                if (sampleTypes[sampleType].Contains(0))
                {
                    throw new InvalidRackException("Group index can not be 0", InvalidRackExceptionConstruction.ZeroGroupNumber);
                }

                // Groups of types that appear in the unused-space group are checked in their given
                // order, not sorted. Their numbering must start at 1 and move by at most one
                // between adjacent samples, though it may go up or down.
                if (unusedTypes.Contains(sampleType) == false)
                {
                    sampleTypes[sampleType].Sort();
                }

                var prevGroup = sampleTypes[sampleType][0];
                if (prevGroup != 1)
                {
                    throw new InvalidRackException("Groups must be contiguous", InvalidRackExceptionConstruction.GroupsNotContiguous);
                }

                int index;
                for (index = 1; index < sampleTypes[sampleType].Count; index++)
                {
                    // Steps of 0 are allowed, so repeated group numbers pass, and only jumps of
                    // more than one fail.
                    if (Math.Abs(sampleTypes[sampleType][index] - prevGroup) > 1)
                    {
                        throw new InvalidRackException("Groups must be contiguous", InvalidRackExceptionConstruction.GroupsNotContiguous);
                    }

                    prevGroup = sampleTypes[sampleType][index];
                }
            }
        }

        /// <summary>
        /// validation for Layout    .
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <exception cref="InvalidRackException">
        /// Invalid Rack
        /// </exception>
        private static void CheckTypeIds(this UserLayoutType userLayoutType)
        {
            if (userLayoutType.FoundID() == false)
            {
                throw new InvalidRackException(
                    "Type Id does not Exists in Sample types", 
                    InvalidRackExceptionConstruction.WrongSampleType);
            }

            if (userLayoutType.CheckWidth() == false)
            {
                throw new InvalidRackException("Number of Vials are less than zero", InvalidRackExceptionConstruction.VialsCountLessThanZero);
            }
        }

        /// <summary>
        /// Checks the layout for null value fields of required and optional fields.
        /// </summary>
        /// <param name="userLayoutType">
        /// Type of the user layout.
        /// </param>
        /// <exception cref="InvalidLayoutException">
        /// Throws an Exception,If the Fields have null values.
        /// </exception>
        private static void ValidateLayoutContent(this UserLayoutType userLayoutType)
        {
            if (userLayoutType.LayoutDimensions == null)
            {
                throw new InvalidLayoutException("Dimension is not specified", InvalidLayoutExceptionConstruction.NullDimension);
            }

            if (userLayoutType.SampleTypes == null)
            {
                throw new InvalidLayoutException("SampleTypes are not specified", InvalidLayoutExceptionConstruction.NullSampleTypes);
            }

            if (userLayoutType.GroupSequence == null)
            {
                throw new InvalidLayoutException("GroupSequence is not specified", InvalidLayoutExceptionConstruction.NullGroupSequence);
            }

            if (userLayoutType.GroupSequence.Items == null)
            {
                throw new InvalidLayoutException("GroupSequence Items are not specified", InvalidLayoutExceptionConstruction.NullGroupSequenceItems);
            }

            if (userLayoutType.GroupSequence.ItemsElementName == null)
            {
                throw new InvalidLayoutException("GroupSequence Type Items are not specified", InvalidLayoutExceptionConstruction.NullGroupSequenceTypeItems);
            }

            // The two arrays are parallel, with ItemsElementName[i] giving the kind of Items[i],
            // so every later index lookup depends on their lengths being equal.
            if (userLayoutType.GroupSequence.Items.Length != userLayoutType.GroupSequence.ItemsElementName.Length)
            {
                throw new InvalidLayoutException(
                    "GroupSequence Type Items and Items has different Length", 
                    InvalidLayoutExceptionConstruction.DifferentLengthItemsAndTypeItems);
            }
        }
    }
}
