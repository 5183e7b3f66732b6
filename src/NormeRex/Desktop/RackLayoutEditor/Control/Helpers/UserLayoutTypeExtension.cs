/*
 * Converts between a UserLayoutType and a flat list of SampleViewModel rows. Writing splits the
 * list into runs of consecutive samples sharing the same IsFixed value; each run becomes one
 * SampleGroupSequence, and the ItemsElementName entry at the same index marks it Sample when fixed
 * or DynamicSample otherwise. Reading walks the runs in order and flattens them back, recovering
 * IsFixed from the element name and resolving each sample's type by Id against the layout's
 * SampleTypes. Items and ItemsElementName are parallel arrays, so both methods rely on them having
 * matching lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Desktop.RackLayoutEditor.Control.ViewModels;

namespace NormeRex.Desktop.RackLayoutEditor.Control.Helpers
{
    internal static class UserLayoutTypeExtension
    {
        public static void MakeUserLayoutTypeFromSampleList(this UserLayoutType userLayout, 
                                                            List<SampleViewModel> sampleList)
        {
            // The sequence is replaced before the empty check, so an empty list still clears any
            // previous groups and leaves Items null.
            userLayout.GroupSequence = new UserLayoutTypeGroupSequence();
            if (sampleList.Count == 0) return;

            // First pass counts the runs. Example: fixed, fixed, dynamic, fixed gives counts [2,
            // 1, 1] and flags [true, false, true].
            var isFixed = sampleList.First().IsFixed;
            var groupSequenceCount = 1; 
            var groupSequenceSampleCount = new List<int>() { 0 };
            var groupSequenceIsFixed = new List<bool> { isFixed };
            
            foreach (var sample in sampleList)
            {
                if (sample.IsFixed != isFixed)
                {
                    groupSequenceCount++;
                    isFixed = sample.IsFixed;
                    
                    groupSequenceSampleCount.Add(0);
                    groupSequenceIsFixed.Add(isFixed);
                }
                // Adds the sample to the current run, which is always the last one opened.
                groupSequenceSampleCount[groupSequenceCount - 1]++;
            }

            // Second pass fills both arrays at the same index, so entry i of ItemsElementName
            // describes run i of Items.
            userLayout.GroupSequence.Items = new SampleGroupSequence[groupSequenceCount];
            userLayout.GroupSequence.ItemsElementName = new ItemsChoiceType[groupSequenceCount];
            // Offset in sampleList of the current run's first sample; with counts [2, 1, 1] it
            // takes the values 0, 2 and 3.
            var startSampleListIndex = 0;
            for (var groupSequenceIndex = 0; groupSequenceIndex < groupSequenceCount; groupSequenceIndex++)
            {
                userLayout.GroupSequence.ItemsElementName[groupSequenceIndex] =
                    groupSequenceIsFixed[groupSequenceIndex] ? ItemsChoiceType.Sample : ItemsChoiceType.DynamicSample;

                userLayout.GroupSequence.Items[groupSequenceIndex] = new SampleGroupSequence
                {
                    Sample = new SampleGroupSequenceSample[groupSequenceSampleCount[groupSequenceIndex]]
                };

                for (int sampleIndex = 0; sampleIndex < groupSequenceSampleCount[groupSequenceIndex]; sampleIndex++)
                {
                    // Only Group, Type.Id and Replicates are written, and IsFixed survives only
                    // through the run's element name; each sample must have a non-null Type.
                    userLayout.GroupSequence.Items[groupSequenceIndex].Sample[sampleIndex] =
                        new SampleGroupSequenceSample
                        {
                            Group = sampleList[sampleIndex + startSampleListIndex].Group,
                            TypeId = sampleList[sampleIndex + startSampleListIndex].Type.Id,
                            Replicates = sampleList[sampleIndex + startSampleListIndex].Replicates
                        };
                }
                startSampleListIndex += groupSequenceSampleCount[groupSequenceIndex];
            }
        }

        /// <summary>
        /// Rebuilds the sample list in run order; SampleTypes and GroupSequence must be non-null,
        /// while a null Items array yields an empty list.
        /// </summary>
        public static List<SampleViewModel> MakeSampleListFromUserLayoutType(this UserLayoutType userLayout)
        {
            var sampleTypes = new List<SampleTypeViewModel>();
            // Each SampleType is wrapped once, so samples with the same TypeId share one view
            // model instance.
            foreach (SampleType sampleType in userLayout.SampleTypes)
                sampleTypes.Add(new SampleTypeViewModel(sampleType));

            var samples = new List<SampleViewModel>();

            if (userLayout.GroupSequence.Items != null)
            {
                for (int sampleGroupSequenceIndex = 0;
                     sampleGroupSequenceIndex < userLayout.GroupSequence.Items.Length;
                     sampleGroupSequenceIndex++)
                {
                    foreach (SampleGroupSequenceSample sample in
                        userLayout.GroupSequence.Items[sampleGroupSequenceIndex].Sample)
                    {
                        // IsFixed is true only for runs named Sample; Type stays null when no
                        // SampleType has a matching Id.
                        samples.Add(new SampleViewModel
                        {
                            Group = sample.Group,
                            IsFixed =
                                userLayout.GroupSequence.ItemsElementName[sampleGroupSequenceIndex] ==
                                ItemsChoiceType.Sample,
                            Type = sampleTypes.FirstOrDefault(x => x.Id == sample.TypeId),
                            Replicates = sample.Replicates
                        });
                    }
                }
            }
            return samples;
        }
    }
}
