/*
 * Builds an IEP file from an XML descriptor. CreateIEP reads the IEPInfo root for the assay name,
 * the APR and raw-data file names and the MLO settings, loads the protocol against a fresh well
 * types manager, and fills its Example properties. SetupMHT fills an HTML template from the
 * descriptor and the protocol's transforms, then packs it as MHT with the Chilkat component
 * unlocked in the constructor. CreateDefaultPreview imports the raw data, calculates results and
 * stores a prebuilt report. The protocol is then saved, and a productFile XML fragment is
 * returned. strAssayName is shared state: CreateIEP assigns it before CreateHTML reads it.
 */
using System;
using System.Text;
using MAPLUGINSRVRLib;
using MADMINLib;
using MAPLUGINUTLITITESLib;
using MASSDATALib;
using MREADERPLUGINLib;
using MHLDLib;
using DRCCLib;
using DLogs;
using System.Xml;
using TRANSFORMSLib;
using TEMPLATESLib;
using MIMPORTSLib;
using MIMPORTUTLITIESLib;
using MREPORTLib;
using MCREADINGSLib;
using System.IO;
using CHILKATMHTLib;
using QuavaRia;

namespace Manta2Integration
{
    /// <summary>
    /// One instance holds one unlocked MHT component and the assay name from its latest CreateIEP
    /// call, so calls on the same instance share that state.
    /// </summary>
    public class IEPCreator
    {
        private string normeRexLocalRoot;

        /// <summary>
        /// When null or empty, GetMHTTemplateFolder reads templates from the application base
        /// folder; otherwise it reads them from this root's App_Data subfolder.
        /// </summary>
        public string NormeRexLocalRoot
        {
            get { return normeRexLocalRoot; }
            set { normeRexLocalRoot = value; }
        }

        private MantaPreferences mantaPrefs = new MantaPreferences();

        private CHILKATMHTLib.ChilkatMHT chilkatMHT = new CHILKATMHTLib.ChilkatMHT();
        /// <summary>
        /// Empty until CreateIEP reads the IEPInfo name attribute. CreateHTML substitutes it for
        /// the assay title placeholder.
        /// </summary>
        string strAssayName = "";

        public IEPCreator()
        {
            bool bUnlockSuccess;

            // A return of 1 means success. Any other value throws with the component's last error
            // text, so a constructed instance always has an unlocked component.
            bUnlockSuccess = chilkatMHT.UnlockComponent("CHILKAT_MHT_UNLOCK_CODE") == 1;
            if (bUnlockSuccess != true)
            {
                throw new ApplicationException("Error with ChilkatMHT component: " + chilkatMHT.LastErrorText);
            }
        }

