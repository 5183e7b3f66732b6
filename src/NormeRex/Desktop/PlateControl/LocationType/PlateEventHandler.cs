/*
 * Signature for plate events: a sender plus PlateArgs data.
 */
using System;

namespace NormeRex.Desktop.PlateControl.LocationType
{   
    internal delegate void PlateEventHandler(Object sender, PlateArgs e);
}
