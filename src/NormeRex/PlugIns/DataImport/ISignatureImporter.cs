using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Defines the interface of a component that imports a signature certificate.
    /// 
    /// Called by the Import Manager.
    /// </summary>
    public interface ISignatureImporter
    {
        /// <summary>
        /// Imports the specified source and returns the resuling signature data.
        /// </summary>
        MetaDataData[] Import(ImportSource source);
    }
}
