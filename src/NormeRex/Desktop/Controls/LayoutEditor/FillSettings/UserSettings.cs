/*
 * Persists the layout editor's fill options as one CanvasModifiers bit set plus a replicate count,
 * under the user's LayoutEditor storage node. The constructor loads both and writes them straight
 * back, and each property setter changes the in-memory value and saves it at once.
 */
using System.Windows;
using FillSettingsEditorHost;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;


namespace NormeRex.Desktop.Controls.LayoutEditor.FillSettings
{
    public class UserSettings
    {
        /// <summary>
        /// Storage keys; the replicate count is stored under the second key.
        /// </summary>
        private const string fillSettings = "FillSettings";
        private const string replicatesOrientation = "FillReplicatesSettings";
        private const int defaultFillSettings = 27;
        private const int defaultSaveSettings = 16;

        private int replicates;
        private CanvasModifiers fillOptions;
        private readonly IPrimitiveStorage userSettings;

        public UserSettings(IPrimitiveStorage storage)
        {
            userSettings = storage;
            LoadSettings();
        }

        private IPrimitiveStorage Storage { get { return userSettings; } }

        private IPrimitiveLocation Node { get { return Storage.User.MAD.LayoutEditor; } }

        public bool IsIncrement
        {
            // Each boolean property maps to one CanvasModifiers flag in fillOptions.
            get { return GetValue(CanvasModifiers.Shift); }
            set
            {
                SetValue(value, CanvasModifiers.Shift);
                SaveFillSettings();
            }
        }

        public bool FillDirection
        {
            get { return GetValue(CanvasModifiers.Control); }
            set
            {
                SetValue(value, CanvasModifiers.Control);
                SaveFillSettings();
            }
        }

        public bool RectangularFill
        {
            get { return GetValue(CanvasModifiers.Alt); }
            set
            {
                SetValue(value, CanvasModifiers.Alt);
                SaveFillSettings();
            }
        }

        public bool ReplicatesDirection
        {
            get { return GetValue(CanvasModifiers.Meta); }
            set
            {
                SetValue(value, CanvasModifiers.Meta);
                SaveFillSettings();
            }
        }

        public bool DisplaySettings
        {
            get { return GetValue(CanvasModifiers.Extended); }
            set
            {
                SetValue(value, CanvasModifiers.Extended);
                SaveFillSettings();
            }
        }

        public int Replicates
        {
            get { return replicates; }
            set
            {
                replicates = value;
                SaveReplicates();
            }
        }

        /// <summary>
        /// Reads storage directly instead of the cached fillOptions and tests the same flag as
        /// DisplaySettings, with a different default when nothing is stored.
        /// </summary>
        public bool GetIsSave()
        {
            return ((CanvasModifiers) Node.GetInt(fillSettings, defaultSaveSettings)).HasFlag(CanvasModifiers.Extended);
        }

        private void LoadSettings()
        {
            fillOptions = (CanvasModifiers) Node.GetInt(fillSettings, defaultFillSettings);
            // Written back immediately so a missing key is stored with the default.
            SaveFillSettings();
            replicates = Node.GetInt(replicatesOrientation, 0);
            // Missing, zero or negative counts become 1 and are saved; the Replicates setter
            // itself accepts any value.
            if (replicates < 1)
            {
                replicates = 1;
                SaveReplicates();
            }
        }

        private bool GetValue(CanvasModifiers option)
        {
            return fillOptions.HasFlag(option);
        }

        /// <summary>
        /// Setting ORs the flag in; clearing uses XOR only after checking the flag is present, so
        /// XOR can never switch it on.
        /// </summary>
        private void SetValue(bool newValue, CanvasModifiers option)
        {
            if (newValue)
            {
                if (fillOptions.HasFlag(option) == false)
                {
                    fillOptions |= option;
                }
            }
            else if (fillOptions.HasFlag(option))
            {
                fillOptions ^= option;
            }
        }

        private void SaveFillSettings()
        {
            // Saves the whole bit set, not just the changed flag.
            Node.SetInt(fillSettings, (int) fillOptions);
        }

        private void SaveReplicates()
        {
            Node.SetInt(replicatesOrientation, replicates);
        }
    }
}
