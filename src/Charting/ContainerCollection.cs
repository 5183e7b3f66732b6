/*
 * Mirrors the container IDs of an IContainerSelector as a list of named ContainerProperties with
 * an include flag, and writes edits back to the selector. The constructor and Refresh rebuild the
 * list from the source's IDs and its stored subset string, and raise CollectionChanged after a
 * refill. RaiseDataChanged sends the values and a subset string back through SelectContainers.
 * Subset strings hold 1-based container positions, so reading and writing use the same numbering.
 */
using NormeRex.Data;
using NormeRex.Desktop.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Charting
{
    class ContainerCollection : IContainerCollection
    {
        private readonly IContainerSelector source;
        private readonly List<ContainerProperties> containers = new List<ContainerProperties>();

        public ContainerCollection(IContainerSelector source)
        {
            // The check runs before Initialize, which reads from Source straight away.
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            Initialize();
        }

        private IContainerSelector Source
        {
            get { return source; }
        }

        private SupportedMeasurements SupportedMeasurements
        {
            get { return Source.SupportedMeasurements; }
        }

        private bool HasData
        {
            // Needs both measurement info and at least one container ID; a null ID list counts as
            // having none.
            get { return (SupportedMeasurements != null && Source.ContainerIDs?.Any() == true); }
        }

        public IReadOnlyList<ContainerProperties> Containers
        {
            get { return containers; }
        }

        public event Action CollectionChanged;

        private void OnCollectionChanged()
        {
            CollectionChanged?.Invoke();
        }

        public void Refresh()
        {
            Initialize();
        }

        private void Initialize()
        {
            // The list is cleared first, so without data it ends up empty and CollectionChanged is
            // not raised.
            containers.Clear();
            if (HasData)
            {
                int[] includedIndices = string.IsNullOrEmpty(Source.ContainerSubset) ? IntArrayHolder.Values : CsvFormatter.ReadCsvToInts(Source.ContainerSubset, CultureInfoHolder.Culture);

                containers.AddRange(GetContainerProperties(includedIndices));
                OnCollectionChanged();
            }
        }

        private IEnumerable<ContainerProperties> GetContainerProperties(int[] includedIndices)
        {
            string containerName = GetContainerName();

            // Positions start at 1 to match the subset string, so the third ID is named "<name> 3"
            // and is included when the subset lists 3.
            int count = 1;
            foreach (string values in Source.ContainerIDs)
            {
                string value = values;
                string name = string.Format("{0} {1}", containerName, count);

                ContainerProperties containerProperties;
                // A null ID falls back to the display name as its value, and a null index array
                // includes every container.
                yield return containerProperties = new ContainerProperties()
                {
                    Name = name,
                    Value = value ?? name,
                    IsIncluded = includedIndices == null || includedIndices.Contains(count)
                };
                count++;
            }
        }

        private string GetContainerName()
        {
            return ContainerNamingHelper.GetContainerName(SupportedMeasurements.UsePlexContainers, SupportedMeasurements.IsRack);
        }

        public void RaiseDataChanged()
        {
            Source.SelectContainers(
              Containers.Select(cv => cv.Value).ToArray(),
              GetContainerSubset());
        }

        private string GetContainerSubset()
        {
            // When every container is included, null is stored, and Initialize then takes its
            // empty-subset branch.
            if (Containers.All(c => c.IsIncluded == true))
                return null;

            // Each included container gives its 1-based position, so with three containers and the
            // second excluded, positions 1 and 3 are written.
            return CsvFormatter.ConvertToCsv(Containers.SelectMany((c, index) => c.IsIncluded ? new int[] { index + 1 } : Array.Empty<int>()), CultureInfoHolder.Culture);
        }
    }
}
