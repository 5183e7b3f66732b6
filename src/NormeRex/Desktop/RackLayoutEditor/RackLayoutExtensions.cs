/*
 * Turns a rack layout template into a numbered list of positions for a requested sample count and
 * writes the result back onto the same UserLayoutType. Each public SequenceRackLayout overload
 * runs AllValidation, then checks its arguments, then caps the count at the total replicates when
 * no section is dynamic, then builds the sequence. The build first orders the sections so the
 * fixed ones are filled before the dynamic one, which receives any leftover count. It then copies
 * samples section by section: the last section is trimmed from its start, and the dynamic section
 * is repeated with raised group numbers. Finally it renumbers gaps in dynamic groups and expands
 * replicates into positions, padded with Unused entries. Only LayoutDimensions and
 * SingleLayoutLight are replaced; the samples in GroupSequence are copied into new objects, not
 * altered.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Desktop.RackLayoutEditor.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Desktop.RackLayoutEditor
{
    public static class RackLayoutExtensions
    {
        /// <summary>
        /// Uses rackSize as the row width instead of the stored Width, although AllValidation still
        /// requires the stored Width to be above 0.
        /// </summary>
        public static void SequenceRackLayout(this UserLayoutType userLayoutType, int numberOfSamples, int rackSize)
        {
            AllValidation(userLayoutType);

            CheckArguments(userLayoutType, rackSize, numberOfSamples);

            CreateFixedLayout(userLayoutType, ref numberOfSamples);

            CreateSequenceRackLayout(userLayoutType, numberOfSamples, rackSize);
        }

        /// <summary>
        /// The row width comes from the stored Width, so a 4-wide layout asked for 10 samples
        /// becomes 3 rows of 4.
        /// </summary>
        public static void SequenceRackLayout(this UserLayoutType userLayoutType, int numberOfSamples)
        {
            AllValidation(userLayoutType);

            int rackSize = userLayoutType.LayoutDimensions.Width;
            CheckArguments(userLayoutType, rackSize, numberOfSamples);

            CreateFixedLayout(userLayoutType, ref numberOfSamples);

            CreateSequenceRackLayout(userLayoutType, numberOfSamples, rackSize);
        }

        /// <summary>
        /// Requests every position of the current grid, e.g. 4 × 3 gives 12 samples; with no
        /// dynamic section that count is then cut to the total replicates.
        /// </summary>
        public static void SequenceRackLayout(this UserLayoutType userLayoutType)
        {
            AllValidation(userLayoutType);

            int rackSize = userLayoutType.LayoutDimensions.Width;
            int numberOfSamples = userLayoutType.LayoutDimensions.Width * userLayoutType.LayoutDimensions.Height;

            CheckArguments(userLayoutType, rackSize, numberOfSamples);

            CreateFixedLayout(userLayoutType, ref numberOfSamples);

            CreateSequenceRackLayout(userLayoutType, numberOfSamples, rackSize);
        }

        /// <summary>
        /// Runs after AllValidation, so userLayoutType is non-null here. Each failure throws
        /// ArgumentException naming the rejected value.
        /// </summary>
        private static void CheckArguments(UserLayoutType userLayoutType, int rackSize, int numberOfSamples)
        {
            if (!IsRackType(userLayoutType))
                throw new ArgumentException(string.Format("{0} : {1} is invalid, it must be {2} type", nameof(userLayoutType.Type), userLayoutType.Type, LayoutType.Rack));

            if(numberOfSamples <= 0)
                throw new ArgumentException(string.Format( "{0} : {1} is invalid, it must be more than 0", nameof(numberOfSamples), numberOfSamples));

            if (rackSize <= 0)
                throw new ArgumentException(string.Format("{0} : {1} is invalid, it must be more than 0", nameof(rackSize), rackSize));
        }

        /// <summary>
        /// The order matters. LayoutValidation proves the dimensions, types and sequence arrays
        /// exist before the other two read them. RackLayoutValidation then proves every sample's
        /// TypeId is a known type before StartLayoutValidation indexes a dictionary keyed by those
        /// ids, which would otherwise throw KeyNotFoundException.
        /// </summary>
        public static void AllValidation(this UserLayoutType userLayoutType)
        {
            if (userLayoutType == null)
                throw new ArgumentNullException(nameof(userLayoutType));

            LayoutValidation(userLayoutType);
            RackLayoutValidation(userLayoutType); 
            StartLayoutValidation(userLayoutType);
        }

        /// <summary>
        /// Any DynamicSample entry makes this return at once, leaving the count as asked. Otherwise
        /// the count is lowered to the sum of all replicates: sections holding 3 + 4 replicates
        /// with 12 requested give 7. This cap means CalculateNumberOfSamplesInEachSection never has
        /// a leftover to place when there is no dynamic section.
        /// </summary>
        private static void CreateFixedLayout(UserLayoutType userLayoutType, ref int numberOfSamples)
        {
            int numberOfSamplesInFixedRack = 0;
            foreach (var elementName in userLayoutType.GroupSequence.ItemsElementName)
            {
                if (elementName == ItemsChoiceType.DynamicSample)
                    return;
            }

            foreach (var sampleGroupSequence in userLayoutType.GroupSequence.Items)
            {
                foreach (var sampleGroupSequenceSample in sampleGroupSequence.Sample)
                {
                    numberOfSamplesInFixedRack += sampleGroupSequenceSample.Replicates;
                }
            }

            if (numberOfSamples > numberOfSamplesInFixedRack)
                numberOfSamples = numberOfSamplesInFixedRack;
        }

        private static void CreateSequenceRackLayout(this UserLayoutType userLayoutType, int numberOfSamples, int rackSize)
        {
            StartLayoutValidation(userLayoutType);

            userLayoutType.SingleLayoutLight = new UserLayoutTypeSingleLayoutLight();
            userLayoutType.LayoutDimensions.Width = rackSize;
            // Height is the ceiling of samples divided by width: 10 samples at width 4 gives (10 +
            // 3) / 4 = 3 rows, so 12 positions.
            userLayoutType.LayoutDimensions.Height = (numberOfSamples + rackSize - 1) / rackSize;
            int sizeOfDimensions = userLayoutType.LayoutDimensions.Width * userLayoutType.LayoutDimensions.Height;
            userLayoutType.SingleLayoutLight.NumPositions = sizeOfDimensions;
            // This array only sizes the grid; it is replaced at the end of this method by the
            // built list.
            userLayoutType.SingleLayoutLight.LayoutPositions = new UserLayoutTypeSingleLayoutLightLayoutPos[sizeOfDimensions];

            int numberOfSections = userLayoutType.GroupSequence.ItemsElementName.Length;
            int indexOfDynamicSection = Array.IndexOf(userLayoutType.GroupSequence.ItemsElementName, userLayoutType.GroupSequence.ItemsElementName.FirstOrDefault(x => x == ItemsChoiceType.DynamicSample));
            // IndexOf of the first element and LastIndexOf of the last element always resolve to 0
            // and Length − 1. An empty ItemsElementName makes First throw
            // InvalidOperationException.
            int indexOfFirstSection = Array.IndexOf(userLayoutType.GroupSequence.ItemsElementName, userLayoutType.GroupSequence.ItemsElementName.First());
            int indexOfLastSection = Array.LastIndexOf(userLayoutType.GroupSequence.ItemsElementName, userLayoutType.GroupSequence.ItemsElementName.Last());

            var sortedIndexSections = GetSortedSectionIndexes(indexOfDynamicSection, indexOfFirstSection, indexOfLastSection, numberOfSections);

            var sampleCountInEachSection = CalculateNumberOfSamplesInEachSection(sortedIndexSections, userLayoutType.GroupSequence.Items, numberOfSections, numberOfSamples, indexOfDynamicSection);

            var newGroupSequence = GetNewGroupSequence(userLayoutType.GroupSequence.Items, sampleCountInEachSection, numberOfSections, indexOfDynamicSection, indexOfLastSection, indexOfFirstSection);

            // ElementAtOrDefault returns null for an index outside the sections, and that skips
            // the group renumbering.
            var dynamicSection = userLayoutType.GroupSequence.Items.ElementAtOrDefault(indexOfDynamicSection);
            if (dynamicSection != null)
            {
                var dynamicTypes = GetDynamicSampleTypes(dynamicSection);
                // Runs only after the whole sequence is built, because it tracks each type's
                // highest group across all sections in order.
                EndLayoutFixer(ref newGroupSequence, userLayoutType.SampleTypes, dynamicTypes);
            }

            var layoutPositions = CreateSingleLayoutLightList(userLayoutType, newGroupSequence, sizeOfDimensions, numberOfSamples);
            userLayoutType.SingleLayoutLight.LayoutPositions = layoutPositions.ToArray();
        }

        /// <summary>
        /// Returns the distinct TypeIds of the dynamic section in first-seen order; only these
        /// types are renumbered by EndLayoutFixer.
        /// </summary>
        private static List<int> GetDynamicSampleTypes(SampleGroupSequence sequence)
        {
            var dynamicTypes = new List<int>();

            foreach (var sample in sequence.Sample)
            {
                if(!dynamicTypes.Contains(sample.TypeId))
                    dynamicTypes.Add(sample.TypeId);
            }

            return dynamicTypes;
        }

        /// <summary>
        /// Closes gaps left by trimming and repeating. For each dynamic type other than UnusedType,
        /// it walks the new sequence keeping the highest group seen so far, starting at 0, and
        /// rewrites any group more than one above it to that value + 1. Groups 1, 2, 5 become 1, 2,
        /// 3, while a group at or below the running value is left alone. The list's objects are
        /// changed in place. Duplicate type ids make the dictionary Add throw ArgumentException.
        /// </summary>
        private static void EndLayoutFixer(ref List<SampleGroupSequenceSample> newGroupSequence, SampleType[] sampleTypes, List<int> dynamicSampleTypes )
        {
            var eachSampleTypeMaximumGroupDictionary = new Dictionary<int, int>();
            foreach (var sampleType in sampleTypes)
            {
                eachSampleTypeMaximumGroupDictionary.Add(sampleType.Id, 0);
            }

            foreach (var newSample in newGroupSequence)
            {
                // Every TypeId is present as a key because RackLayoutValidation already checked
                // each one against SampleTypes.
                int tmpType = eachSampleTypeMaximumGroupDictionary[newSample.TypeId];
                if (dynamicSampleTypes.Contains(newSample.TypeId) && newSample.TypeId != Data.Layout.LayoutDetails.UnusedType && newSample.Group >= tmpType)
                {
                    if (newSample.Group - tmpType == 1)
                    {
                        eachSampleTypeMaximumGroupDictionary[newSample.TypeId]++;
                    }
                    else if (newSample.Group - tmpType > 1)
                    {
                        eachSampleTypeMaximumGroupDictionary[newSample.TypeId]++;
                        newSample.Group = eachSampleTypeMaximumGroupDictionary[newSample.TypeId];
                    }
                }
            }
        }

        /// <summary>
        /// Gives the fill order: first section, then last section, then the remaining non-dynamic
        /// ones ascending, then the dynamic section. With 4 sections and the dynamic one at 2 the
        /// order is 0, 3, 1, 2. With it at 0 the order is 3, 1, 2, 0. With -1 and 3 sections it is
        /// 2, 0, 1.
        /// </summary>
        private static List<int> GetSortedSectionIndexes(int indexOfDynamicSection, int indexOfFirstSection, int indexOfLastSection, int numberOfSections)
        {
            var sectionIndexes = new List<int>();
            int i = 0;

            if (indexOfDynamicSection != indexOfFirstSection && indexOfDynamicSection != -1)
                sectionIndexes.Add(indexOfFirstSection);

            if (indexOfDynamicSection != indexOfLastSection && indexOfFirstSection != indexOfLastSection)
                sectionIndexes.Add(indexOfLastSection);

            // Skips indexes already placed and the dynamic one, which is appended last so it
            // receives only what the others leave.
            while (i < numberOfSections)
            {
                if (!sectionIndexes.Contains(i) && indexOfDynamicSection != i)
                {
                    sectionIndexes.Add(i);
                }

                i++;
            }

            if (indexOfDynamicSection != -1)
                sectionIndexes.Add(indexOfDynamicSection);
            return sectionIndexes;
        }

        /// <summary>
        /// Returns a count per section, indexed by original position. Sections are visited in fill
        /// order: each takes its full replicate total while the budget lasts, the first one that
        /// doesn't fit takes the remainder, and later ones get 0. Anything left after that goes to
        /// the dynamic section. With totals 3, 2 (dynamic), 4 and order 0, 2, 1, 20 samples give 3,
        /// 13, 4, and 5 samples give 3, 0, 2.
        /// </summary>
        private static List<int> CalculateNumberOfSamplesInEachSection(List<int> sortedIndexSections, SampleGroupSequence[] sampleGroupSequenceArray, int numberOfSections, int numberOfSamples, int indexOfDynamicSection)
        {
            int tempNumberOfSamples = numberOfSamples;

            var sampleCountInEachSection = Enumerable.Repeat(0, numberOfSections).ToList();
            for (int i = 0; i < numberOfSections && tempNumberOfSamples > 0; i++)      //NOTE : we always go from beginning, fix the size of other sections and then fill dynamic section
            {
                int totalNumberOfSamples = sampleGroupSequenceArray[sortedIndexSections[i]].Sample.Sum(t => t.Replicates);
                if (tempNumberOfSamples >= totalNumberOfSamples)
                {
                    sampleCountInEachSection[sortedIndexSections[i]] = totalNumberOfSamples;
                    tempNumberOfSamples -= totalNumberOfSamples;
                }
                else
                {
                    sampleCountInEachSection[sortedIndexSections[i]] = tempNumberOfSamples;
                    tempNumberOfSamples = 0;
                    break;
                }
            }

            // Non-zero only when the request exceeds every section's total, which
            // CreateFixedLayout rules out unless a dynamic section exists.
            if (tempNumberOfSamples != 0)
                sampleCountInEachSection[indexOfDynamicSection] += tempNumberOfSamples;

            return sampleCountInEachSection;
        }

        /// <summary>
        /// Walks the sections in their original order so the positions follow the layout, and
        /// chooses a copier for each. The dynamic check comes first, so a dynamic first or last
        /// section is repeated rather than trimmed. With a single non-dynamic section, the
        /// first-section copier wins. Each copier advances sectionIndex itself, which is why every
        /// branch continues.
        /// </summary>
        private static List<SampleGroupSequenceSample> GetNewGroupSequence(SampleGroupSequence[] sampleGroupSequenceArray, List<int> sampleCountInEachSection, int numberOfSections, int indexOfDynamicSection, int indexOfLastSection, int indexOfFirstSection)
        {
            int sectionIndex = 0;
            List<SampleGroupSequenceSample> sampleGroupSequenceSamples = new List<SampleGroupSequenceSample>();

            while (sectionIndex < numberOfSections)
            {
                if (sectionIndex == indexOfDynamicSection)
                {
                    GetDynamicSectionNewGroupSequence(sampleGroupSequenceArray, sampleCountInEachSection, ref sectionIndex, sampleGroupSequenceSamples);
                    continue;
                }
                if (sectionIndex == indexOfFirstSection)
                {
                    GetSectionGroupSequence(sampleGroupSequenceArray, sampleCountInEachSection, ref sectionIndex, sampleGroupSequenceSamples);
                    continue;
                }
                if (sectionIndex == indexOfLastSection)
                {
                    GetLastSectionGroupSequence(sampleGroupSequenceArray, sampleCountInEachSection, ref sectionIndex, sampleGroupSequenceSamples);
                    continue;
                }

                GetSectionGroupSequence(sampleGroupSequenceArray, sampleCountInEachSection, ref sectionIndex, sampleGroupSequenceSamples);
            }

            return sampleGroupSequenceSamples;
        }

        /// <summary>
        /// Copies samples from the start of the section until its allotted count is reached,
        /// cutting the last copy's replicates to fit: replicates 2, 2, 2 with a count of 3 give 2
        /// and 1. A count of 0 copies nothing, and if the section runs out first, fewer than the
        /// count are copied.
        /// </summary>
        private static void GetSectionGroupSequence(SampleGroupSequence[] sampleGroupSequenceArray, List<int> sampleCountInEachSection, ref int sectionIndex, List<SampleGroupSequenceSample> sampleGroupSequenceSamples)
        {
            int numberOfSamplesWithReplicates = 0;
            int groupSequenceIndex = 0;
            int countOfDynamicSection = 0;
            int add = 1;
            List<SampleGroupSequenceSample> copySamplesList = new List<SampleGroupSequenceSample>();
            while (groupSequenceIndex < sampleGroupSequenceArray[sectionIndex].Sample.Length && numberOfSamplesWithReplicates != sampleCountInEachSection[sectionIndex])
            {
                GetOneSampleForNewGroupSequence(sampleGroupSequenceArray, sampleCountInEachSection, sectionIndex, ref groupSequenceIndex, copySamplesList, add, false, ref numberOfSamplesWithReplicates, ref countOfDynamicSection);
            }

            sampleGroupSequenceSamples.AddRange(copySamplesList);
            sectionIndex++;
        }

        /// <summary>
        /// Trims from the section's start instead: it copies from the final sample backwards, then
        /// adds the copies in reverse to keep their order. Replicates 2, 2, 2 with a count of 3
        /// keep the second sample with 1 and the third with 2.
        /// </summary>
        private static void GetLastSectionGroupSequence(SampleGroupSequence[] sampleGroupSequenceArray, List<int> sampleCountInEachSection, ref int sectionIndex, List<SampleGroupSequenceSample> sampleGroupSequenceSamples)
        {
            int numberOfSamplesWithReplicates = 0;
            int countOfDynamicSection = 0;
            int groupSequenceIndex = sampleGroupSequenceArray[sectionIndex].Sample.Length - 1;
            List<SampleGroupSequenceSample> copySamplesList = new List<SampleGroupSequenceSample>();
            int add = -1;
            while (groupSequenceIndex >= 0 && numberOfSamplesWithReplicates != sampleCountInEachSection[sectionIndex])
            {
                GetOneSampleForNewGroupSequence(sampleGroupSequenceArray, sampleCountInEachSection, sectionIndex, ref groupSequenceIndex, copySamplesList, add, false, ref numberOfSamplesWithReplicates, ref countOfDynamicSection);

            }

            for (int i = copySamplesList.Count -1; i >=0; i--)
            {
                sampleGroupSequenceSamples.Add(copySamplesList[i]);
            }

            sectionIndex++;
        }

        /// <summary>
        /// Repeats the section's samples as often as its count needs. There is no end-of-array
        /// bound because GetOneSampleForNewGroupSequence wraps the index to 0 and counts each full
        /// pass. Group spans per type are computed once so that each pass can shift groups past the
        /// previous one.
        /// </summary>
        private static void GetDynamicSectionNewGroupSequence(SampleGroupSequence[] sampleGroupSequenceArray, List<int> sampleCountInEachSection, ref int sectionIndex, List<SampleGroupSequenceSample> sampleGroupSequenceSamples)
        {
            int numberOfSamplesWithReplicates = 0;
            int countOfDynamicSection = 0;
            int groupSequenceIndex = 0;
            int add = 1;
            List<SampleGroupSequenceSample> copySamplesList = new List<SampleGroupSequenceSample>();
            var dynamicTypesDictionary = GetGroupTypesCountInSection(sampleGroupSequenceArray[sectionIndex].Sample);
            while (numberOfSamplesWithReplicates != sampleCountInEachSection[sectionIndex])
            {
                GetOneSampleForNewGroupSequence(sampleGroupSequenceArray, sampleCountInEachSection, sectionIndex, ref groupSequenceIndex, copySamplesList, add, true, ref numberOfSamplesWithReplicates, ref countOfDynamicSection, dynamicTypesDictionary);
            }

            sampleGroupSequenceSamples.AddRange(copySamplesList);
            sectionIndex++;
        }

        /// <summary>
        /// Appends a new copy of the sample at sampleListIndex, taking its replicates or only what
        /// is left of the section's count. In dynamic mode it adds the pass offset to the group. It
        /// then moves the index by add (+1 or −1); in dynamic mode the index wraps to 0 after the
        /// last sample and countOfDynamicSection grows by one.
        /// </summary>
        private static void GetOneSampleForNewGroupSequence(SampleGroupSequence[] sampleGroupSequenceArray, List<int> sampleCountInEachSection, int sectionIndex, ref int sampleListIndex, List<SampleGroupSequenceSample> copySamplesList, int add, bool isDynamic, ref int numberOfSamplesWithReplicates, ref int countOfDynamicSection, Dictionary<int, int> dynamicTypesDictionary = null)
        {
            int replicates = sampleGroupSequenceArray[sectionIndex].Sample[sampleListIndex].Replicates;
            if (replicates + numberOfSamplesWithReplicates <= sampleCountInEachSection[sectionIndex])
            {
                numberOfSamplesWithReplicates += replicates;
            }
            else
            {
                replicates = sampleCountInEachSection[sectionIndex] - numberOfSamplesWithReplicates;
                numberOfSamplesWithReplicates += replicates;
            }

            var typeId = sampleGroupSequenceArray[sectionIndex].Sample[sampleListIndex].TypeId;
            // The offset is passes completed × the type's group span, and 0 outside dynamic mode.
            // A type using groups 1 and 2 gets 1, 2 on the first pass and 3, 4 on the second.
            var groupIncreaser = isDynamic && dynamicTypesDictionary != null && dynamicTypesDictionary.ContainsKey(typeId) ? countOfDynamicSection * dynamicTypesDictionary[typeId] : 0;
            copySamplesList.Add(new SampleGroupSequenceSample
            {
                TypeId = typeId,
                Replicates = replicates,
                Group = sampleGroupSequenceArray[sectionIndex].Sample[sampleListIndex].Group + groupIncreaser
            });

            sampleListIndex += add;

            if (isDynamic)
            {
                if (sampleGroupSequenceArray[sectionIndex].Sample.Length <= sampleListIndex)
                {
                    sampleListIndex = 0;
                    countOfDynamicSection++;
                }
            }
        }

        /// <summary>
        /// Maps each TypeId in the section to the width of its group range, max − min + 1: groups
        /// 1, 3, 2 give 3, and a single group gives 1.
        /// </summary>
        private static Dictionary<int, int> GetGroupTypesCountInSection(SampleGroupSequenceSample[] samples)
        {
            Dictionary<int, List<int>> groupsPerType = new Dictionary<int, List<int>>();

            foreach (var sample in samples)
            {
                if (groupsPerType.ContainsKey(sample.TypeId))
                {
                    groupsPerType[sample.TypeId].Add(sample.Group);
                }
                else
                {
                    groupsPerType.Add(sample.TypeId, new List<int>(new int[]{sample.Group}));
                }
            }

            var groupCount = new Dictionary<int, int>();
            foreach (var key in groupsPerType.Keys)
            {
                groupCount.Add(key, groupsPerType[key].Max() - groupsPerType[key].Min() + 1);
            }

            return groupCount;
        }

        /// <summary>
        /// Expands each sequence entry into one position per replicate, with Ids counting up from 1
        /// in sequence order.
        /// </summary>
        private static List<UserLayoutTypeSingleLayoutLightLayoutPos> CreateSingleLayoutLightList(UserLayoutType userLayoutType, List<SampleGroupSequenceSample> newGroupSequence, int dimensionSize, int numberOfSamples)
        {
            int i = 0;
            int positonId = 1;
            List<UserLayoutTypeSingleLayoutLightLayoutPos> layoutPositions = new List<UserLayoutTypeSingleLayoutLightLayoutPos>();

            for (; i < newGroupSequence.Count; i++)
            {
                for (int j = 0; j < newGroupSequence[i].Replicates; j ++)
                {
                    layoutPositions.Add(new UserLayoutTypeSingleLayoutLightLayoutPos()
                    {
                        Id = positonId,
                        TypeId = newGroupSequence[i].TypeId,
                        Group = newGroupSequence[i].Group,
                    });
                    positonId++;
                }
            }

            // Pads the grid with group-0 positions of the type named Unused: 10 samples in 12
            // positions add Ids 11 and 12. When padding is needed and no type has that name, First
            // throws InvalidOperationException.
            int numberOfEmptySamples = dimensionSize - numberOfSamples;
            for (int k = 0; k < numberOfEmptySamples; k ++)
            {
                layoutPositions.Add(new UserLayoutTypeSingleLayoutLightLayoutPos()
                {
                    Group = 0,
                    Id = positonId,
                    TypeId = userLayoutType.SampleTypes.First(x => x.Name == "Unused").Id
                });
                positonId++;
            }

            return layoutPositions;
        }

        /// <summary>
        /// Both the TypeSpecified flag and the Rack value must hold; an unspecified Type fails even
        /// if its value is Rack.
        /// </summary>
        private static bool IsRackType(UserLayoutType userLayoutType)
        {
            return userLayoutType.TypeSpecified && userLayoutType.Type == LayoutType.Rack;
        }

        /// <summary>
        /// Returns false at the first sample, in any section, whose TypeId is not among the
        /// SampleTypes ids.
        /// </summary>
        private static bool CheckIfAllSampleTypesExists(UserLayoutType userLayoutType) 
        {
            var types = new List<int>();

            foreach (var sampleType in userLayoutType.SampleTypes)
            {
                types.Add(sampleType.Id);
            }

            foreach (var sampleGroupSequence in userLayoutType.GroupSequence.Items)
            {
                foreach (var sample in sampleGroupSequence.Sample)
                {
                    if (!types.Contains(sample.TypeId))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks only the stored Width, not Height or a rackSize passed to SequenceRackLayout.
        /// </summary>
        private static bool IsVialNumberIsMoreThanZero(UserLayoutType userLayoutType)
        {
            return userLayoutType.LayoutDimensions.Width > 0;
        }

        /// <summary>
        /// Collects every group number per sample type in layout order, noting which types occur in
        /// a dynamic section, then checks each used type. No group may be 0, the first must be 1,
        /// and neighbours may differ by at most 1. Fixed types are sorted first, so 3, 1, 2 passes
        /// and 1, 3 fails. Dynamic types keep layout order, so 1, 2, 1, 2 passes but 2, 1 fails.
        /// </summary>
        private static void StartLayoutValidation(this UserLayoutType userLayoutType)
        {
            var dynamicTypes = new List<int>();
            // ToDictionary throws ArgumentException on duplicate type ids. Types with no samples
            // keep an empty list and are skipped below.
            var sampleTypeDictionary = userLayoutType.SampleTypes.ToDictionary(x => x.Id, x => new List<int>());
            for (int i = 0; i < userLayoutType.GroupSequence.Items.Length; i++)
            {
                foreach (var sample in userLayoutType.GroupSequence.Items[i].Sample)
                {
                    sampleTypeDictionary[sample.TypeId].Add(sample.Group);

                    if (userLayoutType.GroupSequence.ItemsElementName[i] == ItemsChoiceType.DynamicSample && !dynamicTypes.Contains(sample.TypeId))
                        dynamicTypes.Add(sample.TypeId);
                }
            }

            foreach (var key in sampleTypeDictionary.Keys)
            {
                if (sampleTypeDictionary[key].Count == 0)
                    continue;

                if(sampleTypeDictionary[key].Contains(0))
                    throw new InvalidRackException("Group index can not be 0", InvalidRackExceptionConstruction.ZeroGroupNumber);

                if(!dynamicTypes.Contains(key))
                    sampleTypeDictionary[key].Sort();

                int prevNum = sampleTypeDictionary[key][0];
                if(prevNum != 1)
                    throw new InvalidRackException("Groups must be contiguous", InvalidRackExceptionConstruction.GroupsNotContiguous);
                for (int j = 1; j < sampleTypeDictionary[key].Count; j++)
                {
                    if (Math.Abs(sampleTypeDictionary[key][j] - prevNum) > 1)
                        throw new InvalidRackException("Groups must be contiguous", InvalidRackExceptionConstruction.GroupsNotContiguous);

                    prevNum = sampleTypeDictionary[key][j];
                }
            }
        }

        private static void RackLayoutValidation(this UserLayoutType userLayoutType)
        {
            if(!CheckIfAllSampleTypesExists(userLayoutType))
                throw new InvalidRackException("Type Id does not Exists in Sample types", InvalidRackExceptionConstruction.WrongSampleType);

            if (!IsVialNumberIsMoreThanZero(userLayoutType))
                throw new InvalidRackException("Number of Vials are less than zero", InvalidRackExceptionConstruction.VialsCountLessThanZero);
        }

        /// <summary>
        /// Checks run from the outer object inward, so each later check can dereference what an
        /// earlier one proved non-null. The final length check keeps ItemsElementName[i] paired
        /// with Items[i], which StartLayoutValidation and the section index logic rely on.
        /// </summary>
        private static void LayoutValidation(this UserLayoutType userLayoutType)
        {
            if (userLayoutType.LayoutDimensions == null)
                throw new InvalidLayoutException("Dimension is not specified", InvalidLayoutExceptionConstruction.NullDimension);

            if (userLayoutType.SampleTypes == null)
                throw new InvalidLayoutException("SampleTypes are not specified", InvalidLayoutExceptionConstruction.NullSampleTypes);

            if (userLayoutType.GroupSequence == null)
                throw new InvalidLayoutException("GroupSequence is not specified", InvalidLayoutExceptionConstruction.NullGroupSequence);

            if (userLayoutType.GroupSequence.Items == null)
                throw new InvalidLayoutException("GroupSequence Items are not specified", InvalidLayoutExceptionConstruction.NullGroupSequenceItems);

            if (userLayoutType.GroupSequence.ItemsElementName == null)
                throw new InvalidLayoutException("GroupSequence Type Items are not specified", InvalidLayoutExceptionConstruction.NullGroupSequenceTypeItems);

            if (userLayoutType.GroupSequence.Items.Length != userLayoutType.GroupSequence.ItemsElementName.Length)
                throw new InvalidLayoutException("GroupSequence Type Items and Items has different Length", InvalidLayoutExceptionConstruction.DifferentLengthItemsAndTypeItems);
        }
    }
}
