/*
 * Builds derived views of processor data: containers narrowed to the active indices, measurements
 * rebuilt from the current matrix definitions, and display names for containers.
 */
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;

namespace NormeRex.PlugIns
{
    public static class ProcessorDataExtensions
    {
        public static Containers<double> GetCalculatedContainers(this IProcessorData data)
        {
            // Containers come out in the order of ActiveContainerIndices, so indices [2, 0] yield
            // container 2 and then container 0; all matrix names are kept.
            return new Containers<double>(
                    data.ActiveContainerIndices.Select(i => data.Containers[i]),
                    data.Containers.NamesOfMatrices);
        }

        public static SupportedMeasurements GetCalculatedMeasurements(this IProcessorData data)
        {
            return new SupportedMeasurements(data.MatricesInfo
                    .Select(mi => mi.GetDefinition())
                    .ToArray(),
                data.Measurements.Width,
                data.Measurements.Height,
                data.Measurements.UsePlexContainers,
                data.Measurements.IsRack);
        }

        public static string GetContainerName(this IProcessorData data, int zContainerIndex)
        {
            // A null names array makes the comparison false and falls back to a generated
            // one-based name, so index 0 gives the helper's label followed by " 1".
            return data.ContainerIDsNames?.Length > zContainerIndex
                ? data.ContainerIDsNames[zContainerIndex].Name
                : $"{ContainerNamingHelper.GetContainerName(data.Measurements.UsePlexContainers, data.Measurements.IsRack)} {zContainerIndex + 1}";
        }
    }
}
