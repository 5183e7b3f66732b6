/*
 * Selection modes, from none through grid, row, column and single.
 */
using System;

namespace NormeRex.Desktop.PlateControl.Enumerations
{
    public enum SelectingMode
    {
        None, Grid, Row, Col, Single, FirstAndLast
    }
}
