/*
 * Keeps the layout editor's fill options as a set of LayoutOptions flags plus a replicate count,
 * stored as two DWORD values under one current-user registry key. Construction loads both, and a
 * missing value gets a default that is written back at once. Each boolean property reads or
 * changes one flag. Every setter writes the whole flag value to the registry immediately, so
 * nothing waits to be saved. CreateFillSettings copies the current values into a FillOptions for
 * one group.
 */
using Microsoft.Win32;

using NormeRex.Common;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace App.Interop
{
    class ModeSelector
    {
        /// <summary>
        /// Registry value names for the flag set and the replicate count.
        /// </summary>
        private const string FillSettings = "FillSettings";
        private const string FillReplicatesSettings = "FillReplicatesSettings";

        private int _Replicates;
        private LayoutOptions _SettingsValue;

        public ModeSelector()
        {
            LoadSettings();
        }

        /// <summary>
        /// Static so the flag can be checked without creating an instance; a missing value counts
        /// as enabled, matching the default flag set, which includes Quinary.
        /// </summary>
        public static bool IsShowNextTimeEnabled()
        {
            int? value = (int?)RegistryHelper.GetRegistryValueEx(@"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\LayoutEditor", FillSettings, null);
            if (value.HasValue)
            {
                return ((LayoutOptions)value.Value).HasFlag(LayoutOptions.Quinary);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Writes both current values; the setters already do this one value at a time.
        /// </summary>
        public void SaveAll()
        {
            FillSettingsReset();
            FillReplicatesSettingsReset();
        }

        public void LoadSettings()
        {
            int? value = (int?)RegistryHelper.GetRegistryValueEx(@"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\LayoutEditor", FillSettings, null);
            int? value1 = (int?)RegistryHelper.GetRegistryValueEx(@"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\LayoutEditor", FillReplicatesSettings, null);
            // Each value is handled on its own, so a missing one is defaulted and saved without
            // touching the one that was found.
            if (!value.HasValue || !value1.HasValue)
            {
                if (!value.HasValue)
                { 
                    // Default turns on increment, fill by row, replicate fill by row and show next
                    // time, and leaves rectangular fill (Tertiary) off.
                    _SettingsValue = LayoutOptions.Primary | LayoutOptions.Secondary | LayoutOptions.Quaternary | LayoutOptions.Quinary;
                    FillSettingsReset();
                }
                else
                {
                    _SettingsValue = (LayoutOptions) value.Value;
                }
                if (!value1.HasValue)
                {
                    // Default is one replicate, written back so the next load finds it.
                    _Replicates = 1;
                    FillReplicatesSettingsReset();
                }
                else
                {
                    _Replicates = value1.Value;
                }
            }
            else
            { 
                _SettingsValue = (LayoutOptions) value.Value;
                _Replicates = value1.Value;
            }
        }

        public bool IsIncrement
        {
            get
            {
                return this.IsSettingsEnumSet(LayoutOptions.Primary);
            }
            set
            {
                this.SetSettingsEnum(value, LayoutOptions.Primary);

                this.FillSettingsReset();
            }
        }

        public bool IsFillDirectionByRow
        {
            get
            {
                return this.IsSettingsEnumSet(LayoutOptions.Secondary);
            }
            set
            {
                this.SetSettingsEnum(value, LayoutOptions.Secondary);

                this.FillSettingsReset();
            }
        }

        public bool IsRectangularFill
        {
            get
            {
                return this.IsSettingsEnumSet(LayoutOptions.Tertiary);
            }
            set
            {
                this.SetSettingsEnum(value, LayoutOptions.Tertiary);

                this.FillSettingsReset();
            }
        }

        public bool IsRepFillDirectionByRow
        {
            get
            {
                return this.IsSettingsEnumSet(LayoutOptions.Quaternary);
            }
            set
            {
                this.SetSettingsEnum(value, LayoutOptions.Quaternary);

                this.FillSettingsReset();
            }
        }

        public bool IsShowNextTime
        {
            get
            {
                return this.IsSettingsEnumSet(LayoutOptions.Quinary);
            }
            set
            {
                this.SetSettingsEnum(value, LayoutOptions.Quinary);

                this.FillSettingsReset();
            }
        }

        /// <summary>
        /// No range check: any int is stored and written as given.
        /// </summary>
        public int Replicates
        {
            get
            {
                return _Replicates;
            }
            set
            {
                _Replicates = value;

                this.FillReplicatesSettingsReset();
            }
        }

        /// <summary>
        /// The values are copied, so later changes here do not reach a FillOptions already created.
        /// </summary>
        public FillOptions CreateFillSettings(int Group)
        {
            return new FillOptions
                {
                    Group = Group,
                    IsFillDirectionByRow = this.IsFillDirectionByRow,
                    IsIncrement = this.IsIncrement,
                    IsRectangularFill = this.IsRectangularFill,
                    IsRepFillDirectionByRow = this.IsRepFillDirectionByRow,
                    IsShowNextTime = this.IsShowNextTime,
                    Replicates = this.Replicates
                };
        }

        private bool IsSettingsEnumSet(LayoutOptions SettingsEnum)
        {
            return _SettingsValue.HasFlag(SettingsEnum);
        }

        /// <summary>
        /// Sets the bit with OR and clears it with XOR only after checking it is set, since XOR on
        /// a clear bit would set it; asking for the state already in place changes nothing.
        /// </summary>
        private void SetSettingsEnum(bool value, LayoutOptions SettingsEnum)
        {
            if (value)
                if (!_SettingsValue.HasFlag(SettingsEnum))
                    _SettingsValue |= SettingsEnum;
            if (!value)
                if (_SettingsValue.HasFlag(SettingsEnum))
                    _SettingsValue ^= SettingsEnum;
        }

        /// <summary>
        /// Writes the current flag set, cast to int, as a DWORD under the editor key.
        /// </summary>
        private void FillSettingsReset()
        {
            RegistryHelper.SetRegistryValueEx(@"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\LayoutEditor", FillSettings, (int)_SettingsValue, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Writes the current replicate count as a DWORD under the same key.
        /// </summary>
        private void FillReplicatesSettingsReset()
        {
            RegistryHelper.SetRegistryValueEx(@"HKEY_CURRENT_USER\Software\NormeRex\NormeRex Desktop\LayoutEditor", FillReplicatesSettings, (int)_Replicates, RegistryValueKind.DWord);
        }
    }
}
