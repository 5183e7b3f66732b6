/*
 * Rewrites an import definition file so that its stored implementation name no longer carries a
 * namespace prefix. Migrate deserializes the file into an Import model and asks
 * GetMigratedImplementation for a name stripped according to the import method. It then serializes
 * the model back to the same path. A file with no implementation is neither changed nor rewritten.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Migration;
using System;

namespace AssayMigrations
{
#pragma warning disable
    internal class ImportFileMigrator : FileMigratorBase
    {
        private const string ImportMethodsNamespace = "NormeRex.ImportMethods";
        private const string CustomImportMethodsNamespace = "NormeRex.ImportMethods.Custom";
        private readonly Version lowestVersion;
        private readonly string supportedFileExtensions = ".import.xml";
        private readonly Version highestVersion = new Version(9, 0);
        public ImportFileMigrator()
        {
        }

        protected override string SupportedFileExtensions
        {
            get
            {
                return supportedFileExtensions;
            }
        }

        protected override Version LowestVersion
        {
            get
            {
                return lowestVersion;
            }
        }

        protected override Version HighestVersion
        {
            get
            {
                return highestVersion;
            }
        }

        public override void Migrate(string filePath)
        {
            Import import = ModelSerializer.DeserializeFile<Import>(filePath);
            // A null or empty implementation has nothing to strip, so returning here leaves the
            // file on disk exactly as it was.
            if (string.IsNullOrEmpty(import.Implementation))
            {
                return;
            }
            import.Implementation = GetMigratedImplementation(import);
            bool saved = ModelSerializer.SerializeToFile(import, filePath);
        }

        private string GetMigratedImplementation(Import import)
        {
            switch (import.Method)
            {
                case (ImportMethod)0:
                case (ImportMethod)1:
                case (ImportMethod)3:
                case (ImportMethod)4:
                case (ImportMethod)5:
                    // Replace removes every occurrence, not only a leading one, so
                    // "NormeRex.ImportMethods.X" becomes "X".
                    return import.Implementation.Replace("NormeRex.ImportMethods.", "");
                case (ImportMethod)6:
                    // The longer prefix matters here: stripping only "NormeRex.ImportMethods."
                    // would turn "NormeRex.ImportMethods.Custom.X" into "Custom.X" rather than
                    // "X".
                    return import.Implementation.Replace("NormeRex.ImportMethods.Custom.", "");
                default:
                    return import.Implementation;
            }
        }
    }
#pragma warning restore
}
