using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Windows.Media;

namespace MiraVia
{
    //SampleTypes
    [XmlRoot("GSTL")]
    public class GSTL
    {

        //SampleTypes
        private SampleTypes m_SampleTypes = new SampleTypes();

        public GSTL(): base()
        {
            
        }

        [XmlElement("SampleTypes")]
        public SampleTypes SampleTypesObject
        {
            get { return m_SampleTypes; }
            // The setter lets XmlSerializer assign the SampleTypes object it builds during Load,
            // and lets callers swap the whole list.
            set { m_SampleTypes = value; }
        }

        /// <summary>
        /// Derived from the list, so kept out of the XML.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get { return SampleTypesObject.Count; }
        }

        #region Accessors
        /// <summary>
        /// gets the colour associated with a Sample Type
        /// </summary>
        /// <param name="typeId">local id of sample</param>
        /// <returns>Colour</returns>
        public Color GetSampleTypeColour(int typeId)
        {
            // typeId is the local int Id; string global Ids are looked up by the ByIdGlobal
            // methods.
            Debug.Assert(typeId >= 0);
            return SampleTypesObject.GetSampleColour(typeId);
        }

        /// <summary>
        /// gets the InherentType associated with a Sample Type
        /// </summary>
        /// <param name="typeId">local id of sample</param>
        /// <returns>InherentType</returns>
        public InherentType GetSampleTypeInherentType(int typeId)
        {
            Debug.Assert(typeId >= 0);
            return SampleTypesObject.GetSampleInherentType(typeId);
        }

        /// <summary>
        /// gets the Name associated with a Sample Type
        /// </summary>
        /// <param name="typeId">local id of sample</param>
        /// <returns>String Name</returns>
        public string GetSampleTypeName(int typeId)
        {
            Debug.Assert(typeId >= 0);
            return SampleTypesObject.GetSampleName(typeId);
        }

        /// <summary>
        /// get the counter number associated with a Sample Type
        /// </summary>
        /// <param name="typeId">local id of sample</param>
        /// <returns>int</returns>
        public int GetSamplePopulationNum(int typeId)
        {
            Debug.Assert(typeId >= 0);
            return SampleTypesObject.GetSamplePopulationNum(typeId);
        }

        /// <summary>
        /// set the SampleType
        /// </summary>
        /// <param name="newSampleType">SampleType type</param>
        public void SetSampleType(SampleType newSampleType)
        {
            Debug.Assert(newSampleType != null);
            SampleTypesObject.SetSampleType(newSampleType);
        }

        /// <summary>
        /// Save the Colour of a sample Type
        /// </summary>
        /// <param name="typeId">local id of sample</param>
        /// <param name="sampleTypeColour">Colour</param>
        public void SetSampleTypeColour(int typeId, Color sampleTypeColour)
        {
            Debug.Assert(typeId >= 0);
            SampleTypesObject.SetSampleColour(typeId, sampleTypeColour);
        }

        /// <summary>
        /// Save the InherentType of a sample Type
        /// </summary>
        /// <param name="typeId">local id of sample</param>
        /// <param name="inhType">InherentType</param>
        public void SetSampleTypeInherentType(int typeId, InherentType inhType)
        {
            Debug.Assert(typeId >= 0);
            SampleTypesObject.SetSampleInherentType(typeId, inhType);
        }

        /// <summary>
        /// Save the Name of a sample Type
        /// </summary>
        /// <param name="typeId">local id of sample</param>
        /// <param name="name">string Name</param>
        public void SetSampleTypeName(int typeId, string name)
        {
            Debug.Assert(typeId >= 0);
            Debug.Assert(!string.IsNullOrEmpty(name));
            SampleTypesObject.SetSampleName(typeId, name);
        }
        /// <summary>
        /// Save the counter name of a sample Type
        /// </summary>
        /// <param name="typeId">local id of sample</param>
        /// <param name="population">string counter</param>
        public void SetSamplePopulationNum(int typeId, int population)
        {
            Debug.Assert(typeId >= 0);
            Debug.Assert(population >= 0);
            SampleTypesObject.SetSamplePopulationNum(typeId, population);
        }

