/*
 * A CubePlate box that also carries a settable location type value.
 */
using NormeRex.Desktop.PlateControl.Enumerations;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    class Header : CubePlate
    {
        #region Свойства
        public Enumerations.LocationType LocType {get;set;}
        #endregion
    }
}
