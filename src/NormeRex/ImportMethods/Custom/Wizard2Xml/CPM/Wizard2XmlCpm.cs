/*
 * Provides a custom import method that forwards both compatibility checks and imports, with their
 * file and context unchanged, to one shared Wizard2XmlImportMethod built with a CPMImporter,
 * returning its results as they are.
 */
using System;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.CPM
{
   public class Wizard2XmlCpm : MarshalByRefObject, IImportMethodCustom
   {
      private const string ImportMethodDescription = "Wizard2XmlCpm";
      public string Name => "WIZARD² (CPM)";

      private Wizard2XmlImportMethod Wizard2XmlImportMethod { get; }

      public Wizard2XmlCpm()
      {
         // The delegate is built once per instance and reuses Name as its display name and the
         // constant as its description.
         this.Wizard2XmlImportMethod = new Wizard2XmlImportMethod(this.Name, ImportMethodDescription,new CPMImporter());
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
