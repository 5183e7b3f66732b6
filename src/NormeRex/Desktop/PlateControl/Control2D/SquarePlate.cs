/*
 * Shapes a 2D plate position as a square whose inner border is inset from the outer border by a
 * percentage of the size. Setting ControlSize rescales the border thickness and recomputes both
 * border sizes. The typed constructor also writes a timestamped trace line when the plate is
 * loaded.
 */
namespace NormeRex.Desktop.PlateControl.Control2D
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Media;
    using Enumerations;

    internal class SquarePlate : Basic2DPlate
    {
        internal SquarePlate()
        {
            ConstructSquare();
        }

        internal SquarePlate(PlateControlDataType plateControlDataType)
        {
            checkIsNotSimpleType(plateControlDataType);
            ConstructSquare();
            // Only this constructor attaches the load trace; the parameterless one does not.
            Loaded += OnPlateLoaded;
        }

        /// <summary>
        /// For performance testing - shows when each plate is loaded
        /// and ready to render
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPlateLoaded(object sender, RoutedEventArgs e)
        {
            //Performance Testing
            Trace.WriteLine(
                $"{DateTime.Now.ToString("HH:mm:ss.ffff")}: Position {ID} is loaded.");
        }

        private void ConstructSquare()
        {
            InitializeControl();

            SetBordersSize();

            _posShape = PlateControlPosShape.Square;

            addEvents();

            // This is set after sizing: XYZ lists get no inner border line, and every other data
            // type gets a one-unit line.
            InnerBorder.BorderThickness = isXYZList ? new Thickness(0) : new Thickness(1);
        }

        internal override void SetDefaults()
        {
            OuterColour = System.Windows.Media.Colors.Transparent;
            InnerColour = System.Windows.Media.Colors.White;

            SetThickness(1, 1, 1, 1);
            TextColour = System.Windows.Media.Colors.Black;
            ControlText = "";
            ToolTipText = "";
        }

        internal override double ControlSize
        {
            get => _controlSize;
            set
            {
                // The thickness comes from the new size, so it reflects the assigned value.
                var thickness = value / 100;
                SetThickness(thickness, thickness, thickness, thickness);

                _controlSize = value;

                SetBordersSize();
            }
        }

        /// <summary>
        /// Sets border sizes
        /// </summary>
        private void SetBordersSize()
        {
            //Outer
            OuterBorder.Height = _controlSize;
            OuterBorder.Width = _controlSize;

            //Inner
            _innerSize = _controlSize - (_controlSize/100 * PosOuterSize);
            InnerBorder.Height = _innerSize;
            InnerBorder.Width = _innerSize;
        }
    }
}
