/*
 * Shows secure open and save dialogs for the ISecureFileDialog contract. Each method builds a
 * picker in a local function, registers it with the security client before showing it, and unpacks
 * the returned tuple into the bool result and the out parameter.
 */
using System;
using System.Linq;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Desktop;

namespace App.FolderSecurity
{
    internal class SecureFileDialog2 : ISecureFileDialog
    {
        private readonly ISecurityManagerClient clientApi;

        public SecureFileDialog2(ISecurityManagerClient security)
        {
            clientApi = security ?? throw new ArgumentNullException(nameof(security));
        }

        public bool TryOpenFiles(string rootFolder, object owner, string filter, string title, bool multiSelect,
            out string[] filePaths)
        {
            var dialogResult = TryOpenFiles();
            filePaths = dialogResult.Item2;
            return dialogResult.Item1;

            (bool, string[]) TryOpenFiles()
            {
                var picker = SecureFileDialog.CreateOpenDialog();
                // Converts the caller's owner object into the window reference the picker uses.
                picker.Owner = WindowHandleProvider.RetrieveRef(owner);
                picker.RootFolder = rootFolder;
                picker.Filter = filter;
                picker.Title = title;
                picker.Multiselect = multiSelect;
                // Registration happens before ShowDialog so the client already knows about the
                // picker when it opens.
                clientApi.Register(picker);
                // ShowDialog returns a nullable bool; comparing with true treats both false and
                // null as a cancel.
                if (picker.ShowDialog() == true)
                    return (true, picker.FilePaths);

                // On cancel the out value is an empty array, never null.
                return (false, Array.Empty<string>());
            }
        }

        public bool TrySaveFile(string rootFolder, object owner, string filter, string title, out string filePath)
        {
            var dialogResult = TrySaveFileInternal();
            filePath = dialogResult.Item2;
            return dialogResult.Item1;

            (bool, string) TrySaveFileInternal()
            {
                var picker = SecureFileDialog.CreateSaveDialog();
                picker.Owner = WindowHandleProvider.RetrieveRef(owner);
                picker.RootFolder = rootFolder;
                picker.Filter = filter;
                picker.Title = title;

                clientApi.Register(picker);
                if (picker.ShowDialog() == true)
                    return (true, picker.FilePaths.FirstOrDefault());

                return (false, string.Empty);
            }
        }
    }
}
