/*
 * Loads a list of transform descriptions once, from an XML resource embedded in the assembly, and
 * exposes it two ways: as the list itself and as a lookup keyed by class name. The static
 * constructor deserializes the resource into Info and then fills DictionaryInfo from it, so both
 * are set before any static member is first read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace NormeRex.Data.MatrixTransform
{
    [XmlRootAttribute("Transforms")]
    public class TransformsInformation : List<TransformsInformation.Transform>
    {
        #region Transform

        public class Transform
        {
            #region Constructor

            public Transform()
            {
            }

            #endregion
            #region Properties

            [XmlAttribute]
            public string Groups
            { get; set; }

            public NormeRex.Data.Xml.ClassName ClassName
            { get; set; }

            public string DisplayName
            { get; set; }

            public string Description
            { get; set; }

            public string[] GroupList
            {
                get
                {
                    // Splits Groups on commas and drops empty pieces, so "A,,B," yields two
                    // entries, A and B; spaces are kept, so "A, B" yields "A" and " B".
                    return this.Groups.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }

            public List<Data.Xml.MatrixType> InputMatrixTypes
            { get; set; }

            public List<Data.Xml.MatrixType> OutputMatrixTypes
            { get; set; }

            public int ReplicatesCount
            { get; set; }

            public bool IsAnalysisControlSupported
            { get; set; }
            #endregion
        }

        #endregion

        #region Static

        #region Properties

        public static TransformsInformation Info;
        public static Dictionary<Data.Xml.ClassName, Transform> DictionaryInfo;

        #endregion
        #region Constructor

        static TransformsInformation()
        {
            var resourceName = "NormeRex.Data.MatrixTransform.TransformData.xml";
            Assembly assembly = typeof(TransformsInformation).Assembly;
            // The stream is the manifest resource with exactly this name, and its whole text is
            // read into memory before it is deserialized.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    using (StringReader textReader = new StringReader(reader.ReadToEnd()))
                    {
                        XmlSerializer XmlSerializer = new XmlSerializer(typeof(TransformsInformation));
                        Info = (TransformsInformation)XmlSerializer.Deserialize(textReader);
                    }
                    DictionaryInfo = new Dictionary<Data.Xml.ClassName, Transform>();
                    foreach (Transform Transform in Info)
                    {
                        // Each ClassName must be unique: Add throws on a duplicate, which fails
                        // the static constructor and makes the type unusable for the rest of the
                        // run.
                        DictionaryInfo.Add(Transform.ClassName, Transform);
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
