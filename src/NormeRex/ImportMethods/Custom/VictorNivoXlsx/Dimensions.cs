namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class Dimensions.
    /// </summary>
    internal class Dimensions
    {
        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height { get; }

        /// <summary>
        /// Width counts columns and height counts rows of the plate.
        /// </summary>
        public Dimensions(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
