using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.DataImport;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Desktop.Analysis.Helpers
{
    /// <summary>
    /// Provides extension methods for the <see cref="IImportTarget"/>.
    /// </summary>
    public static class ImportTargetExtensions
    {
        /// <summary>
        /// Loads the import config based on the target name from one of the given <paramref name="importConfigFilePaths"/>.
        /// </summary>
        public static Import LoadImportConfig(this IImportTarget target, IEnumerable<string> importConfigFilePaths)
        {
            // Forwards the target's own name, so a selectable target is looked up by its own name
            // here, not by the combined name from GetDataImportTargetName.
            return LoadImportConfig(target.ImportTargetName, importConfigFilePaths);
        }

        /// <summary>
        /// Loads the import config from one of the given <paramref name="importConfigFilePaths"/>
        /// based on the <paramref name="importTargetName"/>.
        /// </summary>
        public static Import LoadImportConfig(string importTargetName, IEnumerable<string> importConfigFilePaths)
        {
            string importConfigFileName = importTargetName + ".import.xml";
            // EndsWith is case-sensitive and takes the first match in enumeration order, so a path
            // like "x/aa.import.xml" also matches target "a". No match yields null.
            string importConfigFilePath = importConfigFilePaths.FirstOrDefault(filePath => filePath.EndsWith(importConfigFileName));
            // A null path from the lookup above is passed straight on to the deserializer.
            return ModelSerializer.DeserializeFile<Import>(importConfigFilePath);
        }

        /// <summary>
        /// Gets the data import target name.
        /// The target name is just the name we use to figure out which file is used for
        /// configuring the import process.
        /// This means that selectable import targets (e.g. plate configurations) will be collapsed into one "base"
        /// target (e.g. 3d array) and the selection will just be a pretty name (e.g. the plate configuration name)
        /// in addition to the base target's name.
        /// </summary>
        public static string GetDataImportTargetName(this IImportTarget importTarget)
        {
            var selectableImportTarget = importTarget as ISelectableImportTarget;
            if (selectableImportTarget != null)
            {
                // A selectable target always resolves to its base target's name joined by " | " to
                // the element name, e.g. "Base | Plate A".
                return selectableImportTarget.BaseTarget.ImportTargetName + " | " + selectableImportTarget.ElementName;
            }
            else
            {
                return importTarget.ImportTargetName;
            }
        }
    }
}
