/*
 * Stores .NET application settings in one XML file, user.settings, in the local app-data directory
 * that the locations service supplies, and creates that directory when it is missing. The XML
 * document is loaded on first use and then cached for the provider's lifetime; a missing or
 * unreadable file is replaced by a new document with a Settings root. GetPropertyValues reads from
 * this cached document, and SetPropertyValues updates its nodes and then saves the whole document.
 * Properties with a SettingsManageabilityAttribute sit directly under Settings, while all others
 * sit under a child element named after the machine, so one file holds separate values per
 * machine.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using WinFormsApplication = global::System.Windows.Forms.Application;

namespace NormeRex.Desktop.Explorer.Helpers
{
    public class PortableSettingsProvider : SettingsProvider
    {
        private const string SettingsRootName = "Settings";
        private const string SettingsFileName = "user.settings";
        private readonly INormeRexDesktopLocations locations;
        private readonly ILog log;
        private XmlDocument settingsDocument;

        public PortableSettingsProvider(INormeRexDesktopLocations locations, ILog log)
        {
            this.locations = locations ?? throw new ArgumentNullException("locations");
            this.log = log ?? throw new ArgumentNullException("log");
        }

        /// <summary>
        /// The name passed in is ignored, and the provider registers under ApplicationName instead.
        /// </summary>
        public override void Initialize(string name, NameValueCollection col) => base.Initialize(this.ApplicationName, col);

        public override string ApplicationName
        {
            // If ProductName is empty or only whitespace, the executable's file name without its
            // extension is used instead. The setter below throws away any value assigned to it.
            get => WinFormsApplication.ProductName.Trim().Length <= 0 ? Path.GetFileNameWithoutExtension(WinFormsApplication.ExecutablePath) : WinFormsApplication.ProductName;
            set
            {
            }
        }

        private INormeRexDesktopLocations Locations => this.locations;

        public ILog Log => this.log;

        public override string Name => "PortableSettingsProvider";

        private string GetSettingsFilePath() => Path.Combine(this.GetSettingsDirectory(), "user.settings");

        /// <summary>
        /// The directory is checked on every call, so a later Save always has a folder to write
        /// into, even if the folder was deleted while the program ran.
        /// </summary>
        private string GetSettingsDirectory()
        {
            string localAppData = Locations.LocalAppData;
            if (!Directory.Exists(localAppData))
                Directory.CreateDirectory(localAppData);
            return localAppData;
        }

        /// <summary>
        /// All values are written into the cached document first, and then the file is saved once.
        /// A failed save is only logged as a warning and is not rethrown, so the new values exist
        /// in memory but are not on disk.
        /// </summary>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection propvals)
        {
            foreach (SettingsPropertyValue current in propvals)
                this.SetValue(current);
            string settingsPath = this.GetSettingsFilePath();
            try
            {
                this.SettingsXml.Save(settingsPath);
            }
            catch (Exception ex)
            {
                this.Log.Warn("Failed to save user settings to " + settingsPath + ".", ex);
            }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(
            SettingsContext context,
            SettingsPropertyCollection props)
        {
            SettingsPropertyValueCollection propertyValueCollection = new SettingsPropertyValueCollection();
            foreach (SettingsProperty current in props)
            {
                // IsDirty is false because the value comes straight from storage. The string goes
                // into SerializedValue, and SettingsPropertyValue turns it into the property's
                // type when it is read.
                SettingsPropertyValue propertyValue = new SettingsPropertyValue(current)
                {
                    IsDirty = false,
                    SerializedValue = this.GetValue(current)
                };
                propertyValueCollection.Add(propertyValue);
            }
            return propertyValueCollection;
        }

        private XmlDocument SettingsXml
        {
            get
            {
                if (this.settingsDocument != null)
                    return this.settingsDocument;
                string settingsPath = this.GetSettingsFilePath();
                this.settingsDocument = this.LoadXml(settingsPath);
                // When LoadXml returns null, an empty document is cached in its place. Later calls
                // therefore never try to reload the file.
                return this.settingsDocument ?? (this.settingsDocument = PortableSettingsProvider.CreateEmptyDocument());
            }
        }

        /// <summary>
        /// A missing file and a file that fails to load (which is logged as an error) both return
        /// null, so SettingsXml handles the two cases the same way.
        /// </summary>
        private XmlDocument LoadXml(string path)
        {
            if (!File.Exists(path))
                return null;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(path);
                return xmlDocument;
            }
            catch (Exception ex)
            {
                this.Log.Error("Failed to load XML from " + path + ".", ex);
            }
            return null;
        }

        private static XmlDocument CreateEmptyDocument()
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlDeclaration node = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
            xmlDocument.AppendChild(node);
            XmlNode xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, "Settings", "");
            xmlDocument.AppendChild(xmlNode);
            return xmlDocument;
        }

        private string GetValue(SettingsProperty property)
        {
            // A failed query falls back to DefaultValue, as does a node that is simply absent.
            string str = property.DefaultValue?.ToString() ?? "";
            try
            {
                if (PortableSettingsProvider.IsRoaming(property))
                {
                    XmlNode xmlNode = this.SettingsXml.SelectSingleNode("Settings/" + property.Name);
                    if (xmlNode != null)
                        str = xmlNode.InnerText;
                }
                else
                {
                    // Example: on a machine named PC1, a non-roaming property Width is read from
                    // Settings/PC1/Width, and a roaming one is read from Settings/Width.
                    XmlNode xmlNode = this.SettingsXml.SelectSingleNode("Settings/" + Environment.MachineName + "/" + property.Name);
                    if (xmlNode != null)
                        str = xmlNode.InnerText;
                }
            }
            catch (Exception ex)
            {
                this.Log.Warn("GetValue for " + property.Name + " failed.", ex);
            }
            return str;
        }

        private void SetValue(SettingsPropertyValue propertyValue)
        {
            // The path is built from the outside in: the Settings root, then the machine element
            // for non-roaming properties, then the property element. Each level is reused if it
            // exists and appended if not.
            XmlNode node1 = PortableSettingsProvider.SelectNode(this.SettingsXml, "Settings") ?? this.SettingsXml.AppendChild(this.SettingsXml.CreateElement("Settings"));
            if (!PortableSettingsProvider.IsRoaming(propertyValue.Property))
                node1 = PortableSettingsProvider.SelectNode(node1, Environment.MachineName) ?? node1.AppendChild(this.SettingsXml.CreateElement(Environment.MachineName));
            XmlNode node2 = PortableSettingsProvider.SelectNode(node1, propertyValue.Name);
            if (node2 == null)
                node2 = node1.AppendChild(this.SettingsXml.CreateElement(propertyValue.Name));
            // A null serialized value is stored as empty element text.
            node2.InnerText = propertyValue.SerializedValue?.ToString() ?? "";
        }

        /// <summary>
        /// Any exception from the XPath query is turned into null, so SetValue treats a failed
        /// query like a missing node and appends a new element.
        /// </summary>
        private static XmlNode SelectNode(XmlNode parent, string xpath)
        {
            try
            {
                return parent.SelectSingleNode(xpath);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The property's attribute dictionary is searched for a SettingsManageabilityAttribute.
        /// Only its presence counts; its value is never checked. The enumerator is disposed in
        /// finally only when it implements IDisposable.
        /// </summary>
        private static bool IsRoaming(SettingsProperty property)
        {
            IDictionaryEnumerator enumerator = property.Attributes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    if ((((Attribute)((DictionaryEntry)enumerator.Current).Value) as SettingsManageabilityAttribute) != null)
                        return true;
                }
            }
            finally
            {
                if (enumerator is IDisposable disposable)
                    disposable.Dispose();
            }
            return false;
        }
    }
}
