namespace WPFPlateControl.Enumerations
{
    /// <summary>
    /// The possible cursor types.
    /// </summary>
    public enum Cursor
    {
        /// <summary>
        /// The OS arrow image.
        /// </summary>
        Arrow, 

        /// <summary>
        /// The erase image.
        /// </summary>
        Eraser, 

        /// <summary>
        /// The hand image.
        /// </summary>
        Hand, 

        /// <summary>
        /// The IBeam image.
        /// </summary>
        IBeam, 

        /// <summary>
        /// The size NS image.
        /// </summary>
        SizeNS, 

        /// <summary>
        /// The size WE image.
        /// </summary>
        SizeWE, 

        /// <summary>
        /// The stylus image.
        /// </summary>
        Stylus, 

        /// <summary>
        /// The wait image.
        /// </summary>
        Wait, 
    }
}
