/*
 * Provides a custom import method that builds one Wizard2XmlImportMethod in its constructor, from
 * the display name, a description string and an AllImporter, and hands compatibility checks and
 * imports to it unchanged.
 */
using NormeRex.PlugIns.ImportMethod;
using System;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.All
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets other application domains call it through a proxy.
    /// </summary>
    public class Wizard2XmlAll : MarshalByRefObject, IImportMethodCustom
    {
        private const string ImportMethodDescription = "Wizard2XmlSpectralCpm";

        public string Name => "WIZARD² (All Data)";

        #region private properties
        private Wizard2XmlImportMethod Wizard2XmlImportMethod { get; }
        #endregion private properties

        public Wizard2XmlAll()
        { 
            this.Wizard2XmlImportMethod = new Wizard2XmlImportMethod(Name, ImportMethodDescription, new AllImporter());    
        }

        public bool CheckCompatibility(IImportFile file, IImportContext context)
        {
            return this.Wizard2XmlImportMethod.CheckCompatibility(file, context);
        }

        public ICustomImportResult Import(IImportFile file, IImportContext context)
        {
           return this.Wizard2XmlImportMethod.Import(file, context);
        }
    }
}
