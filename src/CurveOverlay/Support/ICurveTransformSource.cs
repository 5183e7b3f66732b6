/*
 * Declares a contract pairing a transform name with a list of selectable integer values for
 * curves.
 */
using System;
using System.Collections.Generic;
using NormeRex.PlugIns.PropertyGrid;

namespace CurveOverlay.Support
{
    interface ICurveTransformSource
    {
        System.String GetTransformName();

        /// <summary>
        /// Getter only: callers cannot replace the list, though IList permits changing its items.
        /// </summary>
        System.Collections.Generic.IList<NormeRex.PlugIns.PropertyGrid.ISelectableValue<System.Int32>> TransformCurves
        {
            get;
        }
    }
}
