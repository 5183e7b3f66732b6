/*
 * Serves as the base for migrators whose whole change is a text-level XML rewrite. Migrate reads
 * the entire file, passes its text through XmlMigrator.MigrateXml and overwrites the same path
 * with the result. Subclasses supply only the file extension, and the highest version reported
 * here is 9.0.
 */
using NormeRex.Data.Persistence;
using NormeRex.Migration;
using System;
using System.IO;

namespace AssayMigrations
{
#pragma warning disable
    internal abstract class XmlFileMigrator : FileMigratorBase
    {
        private readonly Version lowestVersion;
        private readonly Version highestVersion = new Version(9, 0);
        protected XmlFileMigrator()
        {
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
            string migratedXml = XmlMigrator.MigrateXml(File.ReadAllText(filePath));
            File.WriteAllText(filePath, migratedXml);
        }
    }

#pragma warning restore
}
