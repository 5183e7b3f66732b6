using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom;

/// <summary>
/// Import method that passes files to the custom import methods found in the Custom folder.
/// </summary>
public class Custom : IImportMethod
{
    /// <summary>
    /// Gets the specifier for the import method.
    /// </summary>
    public ImportMethod Method => ImportMethod.Custom;

    /// <summary>
    /// Gets the name of the import method as it appears in the list of available import methods.
    /// </summary>
    public string Name => "Custom";

    /// <summary>
    /// Informs NormeRex that this import method isn't a fallback method.
    /// </summary>
    public bool IsFallback => false;

    /// <inheritdoc />
    public int Priority => 2;

    /// <inheritdoc />
    public IImportResult Import(IImportFile file, IImportContext context)
    {
        // A new collection and importer are built on every call, so libraries added to the folder
        // are seen without a restart.
        var importer = CreateImporter(context);

        return importer.Import(file);
    }

    /// <inheritdoc />
    public IImportResult ImportMultipleFiles(IEnumerable<IImportFile> files, IImportContext context)
    {
        var importer = CreateImporter(context);

        // The files are materialised once so the importer gets a fixed array rather than a
        // sequence that could be enumerated again.
        return importer.Import(files.ToArray());
    }

    /// <inheritdoc />
    public void SetSpecificCulture(CultureInfo cultureInfo)
    {
        // we don't use that in this import method
    }

    private CustomImporter CreateImporter(IImportContext context)
    {
        var collection = CreateCollection(context);
        var importer = new CustomImporter(context, collection);

        return importer;
    }

    /// <summary>
    /// The collection logs through the context's log; a null log makes its constructor throw.
    /// </summary>
    private ICustomImportMethodCollection CreateCollection(IImportContext context)
    {
        return new CustomImportMethodCollection(context.Log);
    }
}
