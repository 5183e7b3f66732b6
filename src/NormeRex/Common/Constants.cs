/*
 * Holds shared constants: registry key paths for machine-wide and per-user settings, application
 * identity strings, and a bit-flag enum of licensable features. The enum is paired with a
 * display-name table and a short list of features.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.Common
{
    public static class Constants
    {
        /// <summary>
        /// Paths under HKEY_LOCAL_MACHINE apply to every user of the machine, and the
        /// HKEY_CURRENT_USER paths are per user. Registry key names are case-insensitive, so
        /// SOFTWARE and Software reach the same key.
        /// </summary>
        public const string MachineSettingsRegistryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\NormeRex\NormeRex Desktop";
        public const string MachineSettingsRegistryPath_Nivo = @"HKEY_LOCAL_MACHINE\Software\NormeRex\NormeRex Desktop\Nivo";
        public const string MachineSettingsRegistryPath_Security = @"HKEY_LOCAL_MACHINE\Software\NormeRex\NormeRex Desktop\Security";
        public const string UserSettingsRegistryPath = @"HKEY_CURRENT_USER\SOFTWARE\NormeRex\NormeRex Desktop";
        public const string UserSettingsRegistryPath_Explorer = @"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\Explorer";
        public const string UserSettingsRegistryPath_Analysis = @"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\Analysis";
        public const string UserSettingsRegistryPath_Qt = @"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\QT";
        public const string UserSettingsRegistryPath_LayoutEditor = @"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\LayoutEditor";
        public const string MachineSettingsRegistryPath_Scripting = @"HKEY_LOCAL_MACHINE\SOFTWARE\NormeRex\NormeRex Desktop\Scripting";

        public const string NormeRexDesktopApplicationId = "00000000-0000-0000-0000-000000000000";
        public const string NormeRexDesktopLicensingServer = "";
        public const string NormeRexDesktopApplicationName = "NormeRex Desktop";
        public const string DefaultNivoUrlMain = "";
        /// <summary>
        /// Each member is one distinct bit, so features combine with bitwise OR. For example, Pro |
        /// QC is 2 | 8 = 10, and (set &amp; QC) != 0 tests for QC.
        /// </summary>
        [Flags]
        public enum Features
        {
            /// <summary>
            /// With no bits set, None can't be tested with HasFlag, which is always true for zero.
            /// </summary>
            None = 0,

            PLA = 1,

            Pro = 1 << 1,

            Multiplex = 1 << 2,

            QC = 1 << 3,

            FolderPoll = 1 << 4,

            Enterprise = 1 << 5,

            RackLayouts = 1 << 6,

            EnhancedSecurity = 1 << 7,

            SecurityInjection = 1 << 8,

            NivoControl = 1 << 9,

            NivoGxP = 1 << 10,

            EnhancedSecurityTraining = 1 << 11,
        }

        /// <summary>
        /// Only the single-bit members are keys. None and combined values such as Pro | QC have no
        /// entry, so the indexer throws KeyNotFoundException for them.
        /// </summary>
        public static readonly Dictionary<Features, string> AvailableFeatures = new Dictionary<Features, string>()
        {
            { Features.PLA, "PLA" },
            { Features.Pro, "Pro" },
            { Features.Multiplex, "Multiplex" },
            { Features.QC, "QC" },
            { Features.FolderPoll, "Folder Poll" },
            { Features.Enterprise, "Enterprise" },
            { Features.RackLayouts, "Rack Layouts" },
            { Features.EnhancedSecurity, "Enhanced Security" },
            { Features.SecurityInjection, "Security Injection" },
            { Features.NivoControl, "Nivo Control" },
            { Features.NivoGxP, "Nivo GxP" },
            { Features.EnhancedSecurityTraining, "Enhanced Security Training" }
        };

        /// <summary>
        /// Contains only NivoGxP, which is also a key of AvailableFeatures.
        /// </summary>
        public static readonly IEnumerable<Features> DisabledFeaturesToHide = new[] { Features.NivoGxP };

    }

}
