/*
 * Extends the cube plate with a location type, kept in a plain field that LocType reads and writes
 * with no side effects.
 */
using System.Windows;
using WPFPlateControl.Enumerations;

namespace WPFPlateControl.Control3D
{
    internal class Header : CubePlate
    {
        private LocationType _locType;

        public LocationType LocType 
        { 
            get 
            { 
                return _locType; 
            } 
            set 
            { 
                _locType = value; 
            } 
        }
    }
}
