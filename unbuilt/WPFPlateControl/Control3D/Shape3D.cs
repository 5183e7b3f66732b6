/*
 * Adds three plain CLR values to ModelVisualBase: ReallyHeight, Id and Scale. Each wraps a private
 * field whose setter here only assigns it, so a change raises no notification and rebuilds no
 * geometry.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace WPFPlateControl.Control3D
{
    public class Shape3D : ModelVisualBase
    {
        public Shape3D()
        {
        }

        private double _reallyHeight;

        public virtual double ReallyHeight
        {
            get { return _reallyHeight; }
            set { _reallyHeight = value; }
        }

        private uint _id;

        public uint Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private double _scale;

        public virtual double Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }
    }
}
