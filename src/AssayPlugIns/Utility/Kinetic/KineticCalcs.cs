/*
 * Declares KineticCalcs, an empty class with no members.
 */
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility.CurveFits;
using AssayPlugIns.Data;

namespace AssayPlugIns.Utility.Kinetic
{
    class KineticCalcs
    {
    }
}
