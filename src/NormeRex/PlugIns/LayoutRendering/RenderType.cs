/*
 * Lists the five render kinds, and each matches one RenderSettings factory of the same name.
 */
using System.Drawing.Imaging;

namespace NormeRex.PlugIns.LayoutRendering
{
    public enum RenderType
    {
        Layout,
        RackLayout,
        EndpointMatrix,
        KineticMatrix,
        Heatmap
    }
}
