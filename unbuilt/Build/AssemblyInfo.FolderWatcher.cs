using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;
using Build;

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("369FC88E-A65A-43A8-83C3-3534FEBF4478")]

[assembly: AssemblyInfoAttribute("Folder watcher for NormeRex, watches a folder and run a process whenever a file is put in that folder")]
[assembly: InternalsVisibleTo("FolderWatcher.Ui")]

namespace Build
{
    internal static class BuildStamp
    {
        public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
    }

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
