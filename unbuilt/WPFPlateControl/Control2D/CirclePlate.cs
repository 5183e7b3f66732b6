using System;
using System.Windows;
using System.Windows.Media;
using WPFPlateControl.Enumerations;

namespace WPFPlateControl.Control2D
{
    /// <summary>
    /// Describes the circle plate shape.
    /// </summary>
    internal class CirclePlate : Basic2DPlate
    {
        /// <summary>
        /// Each flag, when set, gives that corner of the outer border a radius of half the control
        /// size; when clear the corner stays square.
        /// </summary>
        private bool topLeft;
        private bool topRight;
        private bool bottomLeft;
        private bool bottomRight;

        #region Methods
        /// <summary>
        /// Create circle plate with no text
        /// </summary>
        internal CirclePlate()
        {
            constructCircle();
        }

        /// <summary>
        /// Create circle plate with text description defined by 'plateControlDataType'
        /// </summary>
        /// <param name="plateControlDataType">Plate text type</param>
        internal CirclePlate(PlateControlDataType plateControlDataType)
        {
            checkIsNotSimpleType(plateControlDataType);
            constructCircle();
        }

        /// <summary>
        /// Shared by both constructors so the shape and event wiring are identical whether or not a
        /// text type is given.
        /// </summary>
        private void constructCircle()
        {
            initializeControl();
            // Set after initializeControl so that the shape value is in place before addEvents
            // runs.
            posShape = PlateControlPosShape.Circle;
            addEvents();
        }

        /// <summary>
        /// Restores the look of an empty position: a white inner circle, a transparent outer ring,
        /// no text and no tooltip.
        /// </summary>
        internal override void SetDefaults()
        {
            OuterColour = Colors.Transparent;
            InnerColour = Colors.White;
            // The corner radii depend on ControlSize, so they are recomputed here rather than kept
            // from earlier values.
            setCornerRadius();
            setInnerRadius();
            SetThickness(1, 1, 1, 1);
            TextColour = Colors.Black;
            ControlText = "";
            ToolTipText = "";
        }
        #endregion

        #region Properties

        /// <summary>
        /// Specifies the diameter of circle plate
        /// </summary>
        internal override double ControlSize
        {
            get
            {
                return this.controlSize;
            }
            set
            {
                // The border width is one hundredth of the size held before this assignment,
                // because controlSize is only updated further down.
                Double borderWidth = this.controlSize / 100;

                SetThickness(borderWidth, borderWidth, borderWidth, borderWidth);

                this.controlSize = value;
                this.OuterBorder.Height = this.controlSize;
                this.OuterBorder.Width = this.controlSize;
                // The inner border fits inside the outer one, less its top thickness on each side.
                // For example, size 50 with thickness 0.5 gives an inner size of 49.
                this.innerSize = controlSize - this.InnerBorder.BorderThickness.Top * 2;
                this.InnerBorder.Height = this.innerSize;
                this.InnerBorder.Width = this.innerSize;
                // Both radii are derived from ControlSize, so they have to be set after
                // controlSize changes or they would use the old diameter.
                setCornerRadius();
                setInnerRadius();
            }
        }

        /// <summary>
        /// DEFAULT : false
        /// If the parameter is set to true the top-left corner of the circle will be converted to square.
        /// </summary>
        internal bool IsTopLeft
        {
            get
            {
                return topLeft;
            }
            set
            {
                topLeft = value;
                setCornerRadius();
            }
        }

        /// <summary>
        /// DEFAULT : false
        /// If the parameter is set to true the top-right corner of the circle will be converted to square.
        /// </summary>
        internal bool IsTopRight
        {
            get
            {
                return topRight;
            }
            set
            {
                topRight = value;
                setCornerRadius();
            }
        }

        /// <summary>
        /// DEFAULT : false
        /// If the parameter is set to true the bottom-left corner of the circle will be converted to square.
        /// </summary>
        internal bool IsBottomLeft
        {
            get
            {
                return bottomLeft;
            }
            set
            {
                bottomLeft = value;
                setCornerRadius();
            }
        }

        /// <summary>
        /// DEFAULT : false
        /// If the parameter is set to true the bottom-right corner of the circle will be converted to square.
        /// </summary>
        internal bool IsBottomRight
        {
            get
            {
                return bottomRight;
            }
            set
            {
                bottomRight = value;
                setCornerRadius();
            }
        }
        #endregion

        /// <summary>
        /// Builds the outer border corners from the four flags. A set flag gives a radius of
        /// ControlSize / 2 and a clear flag gives 0.
        /// </summary>
        private void setCornerRadius()
        {
            Double topLeftRadius = 0;
            Double topRightRadius = 0;
            Double bottomLeftRadius = 0;
            Double bottomRightRadius = 0;

            if (IsTopLeft)
                topLeftRadius = ControlSize / 2;

            if (IsTopRight)
                topRightRadius = ControlSize / 2;

            if (IsBottomLeft)
                bottomLeftRadius = ControlSize / 2;

            if (IsBottomRight)
                bottomRightRadius = ControlSize / 2;

            // CornerRadius takes its values clockwise (top-left, top-right, bottom-right,
            // bottom-left), which is why the bottom values are passed in the opposite order to the
            // fields.
            OuterBorder.CornerRadius = new System.Windows.CornerRadius(topLeftRadius, topRightRadius, bottomRightRadius, bottomLeftRadius);
        }

        /// <summary>
        /// A radius of half the size on every corner turns the square inner border into a full
        /// circle.
        /// </summary>
        private void setInnerRadius()
        {
            InnerBorder.CornerRadius = new System.Windows.CornerRadius(ControlSize / 2);
        }
    }
}
