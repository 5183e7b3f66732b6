/*
 * Builds display names for import targets, either from the container naming helper or by appending
 * an index to a base name.
 */
using NormeRex.Data;

namespace NormeRex.Desktop.DataImport
{
    public static class ImportTargetNaming
    {
        public const string FieldDataTargetNameBase = "Field Data";

        /// <summary>
        /// Forwards the measurements' UsePlexContainers flag to the bool overload.
        /// </summary>
        public static string GetContainerIDsTargetName(SupportedMeasurements measurements) => GetContainerIDsTargetName(measurements.UsePlexContainers);

        public static string GetContainerIDsTargetName(bool usePlexContainers) => ContainerNamingHelper.GetContainerIDsImportTargetName(usePlexContainers);

        public static string GetFieldDataImportTargetNameFor(string fieldDataIndex) => CreateIndexed(FieldDataTargetNameBase, fieldDataIndex);

        /// <summary>
        /// Joins base and index with one space; for example, index "2" with the field data base
        /// gives "Field Data 2".
        /// </summary>
        public static string CreateIndexed(string nameBase, string index) => $"{nameBase} {index}";
    }
}