        /// <summary>
        /// check if the current gstl has a specified Id
        /// </summary>
        /// <param name="id">sample id</param>
        /// <returns>true if exist</returns>
        public bool HasId(int id)
        {
            Debug.Assert(id >= 0);
            for (int i = 0; i < SampleTypesObject.SampleTypesList.Count; i++)
                if (SampleTypesObject.SampleTypesList[i].Id == id)
                    return true;
            return false;
        }

        /// <summary>
        /// check if the current gstl has a specified global Id
        /// </summary>
        /// <param name="idGlobal">sample id</param>
        /// <returns>true if exist</returns>
        public bool HasIdGlobal(string idGlobal)
        {
            Debug.Assert(!string.IsNullOrEmpty(idGlobal));
            for (int i = 0; i < SampleTypesObject.SampleTypesList.Count; i++)
                if (SampleTypesObject.SampleTypesList[i].IdGlobal == idGlobal)
                    return true;
            return false;
        }

        /// <summary>
        /// check if the current gstl has a specified name
        /// </summary>
        /// <param name="name">sample name</param>
        /// <returns>true if exist</returns>
        public bool HasSampleTypeName(string name)
        {
            Debug.Assert(!string.IsNullOrEmpty(name));
            for (int i = 0; i < SampleTypesObject.Count; i++)
                if (SampleTypesObject[i].Name == name)
                    return true;
            return false;
        }

        /// <summary>
        /// gets the sample id associated with a Sample Type, by it's name
        /// search through the sample list
        /// </summary>
        /// <param name="typeName">string name of sample</param>
        /// <returns>n LOSE int id of sample</returns>
        public int GetTypeIdByName(string typeName)
        {
            Debug.Assert(!string.IsNullOrEmpty(typeName));
            for (int i = 0; i < SampleTypesObject.SampleTypesList.Count; i++)
                if (SampleTypesObject.SampleTypesList[i].Name == typeName)
                    return SampleTypesObject.SampleTypesList[i].Id;
            // A missing name returns 0, the same value as a real type with Id 0, so pair this with
            // HasSampleTypeName when 0 is a valid Id.
            return 0;
        }

        public string GetTypeIdGlobalByName(string typeName)
        {
            Debug.Assert(!string.IsNullOrEmpty(typeName));
            for (int i = 0; i < SampleTypesObject.SampleTypesList.Count; i++)
                if (SampleTypesObject.SampleTypesList[i].Name == typeName)
                    return SampleTypesObject.SampleTypesList[i].IdGlobal;
            // Unlike GetTypeIdByName, a missing name yields null here.
            return null;
        }

        /// <summary>
        /// Get the full sample info by Id
        /// </summary>
        /// <param name="id">sample local id</param>
        /// <returns>SampleType object</returns>
        public SampleType GetSampleTypeById(int id)
        {
            Debug.Assert(id >= 0);

            // Returns the first entry with this Id; nothing here prevents two entries sharing an
            // Id.
            for (int i = 0; i < SampleTypesObject.SampleTypesList.Count; i++)
                if (SampleTypesObject.SampleTypesList[i].Id == id)
                    return SampleTypesObject.SampleTypesList[i];
            return null;
        }

        public SampleType GetSampleTypeByIdGlobal(string id)
        {
            Debug.Assert(!string.IsNullOrEmpty(id));

            for (int i = 0; i < SampleTypesObject.SampleTypesList.Count; i++)
                if (SampleTypesObject.SampleTypesList[i].IdGlobal == id)
                    return SampleTypesObject.SampleTypesList[i];
            return null;
        }

        /// <summary>
        /// gets the Unknown sample colour
        /// </summary>
        /// <returns>unk colour</returns>
        [XmlIgnore]
        public Color UnknownColour
        {
            get
            {
                // This relies on a type named TypeFactory.UNKNOWN_NAME being present. If it is
                // missing, the Id 0 type's colour is returned, or a NullReferenceException is
                // thrown when no Id 0 exists either.
                return GetSampleTypeById(GetTypeIdByName(TypeFactory.UNKNOWN_NAME)).Colour;
            }
        }

