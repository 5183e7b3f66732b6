/*
 * Builds a square plate on the shared 2D plate base. Construction initialises the control, sizes
 * the outer and inner borders, marks the position shape as square and attaches events, then sets
 * the inner border thickness from isXYZList. Setting ControlSize resets all four border
 * thicknesses and re-sizes both borders through setBordersSize. That helper keeps the outer border
 * at the full size and shrinks the inner one by a percentage of it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using WPFPlateControl.Enumerations;

namespace WPFPlateControl.Control2D
{
    /// <summary>
    /// Describes the square plate shape.
    /// </summary>
    internal class SquarePlate : Basic2DPlate
    {
        #region Methods
        /// <summary>
        /// Create square plate with no text
        /// </summary>
        internal SquarePlate()
        {
            constructSquare();
        }

        /// <summary>
        /// Create square plate with text description defined by plateControlDataType
        /// </summary>
        internal SquarePlate(PlateControlDataType plateControlDataType)
        {
            checkIsNotSimpleType(plateControlDataType);
            constructSquare();
        }

        private void constructSquare()
        {
            initializeControl();
            setBordersSize();
            posShape = PlateControlPosShape.Square;
            addEvents();
            // The inner border thickness is chosen once, during construction, from isXYZList: 0
            // when it is set, 1 otherwise.
            if (isXYZList)
                InnerBorder.BorderThickness = new Thickness(0);
            else
                InnerBorder.BorderThickness = new Thickness(1);
        }

        internal override void SetDefaults()
        {
            OuterColour = Colors.Transparent;
            InnerColour = Colors.White;
            SetThickness(1, 1, 1, 1);
            TextColour = Colors.Black;
            ControlText = "";
            ToolTipText = "";
        }
        #endregion

        #region Properties

        /// <summary>
        /// Specifies the size of each square plate side.
        /// </summary>
        internal override double ControlSize
        {
            get
            {
                return this.controlSize;
            }
            set
            {        
                Double borderWidth = this.controlSize / 100;

                SetThickness(borderWidth, borderWidth, borderWidth, borderWidth);

                this.controlSize = value;
                // Resizing goes through the same helper that construction uses, so the outer and
                // inner borders stay in step with the new size.
                setBordersSize();
            }
        }

        #endregion
        #region Helpers
        private void setBordersSize()
        {
            this.OuterBorder.Height = this.controlSize;
            this.OuterBorder.Width = this.controlSize;

            // The inner border is smaller by PosOuterSize percent of the outer size; for
            // controlSize 200 and PosOuterSize 10, innerSize is 200 - 2 * 10 = 180.
            this.innerSize = this.controlSize - this.controlSize / 100 * PosOuterSize;

            this.InnerBorder.Height = this.innerSize;
            this.InnerBorder.Width = this.innerSize;
        }
        #endregion
    }
}
