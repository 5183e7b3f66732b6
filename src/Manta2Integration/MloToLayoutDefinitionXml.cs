using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

using TEMPLATESLib;

using QuavaRia;

namespace Manta2Integration
{
    /// <summary>
    /// This class contains the methods to convert an MLO File to it's supporting XML files.
    /// </summary>
    /// <remarks>COM visible class wrapper.  The class converts an MLO File to its corresponding XML format.</remarks>
    [Guid("ADB4DB06-13F8-4ef5-9197-6373CE1AE422"),
    ClassInterface(ClassInterfaceType.AutoDual)]
    public class MloToLayoutDefinitionXml : TemplateToLayoutDefinitionXml
    {
        /// <summary>
        /// Path.ChangeExtension replaces everything after the last dot, so "a.mlo" becomes
        /// "a.LayoutSummary.xml".
        /// </summary>
        public const string LayoutSummaryExtension = "LayoutSummary.xml";
        public const string LayoutClientInfoExtension = "LayoutClientInfo.xml";
        /// <summary>
        /// The spelling is part of the produced file names; changing it changes which files are
        /// written and found.
        /// </summary>
        public const string LayoutDefintionExtension = "LayoutDefintion.xml";
        private WellTypesManager wellTypesManager;
        #region Constructors
        public MloToLayoutDefinitionXml()
            : base()
        {
            // The default constructor builds the wells manager from a COM class id; that class
            // must be registered or creation fails here.
            wellTypesManager = (WellTypesManager)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("B2295F9E-2FE7-11D4-8359-0050DAE00239")));
        }

        public MloToLayoutDefinitionXml(WellTypesManager wtm)
        {
            // No null check: a null manager is passed on to the MLO loader as it is.
            wellTypesManager = wtm;
        }
        #endregion Constructors

        #region MLO->Layout Definition handling
        /// <summary>
        /// Convert an mlo to an layoutdefinition.xml.
        /// </summary>
        /// <param name="strMLOFile">the path to the mlo</param>
        /// <returns>the path of the generated xml file</returns>
        /// <remarks>The xml file has the same name as the MLO but with its extension replaced
        /// by LayoutDefintion.xml</remarks>
        public string ConvertMLOToLayoutDefintionXML(string strMLOFile, bool bRackMode)
        {
            var template = LoadMlo(strMLOFile);
            String strXMLFile = Path.ChangeExtension(strMLOFile, LayoutDefintionExtension);
            ConvertTemplateToLayoutDefinitionXML(template, strXMLFile, bRackMode);
            return strXMLFile;
        }

        #endregion MLO->Layout Definition handling

        #region MLO-> TypeGroupCountCSVString 
        public string ConvertTemplateToTypeGroupCountCSVString(string strMLOFile)
        {
            var template = LoadMlo(strMLOFile);
            return ConvertTemplateToTypeGroupCountCSVString(template);
        }
        #endregion MLO-> TypeGroupCountCSVString 

        #region MLO handling
        /// <summary>
        /// Load the input mlo file passed as a parameter
        /// </summary>
        /// <param name="strMLOFilePath">the target mlo file path</param>
        /// <returns>a Template</returns>
        /// <remarks>The Mlo Template file is editable in Transview, hence this allows 
        /// us to manipulate the plate layout info - handy for synchronising it to the corresponding
        /// xml (which is stored in the NormeRex database).</remarks>
        private Template LoadMlo(string strMLOFilePath)
        {
            Debug.Assert(!(string.IsNullOrEmpty(strMLOFilePath)));
            Debug.Assert(File.Exists(strMLOFilePath));

            //..although you might think the Template manager would provide a factory style load method
            //..that is NOT the case.
            Template template;
            try
            {
                // Any loader failure is rethrown as FileLoadException without the inner exception,
                // so the original cause is lost to callers.
                template = Manta2Helpers.LoadMLO(strMLOFilePath, wellTypesManager);
            }
            catch (Exception)
            {
                //..wrap the underlying exception as OUR load exception.  Handling at higher levels becomes
                //..a lot easier, ones' code doesn't have to follow the implementation of classes it is using.
                throw new FileLoadException("The MLO file: " + strMLOFilePath + " could not be loaded");
            }

            return template;
        }
        #endregion MLO handling

        #region Layout Summary Handling

        /// <summary>
        /// Convert an mlo to an layoutsummary.xml.
        /// </summary>
        /// <param name="strMLOFile">the path to the mlo</param>
        /// <returns>the path of the generated summary xml file</returns>
        /// <remarks>Do not confuse this with the layoutdefinition.xml.  This contains more info on the transview
        /// template, such that even empty wells' values are captured etc.</remarks>
        public string ConvertMLOToLayoutSummaryXML(string strMLOFile)
        {
            var template = LoadMlo(strMLOFile);
            String strXMLFile = Path.ChangeExtension(strMLOFile, LayoutSummaryExtension);
            ConvertTemplateToLayoutSummaryXML(template, strXMLFile);

            return strXMLFile;
        }

        #endregion Layout Summary Handling

        /// <summary>
        /// Writes to the caller's path, unlike the overload above that derives the name from the
        /// MLO path.
        /// </summary>
        public void ConvertMLOToLayoutSummaryXML(string strMLOFile, string outputFilePath)
        {
            var template = LoadMlo(strMLOFile);
            ConvertTemplateToLayoutSummaryXML(template, outputFilePath);
        }

        public string ConvertTemplateToLayoutClientInfoXml(string strMLOFile)
        {
            var template = LoadMlo(strMLOFile);
            string strXMLFile = Path.ChangeExtension(strMLOFile, LayoutClientInfoExtension);
            // The existing client-info file is removed before it is regenerated.
            FileHelpers.ZapFile(strXMLFile);
            ConvertTemplateToLayoutClientInfoXml(template, strXMLFile);
            return strXMLFile;
        }
    }
}
