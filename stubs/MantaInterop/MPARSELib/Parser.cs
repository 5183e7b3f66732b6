// Stand-in for the COM class Parser of the legacy instrument software's type library MPARSELib (no COM here): it holds the
// data, template and transforms an expression is worked out on (no expression is evaluated by our code).
namespace MPARSELib
{
    public class Parser
    {
        public object RawData { get; set; }

        public object CalcData { get; set; }

        public object Template { get; set; }

        public object Transforms { get; set; }

        public int NumAvailableTransforms { get; set; }

        public int DefaultMatrix { get; set; }

        public int DefaultPlate { get; set; }

        public int PlateNum { get; set; }

        public bool WellAssociated { get; set; }
    }
}
