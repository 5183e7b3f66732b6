namespace WPFPlateControl.PlateControlData
{
    using System.Windows;
    using System.Windows.Media;

    using WPFPlateControl.Control3D;
    using WPFPlateControl.Enumerations;

    /// <summary>
    /// The plate control.
    /// </summary>
    public interface IPlateControl
    {
        /// <summary>
        /// Gets or sets a value indicating whether BatchMode.
        /// </summary>
        bool BatchMode { get; set; }

        /// <summary>
        /// Gets a value indicating whether IsDirty.
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Gets or sets FontSizeTarget.
        /// </summary>
        int FontSizeTarget { get; set; }

        /// <summary>
        /// Gets or sets PlateControlDataType.
        /// </summary>
        PlateControlDataType PlateControlDataType { get; set; }

        /// <summary>
        /// Gets or sets NumericFormat.
        /// </summary>
        NumericFormat NumericFormat { get; set; }

        /// <summary>
        /// Gets or sets DataColour.
        /// </summary>
        Color DataColour { get; set; }

        /// <summary>
        /// Gets or sets FontFamily.
        /// </summary>
        FontFamily FontFamily { get; set; }

        /// <summary>
        /// Gets or sets PosShape.
        /// </summary>
        PlateControlPosShape PosShape { get; set; }

        /// <summary>
        /// The Save.
        /// </summary>
        /// <param name="strFilename">The strFilename.</param>
        /// <returns>The <see cref="void"/>.</returns>
        void Save(string strFilename);

        /// <summary>
        /// The RemoveAllPoints.
        /// </summary>
        /// <returns>The <see cref="void"/> {void}.</returns>
        void RemoveAllPoints();

        /// <summary>
        /// The SetPointNumeric.
        /// </summary>
        /// <param name="uPosition">The uPosition.</param>
        /// <param name="dData">The dData.</param>
        /// <returns>The <see cref="void"/> {void}.</returns>
        void SetPointNumeric(uint uPosition, double dData);

        /// <summary>
        /// The AddPointXY.
        /// </summary>
        /// <param name="uPosition">The uPosition.</param>
        /// <param name="dX">The dX.</param>
        /// <param name="dY">The dY.</param>
        /// <returns>The <see cref="void"/> {void}.</returns>
        void AddPointXY(uint uPosition, double dX, double dY);

        /// <summary>
        /// The SetPointXYZ.
        /// </summary>
        /// <param name="uPosition">The uPosition.</param>
        /// <param name="uX">The uX.</param>
        /// <param name="uY">The uY.</param>
        /// <param name="dZ">The dZ.</param>
        /// <returns>The <see cref="void"/> {void}.</returns>
        void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ);
    }
}
