namespace NormeRex.Desktop.PlateControl.Control3D
{
    using System.Windows.Media.Media3D;

    /// <summary>
    /// Base of the 3D shapes: a visual that builds its mesh (Geometry) with a front and a back
    /// material and sets its Content from them.
    /// </summary>
    public class ModelVisualBase : ModelVisual3D
    {
        public Material Material { get; set; }

        public Material BackMaterial { get; set; }

        public MeshGeometry3D Geometry { get; set; }
    }
}