        /// <summary>
        /// gets the Unused sample colour
        /// </summary>
        /// <returns>unused colour</returns>
        [XmlIgnore]
        public Color UnusedColour
        {
            get
            {
                // Same lookup as UnknownColour, with the same fallback to Id 0 when the unused
                // type is missing.
                return GetSampleTypeById(GetTypeIdByName(TypeFactory.UNUSED_NAME)).Colour;
            }
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Save / Serialize on xml file
        /// </summary>
        /// <param name="strFilename">file name path</param>
        public virtual void Save(string strFilename)
        {
            Debug.Assert(!string.IsNullOrEmpty(strFilename));
            FileInfo fileInfoObj = new FileInfo(strFilename);
            // Deleting first matters because OpenOrCreate does not truncate, so a shorter document
            // would leave old trailing bytes. FileInfo.Delete does nothing when the file is
            // absent.
            fileInfoObj.Delete();
            XmlWriter writer = new XmlTextWriter(fileInfoObj.Open(
                FileMode.OpenOrCreate, FileAccess.Write), System.Text.Encoding.UTF8);
            try
            {
                // GetType() rather than typeof(GSTL), so a derived class's own members are written
                // too.
                System.Xml.Serialization.XmlSerializer writerObj = new System.Xml.Serialization.XmlSerializer(GetType());
                writerObj.Serialize(writer, this);
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// Save GSTL object on xml file
        /// </summary>
        /// <param name="strFilename">file name path</param>
        /// <param name="targetObject">what GSTL to save</param>
        public static void Save(string strFilename, GSTL targetObject)
        {
            Debug.Assert(!string.IsNullOrEmpty(strFilename));
            Debug.Assert(targetObject != null);

            targetObject.Save(strFilename);
        }

        /// <summary>
        /// Load a gstl file from memory or disk
        /// </summary>
        /// <param name="path">as string</param>
        /// <returns>the GSTL object</returns>
        public static GSTL Load(string path)
        {
            Debug.Assert(!string.IsNullOrEmpty(path));

            GSTL saveObj;
            XmlSerializer serializer;
            XmlReader reader;
            MemoryStream stream = null;
            // Any argument containing "SampleType" is parsed as XML text rather than opened as a
            // file, because serialized content always holds the SampleTypes element. A file path
            // that contains that word is therefore also read as text.
            if (!path.Contains("SampleType"))
            {
                try
                {
                    if (!File.Exists(path)) throw new FileNotFoundException("File not found");
                    // A null resolver stops DTDs and external entities named in the document from
                    // being fetched.
                    reader = new XmlTextReader(path) { XmlResolver = null };
                }
                catch (FileNotFoundException)
                {
                    // Callers can tell a missing file from a malformed one only by exception type:
                    // FileNotFoundException here, XmlException for everything else.
                    throw new FileNotFoundException("File not found");
                }
                catch (System.Exception)//unknown
                {
                    throw new XmlException("Couldn't load config file");
                }
            }
            else
            {
                try
                {
                    stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(path));
                    reader = new XmlTextReader(stream) { XmlResolver = null };
                }
                catch (FileNotFoundException)
                {
                    throw new FileNotFoundException("File not found");
                }
                catch (System.Exception)//unknown
                {
                    throw new XmlException("Couldn't load config file");
                }
            }
            try
            {
                reader.Read();
                // This moves the reader onto the GSTL element so Deserialize starts at the root,
                // past the declaration and anything before it. With no GSTL element the reader
                // ends at EOF and deserialization fails.
                if (!(reader.NodeType == XmlNodeType.Element && reader.Name == "GSTL"))
                    reader.ReadToFollowing("GSTL");

            }
            catch (System.Exception)//unknown
            {
                throw new XmlException("Couldn't load config file");
            }
            try
            {
                serializer = new XmlSerializer(typeof(GSTL));
                saveObj = (GSTL)serializer.Deserialize(reader);

                if (stream != null)
                    stream.Close();
            }
            catch (System.Exception)//catch error in the deserializer
            {
                // Every deserializer error, including a wrong root element, surfaces as this
                // XmlException and the inner cause is not kept.
                throw new XmlException("Couldn't load file");
            }
            reader.Close();
            return saveObj;
        }

        #endregion
    }

}
