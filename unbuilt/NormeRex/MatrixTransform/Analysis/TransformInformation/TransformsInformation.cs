/*
 * Loads the transform catalogue once, in the static constructor, from an XML resource embedded in
 * this assembly. The catalogue is kept both as the deserialized list and as a dictionary keyed by
 * class name. Each entry describes one transform: its input and output matrix types, the replicate
 * count it needs and whether it supports analysis control.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.TransformInformation
{
    [XmlRoot("Transforms")]
    public class TransformsInformation : List<TransformsInformation.Transform>
    {
        public static TransformsInformation Info;
        public static Dictionary<ClassName, Transform> DictionaryInfo;

        static TransformsInformation()
        {
            string filename = "NormeRex.MatrixTransform.Analysis.TransformInformation.TransformData.xml";
            using (Stream stream = typeof(TransformsInformation).Assembly.GetManifestResourceStream(filename))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    Info = NormeRexObjectSerializer.DeserializeString<TransformsInformation>(reader.ReadToEnd());

                    DictionaryInfo = new Dictionary<ClassName, Transform>();
                    foreach (Transform transform in Info)
                    {
                        // Dictionary.Add throws on a repeated ClassName, so the resource must list
                        // each transform once; an exception here fails type initialization, and
                        // every later use of the type then fails too.
                        DictionaryInfo.Add(transform.ClassName, transform);
                    }
                }
            }
        }

        public class Transform
        {
            public ClassName ClassName { get; set; }
            public string DisplayName { get; set; }
            public string Description { get; set; }
            public List<assayMatrixType> InputMatrixTypes { get; set; }
            public List<assayMatrixType> OutputMatrixTypes { get; set; }
            public int ReplicatesCount { get; set; }
            public bool IsAnalysisControlSupported { get; set; }
        }
    }
}
