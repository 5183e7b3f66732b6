/*
 * Holds a compact list of layout positions and a position count, built from an editor model
 * (keeping only positions marked used) or from a comma-separated string of type and group pairs.
 * The parameterless constructor and public properties let it be XML-serialized.
 */
namespace NormeRex.WebDesktopCommon.Layout {
    [System.Xml.Serialization.XmlRoot("SingleLayoutLight")]

    public class SingleLayoutLight {
        private System.Collections.Generic.List<LayoutPos> layoutPositions =
            new System.Collections.Generic.List<LayoutPos>();
        private int numPositions;

        public SingleLayoutLight() { }

        public SingleLayoutLight(SingleLayoutEditor singleLayoutEditor)
        {
            // NumPositions is copied from the editor as is, not recounted from the used positions
            // added below.
            NumPositions = singleLayoutEditor.NumPositions;
            foreach(var layoutPosEditor in singleLayoutEditor.LayoutPositions) {
                if(layoutPosEditor.LayoutPos.IsUsed) {
                    LayoutPositions.Add(layoutPosEditor.LayoutPos);
                }
            }
        }

        public SingleLayoutLight(string csv)
        {
            var parts = csv.Split(new[] { ',' });
            var count = parts.Length;
            var isEven = count % 2 == 0;
            // An odd field count means an incomplete type/group pair. An empty string splits into
            // one field, so it is rejected too.
            if(!isEven) {
                throw new System.InvalidProgramException();
            }

            // Ids run from 1 in pair order: "3,0,5,1" yields (Id 1, TypeId 3, Group 0) and (Id 2,
            // TypeId 5, Group 1), with NumPositions 2.
            var id = 1;
            for(var i = 0; i < count; i += 2) {
                var typeId = int.Parse(parts[i]);
                var group = int.Parse(parts[i + 1]);
                LayoutPositions.Add(new LayoutPos { Id = id++, TypeId = typeId, Group = group });
            }

            NumPositions = count / 2;
        }

        [System.Xml.Serialization.XmlAttribute]
        public int NumPositions {
            get {
                return numPositions;
            }
            set {
                numPositions = value;
            }
        }

        public System.Collections.Generic.List<LayoutPos> LayoutPositions {
            get {
                return layoutPositions;
            }
            set {
                layoutPositions = value;
            }
        }
    }
}
