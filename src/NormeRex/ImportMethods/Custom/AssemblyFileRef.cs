/*
 * Records where a custom import method lives: its file path and full class name, identified by a
 * key.
 */
using System.IO;

namespace NormeRex.ImportMethods.Custom;

internal class AssemblyFileRef : ICustomImportMethodRef
{
    public string Key { get; }

    public string Path { get; }

    public string ClassName { get; }

    public AssemblyFileRef(string path, string className, string key = null)
    {
        Path = path;
        ClassName = className;
        // Without a key, a path ending in Foo.dll gets the key Foo.dll.
        Key = key ?? System.IO.Path.GetFileName(path);
    }

    public override string ToString()
    {
        return Key;
    }
}
