/*
 * Defines a plate type that adds nothing to the behaviour it inherits from Rectangle3D.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    class OnePlate3D: Rectangle3D
    {
        public OnePlate3D()
            : base()
        {
        }
    }
}