        /// <summary>
        /// All file names in the descriptor are resolved against its folder. The IEP itself is
        /// written to strIEPOutputFilename; the returned string is only a productFile element. When
        /// bCreateWorkOut25 is true, alternative MLOs are skipped and the protocol is stamped as
        /// WorkOut.
        /// </summary>
        public string CreateIEP(string strXMLFullPath, bool bCreateWorkOut25, string strIEPOutputFilename)
        {
            // The build number is used only in the Manta branch of the productFile fragment.
            int nMantaBN = Manta2Helpers.GetMantaBuildNumber();
            string strFolder = Path.GetDirectoryName(strXMLFullPath);

            // open xml
            XmlDocument xmlDoc = new XmlDocument();
            // IEPInfo must be the root element. The attribute indexer returns null for a missing
            // name, aprFilename or rawDataFilename, so the Value access below then throws
            // NullReferenceException.
            xmlDoc.Load(strXMLFullPath);
            XmlNode xmlIEPInfo = xmlDoc.SelectSingleNode("IEPInfo");
            strAssayName = xmlIEPInfo.Attributes["name"].Value.ToString();
            // For example, descriptor C:\iep\info.xml with aprFilename a.apr gives C:\iep\a.apr.
            string strFullAPRPath = Path.Combine(strFolder, xmlIEPInfo.Attributes["aprFilename"].Value.ToString());
            string strFullRawDataPath = Path.Combine(strFolder, xmlIEPInfo.Attributes["rawDataFilename"].Value.ToString());

            // The MLOs element is required. It may have no AlternativeMLO children, which leaves
            // ExampleUseAlternativeMLOs false.
            XmlNode xmlMLOs = xmlIEPInfo.SelectSingleNode("MLOs");
            XmlNodeList xmlAlternativeMLOList = xmlMLOs.SelectNodes("AlternativeMLO");

            // create apr
            // create the empty wtm
            WellTypesManager wellTypesManager = new WellTypesManager();

            // Load up the APR, with this wellTypesmaanger so it the APR uses this one
            AssayProtocol assayProtocol = Manta2Helpers.LoadAprWithSpecifiedWtm(strFullAPRPath, wellTypesManager);

            // Ensure that this protocol can import the raw data successfully
            IReadConfigurationMantaUsage mantaUsage = assayProtocol.MantaUsage as IReadConfigurationMantaUsage;

            // Only importing protocols are accepted, because the raw data file becomes the example
            // import text that CreateDefaultPreview runs through the protocol's import script.
            if (mantaUsage.IsImported == false)
            {
                throw new ApplicationException("This protocol is not an importing protocol.  Only protocols which import can be converted to IEP.  Use Manta/WorkOut to convert this to a protocol which imports. ");
            }

            // Switches the protocol to example mode. The Example properties set below hold the
            // assay name, raw data text, MLO options, MHT page and prebuilt preview.
            assayProtocol.ExampleMode = true;
            assayProtocol.ExampleDescription = strAssayName;

            // The whole raw data file is stored as text. CreateDefaultPreview later imports from
            // this same string.
            assayProtocol.ExampleImportText = ReadFromFile(strFullRawDataPath);

            // Alternative MLOs are used only for Manta output. WorkOut output, or an empty
            // AlternativeMLO list, clears the flag instead.
            if (bCreateWorkOut25 == false && xmlAlternativeMLOList.Count > 0)
            {
                assayProtocol.ExampleUseAlternativeMLOs = true;
                TemplatesCollection alternativeMLOs = new TemplatesCollection();
                // Each MLO is loaded against the protocol's own well types manager, so the
                // protocol and all alternative MLOs share well types.
                alternativeMLOs.WellTypesManager = wellTypesManager;
                foreach (XmlNode xmlAlternativeMLO in xmlAlternativeMLOList)
                {
                    string strMLOPath = Path.Combine(strFolder, xmlAlternativeMLO.Attributes["Filename"].Value.ToString());
                    TEMPLATESLib.Template mlo = Manta2Helpers.LoadMLO(strMLOPath, wellTypesManager);
                    // Name is replaced by ShortName before the MLO joins the collection.
                    mlo.Name = mlo.ShortName;
                    alternativeMLOs.AddItem(mlo);
                }
                assayProtocol.ExampleAlternativeMLOs = alternativeMLOs;
            }
            else
            {
                assayProtocol.ExampleUseAlternativeMLOs = false;
            }

            // A missing attribute counts as false. A present value must be accepted by bool.Parse,
            // or this throws.
            assayProtocol.ExampleUseUserMLOs = GetBoolFromAttrib(xmlMLOs.Attributes["userMLOs"]);
            assayProtocol.ExampleUserMLOsMultiPlate = GetBoolFromAttrib(xmlMLOs.Attributes["userMLOsMultiPlate"]);

            if (assayProtocol.ExampleUseUserMLOs)
            {
                // userMLOsDescription is read only when userMLOsCondition exists, and in that case
                // it is required as well.
                if (xmlMLOs.Attributes["userMLOsCondition"] != null)
                {
                    assayProtocol.ExampleUserMLOsCondition = xmlMLOs.Attributes["userMLOsCondition"].Value.ToString();
                    assayProtocol.ExampleUserMLOsDescription = xmlMLOs.Attributes["userMLOsDescription"].Value.ToString();
                }
            }

            // Apply the correct template to the IEP - either alternativeMLO or user MLO
            //    - otherwise we have a problem with the reader map
            TEMPLATESLib.Template templateFromAssayProtocol = Manta2Helpers.GetTemplateFromAssayProtocol(assayProtocol);

            // Set up default sample ids - we can't get M30 to display short names properly, but maybe there will be
            // a gloablid setting on the client which decides whether they are displayed, when using the M25 library?
            templateFromAssayProtocol.DefaultSampleIDs();

            // SetupMHT relies on strAssayName, assigned earlier in this method, for the page
            // title.
            assayProtocol.ExampleMHT = SetupMHT(xmlDoc, assayProtocol);

            // Runs a full import, calculation and report build over the example data. Any failure
            // throws before the existing output file is deleted below.
            CreateDefaultPreview(assayProtocol);

            if (bCreateWorkOut25 == true)
            {
                // Make this protocol believe it was created with workout APR 25.0.1036
                assayProtocol.SkipVersionCheck = true;
                // Build 428 here matches the build attribute written into the WorkOut branch of
                // the productFile fragment.
                assayProtocol.SetVersionInformation(1036, 428);
            }

            assayProtocol.CreatePreview = false;

            // Removes any existing output file before the protocol is saved.
            FileHelpers.ZapFile(strIEPOutputFilename);
            Manta2Helpers.Save(strIEPOutputFilename, assayProtocol);

            StringWriter stringWriter = new StringWriter();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Indent = true;
            // Only the element is emitted, for example <productFile product="Manta" build="..."
            // version="2.5" filename="a.apr" />.
            xmlWriterSettings.OmitXmlDeclaration = true;
            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
            {
                xmlWriter.WriteStartElement("productFile");
                if (bCreateWorkOut25 == true)
                {
                    xmlWriter.WriteAttributeString("product", "WorkOut");
                    xmlWriter.WriteAttributeString("build", "428");
                }
                else
                {
                    xmlWriter.WriteAttributeString("product", "Manta");
                    xmlWriter.WriteAttributeString("build", nMantaBN.ToString());
                }
                xmlWriter.WriteAttributeString("version", "2.5");
                // filename names the source APR, not the IEP written to strIEPOutputFilename.
                xmlWriter.WriteAttributeString("filename", Path.GetFileName(strFullAPRPath));
                xmlWriter.WriteEndElement();
                xmlWriter.Close();
            }

            return stringWriter.ToString();
        }

