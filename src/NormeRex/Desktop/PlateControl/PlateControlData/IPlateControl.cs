/*
 * Contract for a plate control: display settings such as data type, number format, colour, font
 * and position shape, a batch mode flag, a dirty flag, saving to a file, and methods that clear or
 * set point data.
 */
using System.Windows.Media;
using NormeRex.Desktop.PlateControl.Enumerations;

namespace NormeRex.Desktop.PlateControl.PlateControlData
{
    public interface IPlateControl
    {
        bool BatchMode { get; set; }
        bool IsDirty { get; }
        int FontSizeTarget { get; set; }
        PlateControlDataType PlateControlDataType { get; set; }
        NumericFormat NumericFormat { get; set; }
        Color DataColour { get; set; }
        FontFamily FontFamily { get; set; }
        PlateControlPosShape PosShape { get; set; }
        
        void Save(string strFilename);
        void RemoveAllPoints();
        void SetPointNumeric(uint uPosition, double dData);
        void AddPointXY(uint uPosition, double dX, double dY);
        /// <summary>
        /// X and Y here are unsigned integers while Z is a double, unlike AddPointXY, which takes
        /// doubles.
        /// </summary>
        void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ);

    }
}
