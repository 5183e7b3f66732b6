/*
 * Declares an enumeration with two values that tell multiplication apart from division.
 */
using Syncfusion.Windows.Controls.Grid;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Controls.Cells;
using NormeRex.Data.Xml;
using NormeRex.Common;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// With no explicit values, Multiplication is 0 and Division is 1, following declaration order.
    /// </summary>
    public enum OperationType
    {
        Multiplication,
        Division
    }
}
