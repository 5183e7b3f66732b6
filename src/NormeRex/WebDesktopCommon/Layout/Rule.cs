using System.Xml.Serialization;

namespace NormeRex.WebDesktopCommon.Layout
{
    /// <summary>
    /// One layout rule of a microplate ("rules/rule"): what groups and replicates a sample type
    /// must have. A zero count, minimum or maximum means no requirement.
    /// </summary>
    [XmlRoot("rule")]
    public class Rule
    {
        [XmlAttribute("typeId")]
        public int TypeId { get; set; }

        [XmlAttribute("numGroups")]
        public int NumGroups { get; set; }

        [XmlAttribute("minNumGroups")]
        public int MinNumGroups { get; set; }

        [XmlAttribute("maxNumGroups")]
        public int MaxNumGroups { get; set; }

        [XmlAttribute("numReplicates")]
        public int NumReplicates { get; set; }

        [XmlAttribute("minNumReplicates")]
        public int MinNumReplicates { get; set; }

        [XmlAttribute("maxNumReplicates")]
        public int MaxNumReplicates { get; set; }

        [XmlAttribute("allGroupsSameReplicates")]
        public bool AllGroupsSameReplicates { get; set; }

        [XmlAttribute("matchGroupsInTypeId")]
        public int MatchGroupsInTypeId { get; set; }

        [XmlAttribute("mergeGroupsWithType")]
        public int MergeGroupsWithType { get; set; }
    }
}