        /// <summary>
        /// Requires ExampleImportText and the protocol's import script. Imports the text into
        /// readings, calculates results, builds a preview-mode report and stores the MHT text as
        /// ExamplePrebuiltPreview.
        /// </summary>
        private void CreateDefaultPreview(AssayProtocol assayProtocol)
        {
            MIMPORTSLib.ImportScript importScript = new MIMPORTSLib.ImportScript();
            importScript.DataToImport = assayProtocol.ExampleImportText;
            IReadConfigurationMantaUsage mantaUsage = (IReadConfigurationMantaUsage)assayProtocol.MantaUsage;
            importScript.LoadFromBSTR(mantaUsage.ImportScriptText);

            // Incompatible data throws before any readings or results are created.
            if (!importScript.CheckIsCompatible())
            {
                throw new ApplicationException("The default raw data is not compatible");
            }

            TEMPLATESLib.Template templateFromAssayProtocol = Manta2Helpers.GetTemplateFromAssayProtocol(assayProtocol);

            Readings readings = new Readings();

            if (!importScript.ImportToReadings(0, templateFromAssayProtocol, mantaUsage, readings))
            {
                throw new ApplicationException("Error importing default raw data: " + importScript.ImportErrorMsg);
            }

            AssayResults assayResults = new AssayResults();
            assayResults.Init(assayProtocol, readings);
            assayResults.Calculate();

            Manta2Helpers.SetupHiddenTransformControls(assayProtocol, templateFromAssayProtocol, assayResults);

            MREPORTLib.ReportBuilder reportBuilder = new ReportBuilder();

            reportBuilder.PreviewMode = true;
            reportBuilder.PreviewModeTableOnly = false;
            reportBuilder.ReportHelpLinkText = "";
            reportBuilder.ReportHelpLinkUrl = "";
          
            // Only a temp name with an .mht extension is chosen here. Build receives it by ref and
            // may return a different name.
            string mhtOutputfilename = Path.ChangeExtension(QuavaRia.FileHelpers.CreateTempFilename(), "mht");

            string strSuggestWebPagePath = "";

            System.Diagnostics.Debug.Assert(!File.Exists(mhtOutputfilename));
            int buildResult = reportBuilder.Build(assayResults, 0, false, ref mhtOutputfilename, ref strSuggestWebPagePath, null);

            // If the builder returned an .htm name, a placeholder preview is stored and
            // buildResult is not checked.
            if (mhtOutputfilename.Contains(".htm"))
            {
                assayProtocol.ExamplePrebuiltPreview = "<html><body>Preview not available</body></html>";
            }
            else
            {
                // 1 means success: the MHT text is read and the temp file deleted. -1 and -2 throw
                // specific messages, and any other value throws a general failure.
                if (buildResult == 1)
                {
                    System.Diagnostics.Debug.Assert(File.Exists(mhtOutputfilename));
                    assayProtocol.ExamplePrebuiltPreview = ReadFromFile(mhtOutputfilename);
                    FileHelpers.ZapFile(mhtOutputfilename);
                }
                else if (buildResult == -1)
                {
                    throw new ApplicationException("Failed to create report - MHT failed to create: " + mhtOutputfilename);
                }
                else if (buildResult == -2)
                {
                    throw new ApplicationException("Failed to create report -  if some of the linked files do not exist - this means that the calculations should be remade");
                }
                else
                {
                    throw new ApplicationException("Failed to create report");
                }
            }
            // Reached only on the placeholder or success paths, since every failure branch throws
            // first.
            Manta2Helpers.RemoveAllMantaTempFiles();
        }

