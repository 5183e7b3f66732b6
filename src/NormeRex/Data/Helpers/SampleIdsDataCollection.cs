/*
 * Splits a flat list of sample names across containers and sample-id types, then checks whether
 * those names differ from the pattern of type name plus running number. The constructor walks
 * containers in order and, inside each, the types parsed from the assay's sampleIdTypes, giving
 * each pair as many names as it has distinct position groups. The result is held as SampleIdsData
 * entries, and any name off the pattern sets ContainsCustomData. GetSampleIdData then looks up the
 * names for one container and type.
 */
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Helpers
{
    /// <summary>
    /// Contains all Sample Ids data per sample type and container
    /// </summary>
    public class SampleIdsDataCollection
    {
        /// <summary>
        /// Entries in container-then-type order; the mismatch check relies on this order for its
        /// running numbers.
        /// </summary>
        private readonly List<SampleIdsData> _sampleIdsList;
        /// <summary>
        /// Set only in the constructor; stays false when there is no assay, no sampleIdTypes or no
        /// names.
        /// </summary>
        private readonly bool _dataMismatch;

        public SampleIdsDataCollection(assay assay, int containersCount, Layout.LayoutDetails.Layout layout, List<string> unknownSampleNames)
        {
            _sampleIdsList = new List<SampleIdsData>();
            if (assay != null && assay.sampleIdTypes != null)
            {
                if (unknownSampleNames.Any())
                {
                    // Position of the next unused name; it carries over between containers, so
                    // names run on from one container to the next.
                    int startIndex = 0;
                    for (int containerIndex = 0; containerIndex < containersCount; containerIndex++) // for each container 
                    {
                        // An empty CSV yields the single type 5.
                        var sampleIdTypes = CsvFormatter.ReadCsvToInts(assay.sampleIdTypes).DefaultIfEmpty(5);
                        foreach (int sampleIdType in sampleIdTypes) // for each type
                        {
                            // Get the amount of samples for this type in this container
                            int unknownSamplesInType = layout.GetCorrespondingContainer(containerIndex).Positions.Where(p => p.TypeId == sampleIdType).Select(s => s.Group).Distinct().Count();
                                                                                                                             
                            // Once names run out, later pairs still get an entry, with an empty
                            // array, so lookups return empty rather than null.
                            if (startIndex >= unknownSampleNames.Count) // all unknown sample names have been used
                            {
                                InsertIntoSampleIdList(containerIndex, sampleIdType, new string[] { });
                            }
                            else if (unknownSamplesInType + startIndex > unknownSampleNames.Count)
                            {
                                // Too few names remain, so this pair takes all of them and
                                // startIndex reaches the list's end.
                                var tempIdArray = unknownSampleNames.Skip(startIndex);
                                InsertIntoSampleIdList(containerIndex, sampleIdType, tempIdArray.ToArray());
                                startIndex += tempIdArray.Count();
                            }
                            else
                            {
                                InsertIntoSampleIdList(containerIndex, sampleIdType, unknownSampleNames.GetRange(startIndex, unknownSamplesInType).ToArray());
                                startIndex += unknownSamplesInType;
                            }
                        }
                    }
                    // Stops at the first mismatch; later entries are not checked.
                    for (int i = 0; i < _sampleIdsList.Count; i++)
                    {
                        if (_dataMismatch)
                        {
                            break;
                        }
                        var sampleIds = _sampleIdsList[i];
                        // First throws if the layout has no sample type with this id.
                        string typeName = layout.SampleTypes.First(t  => t.Id == sampleIds.SampleType).Name;
                        // Names of this type in earlier entries, so numbering continues across
                        // containers.
                        int sum = _sampleIdsList.Take(i).Where(b => b.SampleType == sampleIds.SampleType).Sum(j => j.SampleIDs.Length);
                        for (int j = 0; j < sampleIds.SampleIDs.Length; j++)
                        {
                            // For a type named S with two groups in each of two containers, the
                            // expected names are S1, S2 and then S3, S4; for type 2 the number
                            // restarts per entry, giving S1, S2 and S1, S2.
                            int count = sampleIds.SampleType == 2 ? j + 1 : sum + j + 1;
                            if (sampleIds.SampleIDs[j] != $"{typeName}{count}")
                            {
                                _dataMismatch = true;
                                break;
                            }
                        }
                    }
                }

            }
        }

        public bool ContainsCustomData
        {
            get { return _dataMismatch; }
        }

        private void InsertIntoSampleIdList(int container, int type, string[] ids)
        {
            _sampleIdsList.Add(new SampleIdsData(container, type, ids));
        }

        /// <summary>
        /// Returns null when no entry matches the container and type.
        /// </summary>
        public string[] GetSampleIdData(int containerIndex, int sampleType)
        {
            var sampleIdData = _sampleIdsList.FirstOrDefault(b => b.SampleType == sampleType && b.Container == containerIndex);
            return sampleIdData?.SampleIDs;
        }
    }

    /// <summary>
    /// One container-and-type pair with the names assigned to it.
    /// </summary>
    public class SampleIdsData
    {
        private int _container;
        private int _sampleType;
        private string[] _sampleIds;

        public SampleIdsData(int container, int sampleType, string[] sampleIDs)
        {
            Container = container;
            SampleType = sampleType;
            SampleIDs = sampleIDs;
        }

        public int Container { get => _container; set => _container = value; }
        public int SampleType { get => _sampleType; set => _sampleType = value; }
        public string[] SampleIDs { get => _sampleIds; set => _sampleIds = value; }
    }
}
