/*
 * Defines the location kinds on or off a plate, and the handlers that report one with an integer.
 */
using System;
using NormeRex.Desktop.PlateControl.Enumerations;

namespace NormeRex.Desktop.PlateControl.Enumerations
{
    public enum LocationType
    {
        Position, RowHeader, ColHeader, RowCol, NotOnPlate
    }
}

namespace NormeRex.Desktop.PlateControl.LocationType
{ 
    /// <summary>
    /// The enum is fully qualified because inside this namespace the bare name LocationType
    /// resolves to the namespace itself.
    /// </summary>
    public delegate void LocationMouseOverEventHandler(NormeRex.Desktop.PlateControl.Enumerations.LocationType locationType, Int32 iData);
    public delegate void LocationMouseButtonEventHandler(MouseButton mouseButton, NormeRex.Desktop.PlateControl.Enumerations.LocationType locationType, Int32 iData);
}
