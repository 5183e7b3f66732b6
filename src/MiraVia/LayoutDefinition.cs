/*
 * Reads and writes a layout definition document with XmlSerializer. The document holds a
 * description, sample types, layouts and a layouts sequence, and each concrete subclass adds an
 * overlays element of its own type. Load reads the root's Type attribute to choose which subclass
 * to deserialize. It then copies the layouts type into the sequence element, sorts the sample
 * types and builds a cache for each position. Save writes the instance's concrete type, clearing
 * the sequence element's inner type while serialization runs.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Xml.XPath;

namespace MiraVia {
    /// <summary>
    /// Both subclasses share this root name, so Load tells them apart only by the root's Type
    /// attribute.
    /// </summary>
    [XmlRoot("LayoutDefinition")]
    public abstract class LayoutDefinition {        
        [XmlIgnore]
        internal const string SchemaInstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        [XmlElement("Description")]
        public string DescriptionString;
        [XmlElement("SampleTypes")]
        public SampleTypes SampleTypesObject;
        [XmlElement("Layouts")]
        public Layouts LayoutsObject;
        [XmlElement("LayoutsSequence")]
        public LayoutsSequence LayoutsSequenceObject;

        protected LayoutDefinition() {
        }

        public virtual void Save(string strFilename) {
            Debug.Assert(!String.IsNullOrEmpty(strFilename));

            FileInfo fi = new FileInfo(strFilename);
            // The file is deleted first because OpenOrCreate does not truncate; otherwise a
            // shorter document written over a longer file would keep the old trailing bytes.
            if (fi.Exists)
                fi.Delete();
            XmlWriter xw = new XmlTextWriter(fi.Open(FileMode.OpenOrCreate, FileAccess.Write), System.Text.Encoding.UTF8);
            try {
                
                // Plate is only a fallback, used when there is no sequence element to restore.
                LayoutType lt = LayoutType.Plate;

                if (LayoutsSequenceObject != null && LayoutsSequenceObject.LayoutsElement != null)
                {
                    lt = LayoutsSequenceObject.LayoutsElement.LayoutsType;
                    // With the inner kind at None, the sequence element's Type attribute equals
                    // its "None" default, so the serializer leaves it out of the file.
                    LayoutsSequenceObject.LayoutsElement.InnerLayoutsType = BatchSettings.PlacementKind.None;
                }

                // GetType() serializes the concrete subclass, so its Overlays element is written
                // too.
                XmlSerializer xs = new XmlSerializer(this.GetType());
                xs.Serialize(xw, this);

                // Reassigning LayoutsType restores the inner kind in memory, because the
                // LayoutsType setter recomputes it from the saved value.
                if (LayoutsSequenceObject != null && LayoutsSequenceObject.LayoutsElement != null)
                    LayoutsSequenceObject.LayoutsElement.LayoutsType = lt;
            }
            finally {
                xw.Close();
            }
        }

        /// <summary>
        /// Routes through the virtual instance Save, so a subclass override applies.
        /// </summary>
        public static void Save(string strFilename, LayoutDefinition targetObject) {
            Debug.Assert(!String.IsNullOrEmpty(strFilename));
            Debug.Assert(targetObject != null);
       
            targetObject.Save(strFilename);
        }

        /// <summary>
        /// FileNotFoundException is thrown before parsing starts. Any later failure, such as an
        /// unknown Type name, a deserialization error or a missing SampleTypes element, is replaced
        /// by a single XmlException.
        /// </summary>
        public static LayoutDefinition Load(string path) {
            Debug.Assert(!String.IsNullOrEmpty(path));
          
            if (!File.Exists(path))
                throw new FileNotFoundException("file not found");

            LayoutDefinition retVal;
            try {
                XmlTextReader xr;
                XmlTextReader xr2;

                if (!path.Contains("<"))
                {
                    xr = new XmlTextReader(path);
                    xr2 = new XmlTextReader(path);
                }
                else
                {
                    MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(path));
                    xr = new XmlTextReader(ms);
                    xr2 = new XmlTextReader(ms);
                    ms.Close();
                }

                // With XmlResolver set to null, the readers do not resolve external entities or
                // DTDs.
                xr.XmlResolver = null;
                xr2.XmlResolver = null;

                // Both readers are moved onto the root element: xr2 only so its Type attribute can
                // be read, and xr so the serializer starts at the root.
                xr.Read();
                xr.MoveToContent();

                xr2.Read();
                xr2.MoveToContent();

                // A missing or empty Type means Pos, while a name outside OverlayType makes
                // Enum.Parse throw. For example, Type="SampleType" deserializes a
                // LayoutDefinitionSampleType.
                OverlayType ot = OverlayType.Pos;
                string strTemp = xr2.GetAttribute("Type");
                if (!String.IsNullOrEmpty(strTemp))
                    ot = (OverlayType)Enum.Parse(typeof(OverlayType), strTemp);
                switch (ot){
                    case OverlayType.Pos:
                        XmlSerializer xd = new XmlSerializer(typeof(LayoutDefinitionPos));
                        retVal = (LayoutDefinitionPos)xd.Deserialize(xr);
                        break;
                    case OverlayType.SampleType:
                        xd = new XmlSerializer(typeof(LayoutDefinitionSampleType));
                        retVal = (LayoutDefinitionSampleType)xd.Deserialize(xr);
                        break;
                    // Any other OverlayType value is read as the sample-type kind.
                    default:
                        xd = new XmlSerializer(typeof(LayoutDefinitionSampleType));
                        retVal = (LayoutDefinitionSampleType)xd.Deserialize(xr);
                        break;
                }
               
                xr.Close();
                xr2.Close();                

                // Save leaves out the sequence element's Type attribute, so its layouts type is
                // taken from the Layouts element after reading.
                if (retVal.LayoutsSequenceObject != null && retVal.LayoutsSequenceObject.LayoutsElement != null) {
                    if (retVal.LayoutsObject != null)
                        retVal.LayoutsSequenceObject.LayoutsElement.LayoutsType = retVal.LayoutsObject.LayoutsType;
                }

                // The sample types are sorted before SetupCache looks each one up by a position's
                // TypeId.
                retVal.SampleTypesObject.SortSampleTypes();
                retVal.SetupCache();
            }
            catch (System.Exception) {
                throw new System.Xml.XmlException("98bca21f5d484da1");
            }

            return retVal;
        }

        /// <summary>
        /// For every position in every layout, builds a CacheStructure from the sample type
        /// matching the position's TypeId, then has one shared replications processor apply it.
        /// LayoutsObject and SampleTypesObject must be non-null.
        /// </summary>
        public void SetupCache()
        {
            MiraVia.Caching.ReplicationsProcessor processor = new MiraVia.Caching.ReplicationsProcessor(this);

            for (int i = 0; i < LayoutsObject.Count; i++)
            {
                foreach(LayoutPos pos in LayoutsObject[i].Positions)
                {
                    pos.Cache = MiraVia.Caching.CacheStructure.GetInstance(this.SampleTypesObject.GetSampleTypeByTypeId(pos.TypeId), pos);
                    processor.ApplyCache(pos);
                }
            }
        }
    }

    [XmlRoot("LayoutDefinition")]
    public class LayoutDefinitionPos : LayoutDefinition {
        [XmlElement("Overlays")]
        public PosOverlays OverlaysObject;

        public LayoutDefinitionPos() {
        }

        /// <summary>
        /// Because of the as cast, this returns null instead of throwing when the file's Type
        /// selects the sample-type kind.
        /// </summary>
        public static LayoutDefinitionPos Load(string path)
        {
            return LayoutDefinition.Load(path) as LayoutDefinitionPos;
        }
    }

    [XmlRoot("LayoutDefinition")]
    public class LayoutDefinitionSampleType:LayoutDefinition{        
        [XmlElement("Overlays")]
        public SampleTypeOverlays OverlaysObject;

        public LayoutDefinitionSampleType() {            
        }

        /// <summary>
        /// Returns null when the file's Type selects the Pos kind.
        /// </summary>
        public static LayoutDefinitionSampleType Load(string path) {
            return LayoutDefinition.Load(path) as LayoutDefinitionSampleType;
        }       
    }
}
