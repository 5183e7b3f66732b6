/*
 * Gives access to a Curve object through one getter method.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Interfaces
{
    public interface ICurveReference
    {
        Curve GetCurve();
    }
}
