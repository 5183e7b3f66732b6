// Stand-in for the COM class AnalysisControlManager of the legacy instrument software's type library MACONTROLSLib (no COM
// here): it holds the template the analysis controls are made for.
namespace MACONTROLSLib
{
    public class AnalysisControlManager
    {
        public object Template { get; set; }
    }
}
