/*
 * Renames one key in the plug-in configuration of matrix-transform assays and reports a highest
 * version of 9.0. MigrateAssay skips any assay for which GetIsMTA is false. For the others, it
 * replaces the configuration's inner XML with a copy in which the old quoted key is swapped for
 * the new one.
 */
using NormeRex.Data.Xml;
using System;
using System.Xml;

namespace AssayMigrations
{
#pragma warning disable
    internal class RawStandardErrorMigration : AssayFileMigrator
    {
        private const string OldIncludeRawStandardErrorKey = "\"IncludeRawStandardErrorRaw\"";
        private const string NewIncludeRawStandardErrorKey = "\"IncludeRawStandardError\"";
        private readonly Version lowestVersion;
        private readonly Version highestVersion = new Version(9, 0);
        public RawStandardErrorMigration()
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

        protected override void MigrateAssay(assay currentAssay)
        {
            if (!currentAssay.GetIsMTA())
            {
                return;
            }
            XmlElement configuration = currentAssay.PlugIn.Any;
            configuration.InnerXml = ReplaceIncludeRawStandardError(configuration.InnerXml);
        }

        private string ReplaceIncludeRawStandardError(string xml)
        {
            // The quotes limit the match to the whole key. The new quoted key never contains the
            // old quoted key, so a second run finds nothing more to replace.
            xml = xml.Replace(OldIncludeRawStandardErrorKey, NewIncludeRawStandardErrorKey);
            return xml;
        }
    }
#pragma warning restore
}