        /// <summary>
        /// Overwrites any file of the same name in the destination. Returns the new path so the
        /// caller can delete the copy later.
        /// </summary>
        private string CopyFileToFolder(string strSourceFilename, string strDestFolder)
        {
            string strDestFullPath = Path.Combine(strDestFolder, Path.GetFileName(strSourceFilename));

            FileHelpers.ZapFile(strDestFullPath);
            File.Copy(strSourceFilename, strDestFullPath);
            return strDestFullPath;
        }

        /// <summary>
        /// Writes the filled HTML to a temp file and copies tubes.gif and footer.css from the
        /// template folder beside it before Chilkat packs it. Converts the result into a second
        /// temp file and returns that MHT as a string.
        /// </summary>
        private string SetupMHT(XmlDocument xmlDoc, AssayProtocol assayProtocol)
        {
            // GetTempFileName creates an empty file, which CreateHTML then overwrites with the
            // filled template.
            string strTempHTMLFilename = Path.GetTempFileName();
            CreateHTML(xmlDoc, assayProtocol.TransformManager as TransformManager, strTempHTMLFilename);

            // copy image file to same folder
            string strTempImageFullPath = CopyFileToFolder(Path.Combine(GetMHTTemplateFolder(), "tubes.gif"), Path.GetDirectoryName(strTempHTMLFilename));
            string strTempCSSFullPath = CopyFileToFolder(Path.Combine(GetMHTTemplateFolder(), "footer.css"), Path.GetDirectoryName(strTempHTMLFilename));

            string strTempMHTFilename = Path.GetTempFileName();

            // A return of 1 means success. Any other value throws with the target name and
            // Chilkat's error text.
            bool bSuccess = chilkatMHT.GetAndSaveMHT(strTempHTMLFilename, strTempMHTFilename) == 1;
            if (bSuccess != true)
            {
                throw new ApplicationException("Error producing MHT file: " + strTempMHTFilename + " " + chilkatMHT.LastErrorText);
            }
            string strMHT = ReadFromFile(strTempMHTFilename);

            // The four temp files are deleted only after the MHT text is in memory.
            FileHelpers.ZapFile(strTempMHTFilename);

            // clean up
            FileHelpers.ZapFile(strTempHTMLFilename);
            FileHelpers.ZapFile(strTempImageFullPath);
            FileHelpers.ZapFile(strTempCSSFullPath);


            return strMHT;
        }

        /// <summary>
        /// For example, root C:\site gives C:\site\App_Data\IEP Template, while an empty root gives
        /// the base directory plus IEP Template.
        /// </summary>
        private string GetMHTTemplateFolder()
        {
            string strReferenceFolder = "";
            if (string.IsNullOrEmpty(NormeRexLocalRoot))
            {
                strReferenceFolder = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                strReferenceFolder = Path.Combine(NormeRexLocalRoot, "App_Data");
            }
            return Path.Combine(strReferenceFolder, "IEP Template");
        }

