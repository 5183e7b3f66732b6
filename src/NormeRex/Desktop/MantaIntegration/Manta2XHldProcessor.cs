/*
 * Creates and edits reading configurations for a plugin chosen by short name, and converts them to
 * and from byte arrays. Each operation instantiates the plugin through its ProgID and asks it for
 * a new setup object, into which existing settings may be loaded. It then shows the setup's edit
 * dialog and, unless that is cancelled, serializes the result and reads its description.
 * Serialization goes through a temporary file because the setup object is saved and loaded by file
 * path. DataReader reuses the creation and load helpers to prepare a run.
 */
namespace NormeRex.Desktop.MantaIntegration
{
    using MHLDLib;
    using NormeRex.PlugIns.Interfaces;
    using System;
    using System.IO;

    public class Manta2XHldProcessor : IDaqConfigurationProcessor
    {
        public Manta2XHldProcessor()
        {
        }

        /// <summary>
        /// Starts from a blank setup; on cancel, settings come back null and the description empty.
        /// </summary>
        public bool CreateAndEditNewConfiguration(int ownerWindowHandle, string hldShortName, out byte[] settings, out string description)
        {
            IMantaHLD mantaPlugin;
            var readingPointSetup = CreateHldObject(hldShortName, out mantaPlugin);

            return this.StartConfigEdit(ownerWindowHandle, out settings, out description, readingPointSetup);
        }

        /// <summary>
        /// Existing settings are loaded first so the dialog opens on them; on cancel the ref
        /// arguments are overwritten with null and an empty string rather than kept.
        /// </summary>
        public bool EditConfiguration(int ownerWindowHandle, string hldShortName, ref byte[] settings, ref string description)
        {
            IMantaHLD mantaPlugin;
            var readingPointSetup = CreateHldObject(hldShortName, out mantaPlugin);

            LoadSettings(settings, readingPointSetup);

            return this.StartConfigEdit(ownerWindowHandle, out settings, out description, readingPointSetup);
        }

        private bool StartConfigEdit(int ownerWindowHandle, out byte[] settings, out string description, IReadConfigurationElementBase readingPointSetup)
        {
            if (!readingPointSetup.Edit(ownerWindowHandle))
            {
                // Invoke the dialog and check for "Cancel"
                settings = null;
                description = string.Empty;
                return false;
            }

            // The description comes from a usage object created from the edited setup.
            var mlcu = (IReadConfigurationMantaUsage)readingPointSetup.CreateMantaUsageObj(true);
            description = mlcu.Description;

            SerializeIpsToBytes(readingPointSetup, out settings);

            return true;
        }

        /// <summary>
        /// Saves the setup to a fresh temporary file, reads the bytes back and deletes the file.
        /// </summary>
        private static void SerializeIpsToBytes(IReadConfigurationElementBase readingPointSetup, out byte[] settings)
        {
            // Ensure that no Plate image preview is saved into the configuration file.
            readingPointSetup.SkipPreviewCreation = true;
            var storageObject = (MCOMMONLib.IDazFilePersist)readingPointSetup;
            // GetTempFileName creates an empty, uniquely named file on disk.
            var path = Path.GetTempFileName();
            storageObject.FileSave(path);
            settings = File.ReadAllBytes(path);
            // Clean up.
            File.Delete(path);
        }

        /// <summary>
        /// Reverse of SerializeIpsToBytes: writes the bytes to a temporary file and has the setup
        /// load from it. Settings must be non-null, since WriteAllBytes rejects null.
        /// </summary>
        internal static void LoadSettings(byte[] settings, IReadConfigurationElementBase readingPointSetup)
        {
            var storageObject = (MCOMMONLib.IDazFilePersist)readingPointSetup;
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, settings);
            storageObject.FileLoad(path);
            // Clean up.
            File.Delete(path);
        }

        /// <summary>
        /// Builds the ProgID from the short name, e.g. "X" gives "X.MantaHLD", creates the plugin
        /// and returns a new setup object from it. An unregistered ProgID yields a null type, so
        /// CreateInstance throws. That exception is wrapped as InvalidProgramException with the
        /// original kept as the inner exception.
        /// </summary>
        internal static IReadConfigurationElementBase CreateHldObject(string hldShortName, out IMantaHLD mantaPlugin)
        {
            var manta2XType = Type.GetTypeFromProgID(string.Format("{0}.MantaHLD", hldShortName));

            try
            {
                // The "as" cast yields null for an object that does not implement IMantaHLD; that
                // case is handled below instead of throwing here.
                mantaPlugin = Activator.CreateInstance(manta2XType) as IMantaHLD;
            }
            catch (Exception ex)
            {
                throw new InvalidProgramException(string.Format(
                    "MantaHLD {0} could not be created. Check that the driver is installed and registered that the client application targets x86 platform.",
                    hldShortName), ex);
            }

            if (mantaPlugin == null)
            {
                throw new InvalidProgramException($"MantaHLD {hldShortName} could not be created.");
            }

            try
            {
                // The result is dynamic, so its conversion to the return type happens at the
                // return, inside the try; a failed conversion is also reported by the catch below,
                // without the inner exception.
                dynamic readingPointSetup = mantaPlugin.CreateNew();

                return readingPointSetup;
            }
            catch (Exception)
            {
                throw new InvalidProgramException("Readings could not be started. DEP should be disabled for this operation.");
            }
        }
    }
}
