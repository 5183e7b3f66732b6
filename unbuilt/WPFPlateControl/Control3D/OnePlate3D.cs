using System.Windows;

namespace WPFPlateControl.Control3D
{
    /// <summary>
    /// Class for creating a plate in form of cube in 3D space.
    /// </summary>
    internal class OnePlate3D : Rectangle3D
    {   
    }
}
