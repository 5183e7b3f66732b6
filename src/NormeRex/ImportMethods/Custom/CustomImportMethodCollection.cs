using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NormeRex.Common;
using NormeRex.Factory;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;

namespace NormeRex.ImportMethods.Custom;

[Serializable]
internal class CustomImportMethodCollection : ICustomImportMethodCollection
{
    private const string CustomFolderName = "Custom";
    private const string AssemblyExtension = ".dll";

    private readonly string _customMethodsFolder;

    private string CustomMethodsFolder => CustomMethodsFolderOverride ?? _customMethodsFolder;

    internal string CustomMethodsFolderOverride { get; set; }

    private Type InterfaceType { get; } = typeof(IImportMethodCustom);

    private IPlugInFactory PlugInFactory { get; }

    private ILog Log { get; }

    public CustomImportMethodCollection(ILog log)
    {
        Log = log ?? throw new ArgumentNullException(nameof(log));
        PlugInFactory = new Factory.PlugInFactory();

        var assemblyFilepath = typeof(CustomImportMethodCollection).Assembly.Location;
        var assemblyFolder = Path.GetDirectoryName(assemblyFilepath);

        if (string.IsNullOrEmpty(assemblyFolder))
        {
            // Without a folder for this assembly there is nowhere to look for the Custom
            // subfolder, so construction fails.
            throw new ArgumentNullException();
        }

        _customMethodsFolder = Path.Combine(assemblyFolder, CustomFolderName);
    }

    public IEnumerable<ICustomImportMethodRef> Find(string key)
    {
        // The key is joined to the folder as given. Without such a file the key is looked for among the
        // formats compiled into this library; an unknown key yields an empty result rather than an error.
        var assemblyFilepath = Path.Combine(CustomMethodsFolder, key);

        return File.Exists(assemblyFilepath)
            ? GetMethods(assemblyFilepath)
            : GetMethods(LibraryFilepath).Where(m => string.Equals(m.Key, key.EndsWith(AssemblyExtension, StringComparison.OrdinalIgnoreCase) ? key : key + AssemblyExtension, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The formats shipped with the program are compiled into this library.
    /// </summary>
    private static string LibraryFilepath => typeof(CustomImportMethodCollection).Assembly.Location;

    /// <summary>
    /// A format in this library is keyed by the file it was shipped as: "VictorNivoXlsx.dll" for the
    /// methods of NormeRex.ImportMethods.Custom.VictorNivoXlsx, "Msd.txt.dll" for those of ...Custom.Msd.txt.
    /// </summary>
    private static string LibraryKey(Type type)
        => type.Namespace.Substring(typeof(CustomImportMethodCollection).Namespace.Length + 1) + AssemblyExtension;

    public IEnumerable<ICustomImportMethodRef> Enumerate()
    {
        // Only library files directly in the folder are scanned, then the formats of this library.
        var assemblyPaths = (Directory.Exists(CustomMethodsFolder)
                ? Directory.GetFiles(CustomMethodsFolder, $"*{AssemblyExtension}", SearchOption.TopDirectoryOnly)
                : new string[0])
            .Append(LibraryFilepath);

        // One library may yield several references, one per class that implements the custom
        // interface.
        return assemblyPaths.SelectMany(GetMethods);
    }

    private IEnumerable<ICustomImportMethodRef> GetMethods(string path)
    {
        // Types of the file that cannot be loaded are passed over.
        var assembly = Assembly.LoadFrom(path);

        return assembly.GetTypesImplementing(InterfaceType)
            .Select(m => new
            {
                Type = m,
                ClassName = m.FullName
            })
            .Select(m => new AssemblyFileRef(path, m.ClassName, path == LibraryFilepath ? LibraryKey(m.Type) : null));
    }

    public IImportMethodCustom Create(ICustomImportMethodRef reference)
    {
        // Only references made by this collection carry a path and class name, so any other kind
        // yields null.
        if (reference is not AssemblyFileRef assemblyFileRef)
        {
            return null;
        }

        try
        {
            var instance = PlugInFactory.LoadAndCreatePlugIn<IImportMethodCustom>(assemblyFileRef.Path, assemblyFileRef.ClassName);

            return instance;
        }
        catch (Exception ex)
        {
            // Load failures are logged and turned into null, so callers must check the result.
            Logger.Error($"An import method could not be loaded from \"{assemblyFileRef.Path}\".", ex);

            return null;
        }
    }
}
