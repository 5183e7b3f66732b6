/*
 * Describes how an import is performed. Instances come only from the static factories, because the
 * constructor is private. Each factory fills just the properties its import method uses and leaves
 * the rest null. Private setters mean a returned instance cannot be changed afterwards. Code
 * reading these settings can tell the method apart by which properties are non-null.
 */
using System;
using System.Security.Permissions;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Import
{
    [Serializable]
    public class ImportMethodSettings
    {
        private ImportMethodSettings() { }

        public String Implementation { get; private set; }
        public EventConfig EventConfig { get; private set; }
        public MISConfig MISConfig { get; private set; }
        public ImportParseSettings ParseCellsSettings { get; private set; }
        public ImportMeta[] ImportMetaSettings { get; private set; }
        public ImportListParseSettings ListParseSettings { get; private set; }
        public string CellsRange { get; private set; }
        public NormeRex.Data.Xml.CellsReferences CellsReferences { get; private set; } 

        /// <summary>
        /// Returns a new instance on every access, with all properties null.
        /// </summary>
        public static ImportMethodSettings Default => new ImportMethodSettings();

        public static ImportMethodSettings Script(EventConfig config) => new ImportMethodSettings {EventConfig = config};

        public static ImportMethodSettings Custom(string implementation) => new ImportMethodSettings { Implementation = implementation };

        public static ImportMethodSettings MIS(MISConfig config) => new ImportMethodSettings { MISConfig = config };

        /// <summary>
        /// Only ListParseSettings is set; no null check is made.
        /// </summary>
        public static ImportMethodSettings DirectCsv(ImportListParseSettings parseSettings) => new ImportMethodSettings
                                                                                               {
                                                                                                   ListParseSettings = parseSettings
                                                                                               };

        /// <summary>
        /// Legacy variants take the cell range as a plain string. Neither argument is checked, so
        /// both may be null.
        /// </summary>
        public static ImportMethodSettings CellsLegacy(string cellsRange, ImportMeta[] metaSettings) => new ImportMethodSettings
                                                                                                         {
                                                                                                             CellsRange = cellsRange,
                                                                                                             ImportMetaSettings =
                                                                                                                 metaSettings
                                                                                                         };

        /// <summary>
        /// References are required, but metaSettings is not checked and may be null.
        /// </summary>
        public static ImportMethodSettings Cells(CellsReferences references, ImportMeta[] metaSettings)
        {
            if (null == references) throw new ArgumentNullException(nameof(references));

            return new ImportMethodSettings
                   {
                       CellsReferences = references,
                       ImportMetaSettings = metaSettings
                   };
        }

        /// <summary>
        /// Both parse settings and references are required. Meta settings may be null.
        /// </summary>
        public static ImportMethodSettings ParseCells(ImportParseSettings parseSettings, CellsReferences references, ImportMeta[] metaSettings)
        {
            if (null == parseSettings) throw new ArgumentNullException(nameof(parseSettings));
            if (null == references) throw new ArgumentNullException(nameof(references));

            return new ImportMethodSettings
                   {
                       ParseCellsSettings = parseSettings,
                       CellsReferences = references,
                       ImportMetaSettings = metaSettings
                   };
        }

        /// <summary>
        /// Parse settings are required, while cellsRange and metaSettings are not checked.
        /// </summary>
        public static ImportMethodSettings ParseCellsLegacy(ImportParseSettings parseSettings, string cellsRange, ImportMeta[] metaSettings)
        {
            if (null == parseSettings) throw new ArgumentNullException(nameof(parseSettings));

            return new ImportMethodSettings
            {
                ParseCellsSettings = parseSettings,
                CellsRange = cellsRange,
                ImportMetaSettings = metaSettings
            };
        }
    }
}
