namespace WPFPlateControl.Control3D
{
    /// <summary>
    /// The texture type.
    /// </summary>
    public enum TextureType
    {
        /// <summary>
        /// The none.
        /// </summary>
        None, 

        /// <summary>
        /// The image.
        /// </summary>
        Image, 

        /// <summary>
        /// The drawing.
        /// </summary>
        Drawing, 
    }
}