        private void CreateHTML(XmlDocument xmlDoc, TransformManager transformManager, string strHTMLFilename)
        {
            string strTemplateFilename = Path.Combine(GetMHTTemplateFolder(), "NormeRexIEPMHTTemplate.txt");
            string strHTML = ReadFromFile(strTemplateFilename);

            System.Diagnostics.Debug.Assert(this.strAssayName.Length > 0);
            strHTML = strHTML.Replace("!!!ASSAY TITLE!!!", this.strAssayName);
            strHTML = strHTML.Replace("!!!ASSAY OVERVIEW!!!", xmlDoc.SelectSingleNode("IEPInfo/Overview").InnerText);
            string caption = "";

            // Each TransParam names a configured transform by index, and each one adds one edit
            // link. No TransParam nodes means the links placeholder becomes empty.
            XmlNodeList xmlEditableTransParamNodeList = xmlDoc.SelectNodes("IEPInfo/TransParams/TransParam");
            TransformCollection transformCollection = transformManager.Configured as TransformCollection;
            StringBuilder stringBuilder = new StringBuilder();
            foreach (XmlNode xmlEditableTransParamNode in xmlEditableTransParamNodeList)
            {
                // TransNum must parse as an integer and is passed straight to Item as the index
                // into the configured transforms.
                int nTransNum = int.Parse(xmlEditableTransParamNode.Attributes["TransNum"].Value);
                ITransform xTrans = transformCollection.Item(nTransNum) as ITransform;


                // A missing EditText attribute makes Value throw, and the catch falls back to the
                // transform name followed by " parameters".
                try
                {
                    caption = xmlEditableTransParamNode.Attributes["EditText"].Value;
                }
                catch (Exception)
                {
                    caption = xTrans.Name + " parameters";
                }

                string CLSID = GetPropPageCLSIDFromTransformCLSID(xTrans);

                // For example, TransNum 2 gives an href of EditTrans,2,{page CLSID}, followed by
                // "Click here to edit" and the caption.
                string strTransformLink = "<p><font face=\"Tahoma\" size=\"2\"><a href=\"EditTrans," + nTransNum.ToString() + "," + CLSID + "\">Click here</a> to edit " + caption + ".</p></font>";
                stringBuilder.Append(strTransformLink);
            }
            strHTML = strHTML.Replace("!!!TRANSFORM LINKS!!!", stringBuilder.ToString());

            string strCopyright = "";
            XmlNode xmlCopyright = xmlDoc.SelectSingleNode("IEPInfo/Copyright");
            if (xmlCopyright != null)
            {
                strCopyright = xmlCopyright.InnerText;
            }
 
            strHTML = strHTML.Replace("!!!COPYRIGHT!!!", strCopyright);


            WriteToFile(strHTML, strHTMLFilename);
        }

        /// <summary>
        /// Maps a transform CLSID to the property page CLSID used in its edit link. Any unlisted
        /// CLSID throws, so every TransParam must refer to a transform matched here.
        /// </summary>
        private string GetPropPageCLSIDFromTransformCLSID(ITransform transform)
        {
            switch (transform.CLSID)
            {
                case "{249385FE-3D4F-11D5-84BB-0050DAE00239}":
                    return "{D192E229-3D56-11D5-84BB-0050DAE00239}"; // easy calibration
                case "{AF2E88D6-9FA3-42E8-B259-145ED6611337}":
                    return "{78985CFE-1CE5-4953-8F0F-C904A37AF1FA}"; // multiply by mass correction
                case "{AB0C2445-DBF9-48B1-AB9F-59EFA4AAB2BB}":
                    return "{DF78F956-161E-49E8-A9E9-9CB5287234F4}"; // Transform 3B
                case "{69870F99-0739-4DE2-A592-01AAD3F94B0F}":
                    return "{D274FD9F-FCEA-42F9-9DBC-301C883B735B}"; // Transform 4
                case "{???????????????????????????????????5}":
                    return "{E6ED3D90-F88F-11D4-847C-0050DAE00239}"; // Transform 5
                default:
                    throw new ApplicationException("The default property page to use is unknown for the transform: " + transform.Name + " CLSID: " + transform.CLSID);
            }

        }

        /// <summary>
        /// A null attribute means false. Otherwise only strings bool.Parse accepts, such as True or
        /// false, are valid.
        /// </summary>
        private bool GetBoolFromAttrib(XmlAttribute xmlAttribute)
        {
            if (xmlAttribute == null) return false;
            return bool.Parse(xmlAttribute.Value.ToString());
        }

        /// <summary>
        /// StreamReader detects a byte order mark and otherwise reads the file as UTF-8.
        /// </summary>
        private string ReadFromFile(string strFilename)
        {
            using (StreamReader reader = new StreamReader(strFilename))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// StreamWriter overwrites any existing file and writes UTF-8 without a byte order mark.
        /// </summary>
        private void WriteToFile(string str, string strFilename)
        {
            using (StreamWriter writer = new StreamWriter(strFilename))
            {
                writer.Write(str);
            }
        }

    }
}
