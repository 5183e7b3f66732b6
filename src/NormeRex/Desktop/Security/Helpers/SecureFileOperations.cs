/*
 * Adds and removes shell context-menu entries for three file types under HKEY_CLASSES_ROOT. Each
 * type's shell key gets a copy entry, a delete entry and a separator, and the copy and delete
 * commands run a helper program from the installation folder. Setup and removal go through the
 * same list of type keys and the same subkey names, so removal deletes exactly the keys that setup
 * creates. Both stop with an exception at the first type whose shell key is missing, and any types
 * after it are left unchanged.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Security.Helpers
{
    public class SecureFileOperations
    {
        /// <summary>
        /// These names are both the registry subkey names and the names removal looks for.
        /// </summary>
        private const string menuCopy = "Secure Copy + Paste";
        private const string menuDelete = "Secure Delete";
        private const string menuSeparator = "Secure Separator";

        // NOTE: Helper programs are expected to be located in Security installation folder.
        private const string copyAppName = "NormeRex.Desktop.Security.ContextMenu.exe";
        /// <summary>
        /// Its path is used only as the menu icon, never as a command.
        /// </summary>
        private const string setupAppName = "NormeRex.Desktop.Security.SetupWizard.exe";

        private readonly IInstallation installation;

        public SecureFileOperations(IInstallation installation)
        {
            this.installation = installation ?? throw new ArgumentNullException(nameof(installation));
        }

        private IInstallation Installation => installation;

        public void RemoveSecureFileOperations()
        {
            // NOTE: We know exactly the root registry keys under which we should remove the references.
            RemoveSecureFileOperations("AssayProtocol");
            RemoveSecureFileOperations("AssayResults");
            RemoveSecureFileOperations("AssaySampleLayout");
        }

        private void RemoveSecureFileOperations(string registryKeyName)
        {
            using (var registryKeyRoot = OpenNormeRexRegistryRoot(registryKeyName))
            {
                // Each subkey is deleted only if it is present, so removing twice, or before
                // setup, does not throw.
                var localMenuKeys = registryKeyRoot.GetSubKeyNames();
                if (localMenuKeys.Contains(menuCopy))
                    registryKeyRoot.DeleteSubKeyTree(menuCopy);
                if (localMenuKeys.Contains(menuDelete))
                    registryKeyRoot.DeleteSubKeyTree(menuDelete);
                if (localMenuKeys.Contains(menuSeparator))
                    registryKeyRoot.DeleteSubKeyTree(menuSeparator);
            }
        }

        public void SetupSecureFileOperations()
        {
            // NOTE: We know exactly the root registry keys on which we should place the references.
            SetupSecureFileOperations("AssayProtocol");
            SetupSecureFileOperations("AssayResults");
            SetupSecureFileOperations("AssaySampleLayout");
        }

        private void SetupSecureFileOperations(string registryKeyName)
        {
            // Both commands run the same helper exe and differ only in the /duplicate or /delete
            // switch; quoting the exe path and %1 keeps paths with spaces intact, and the shell
            // puts the selected file's path in place of %1.
            var copyAppPath = Path.Combine(Installation.InstallationFolder, copyAppName);
            var menuCopyValue = "\"" + copyAppPath + "\" /duplicate \"%1\"";
            var menuDeleteValue = "\"" + copyAppPath + "\" /delete \"%1\"";
            var setupAppPath = Path.Combine(Installation.InstallationFolder, setupAppName);
            using (var registryKeyRoot = OpenNormeRexRegistryRoot(registryKeyName))
            {
                SetupRegistryMenu(registryKeyRoot, menuCopy, menuCopyValue, setupAppPath);
                SetupRegistryMenu(registryKeyRoot, menuDelete, menuDeleteValue, setupAppPath);
                // The separator gets only a CommandFlags DWORD and no command.
                registryKeyRoot.CreateSubKey(menuSeparator).SetValue("CommandFlags", 0x8, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// CreateSubKey opens a key that already exists, so running setup again overwrites the
        /// values instead of failing.
        /// </summary>
        private static void SetupRegistryMenu(RegistryKey registryKeyRoot, string menuKeyName, string menuActionName,
            string menuIconName)
        {
            var menuKeyRoot = registryKeyRoot.CreateSubKey(menuKeyName);
            // Single makes the entry apply to one selected file at a time.
            menuKeyRoot.SetValue("MultiSelectModel", "Single");
            menuKeyRoot.SetValue("Icon", menuIconName);
            var keyCommand = menuKeyRoot.CreateSubKey("command");
            // The empty value name writes the key's default value, which holds the command line.
            keyCommand.SetValue("", menuActionName);
        }

        private static RegistryKey OpenNormeRexRegistryRoot(string registryKeyName)
        {
            // Opened writable because both setup and removal change subkeys under it.
            var registryKeyRoot = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(registryKeyName + "\\shell", /* writable */ true);
            if (registryKeyRoot == null)
                throw new InvalidProgramException("Cannot find registry key " + registryKeyName);

            return registryKeyRoot;
        }
    }
}
