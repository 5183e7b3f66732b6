/*
 * Shapes a 2D plate position as a circle or rounded square. The inner border is always rounded to
 * a full circle, while the outer border rounds only the corners whose flags are set, each by half
 * the control size. Changing the size or any corner flag recomputes the radii, and the size setter
 * also rescales the thickness and the inner size.
 */
namespace NormeRex.Desktop.PlateControl.Control2D
{
    using System.Windows;
    using Enumerations;

    internal class CirclePlate : Basic2DPlate
    {
        /// <summary>
        /// Corners holders
        /// </summary>
        private bool topLeft, topRight, bottomLeft, bottomRight;

        internal CirclePlate()
        {
            constructCircle();
        }

        internal CirclePlate(PlateControlDataType plateControlDataType)
        {
            checkIsNotSimpleType(plateControlDataType);
            constructCircle();
        }

        private void constructCircle()
        {
            InitializeControl();

            _posShape = PlateControlPosShape.Circle;

            addEvents();
        }

        internal override void SetDefaults()
        {
            OuterColour = System.Windows.Media.Colors.Transparent;
            InnerColour = System.Windows.Media.Colors.White;

            // The radii are computed from the current ControlSize, and the size setter computes
            // them again once a real size is assigned.
            setCornerRadius();
            setInnerRadius();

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
                // The thickness is taken from the new size. Example: going from 200 to 300 sets a
                // thickness of 3.
                var h = value / 100;
                SetThickness(h, h, h, h);

                _controlSize = value;

                OuterBorder.Height = _controlSize;
                OuterBorder.Width = _controlSize;

                // The inner border's top thickness is subtracted once for each side; for example a
                // size of 300 with a top thickness of 3 leaves 294 for the inner circle.
                _innerSize = _controlSize - InnerBorder.BorderThickness.Top * 2;

                InnerBorder.Height = _innerSize;
                InnerBorder.Width = _innerSize;

                // Recalculate corners
                setCornerRadius();
                // Recalculate inner radius for circle shape
                setInnerRadius();
            }
        }

        /// <summary>
        /// Rounds the top left corner of the plate
        /// </summary>
        internal bool IsTopLeft
        {
            get => topLeft;
            set
            {
                topLeft = value;
                setCornerRadius();
            }
        }

        /// <summary>
        /// Rounds the top right corner of the plate
        /// </summary>
        internal bool IsTopRight
        {
            get => topRight;
            set
            {
                topRight = value;
                setCornerRadius();
            }
        }

        /// <summary>
        /// Rounds the bottom left corner of the plate
        /// </summary>
        internal bool IsBottomLeft
        {
            get => bottomLeft;
            set
            {
                bottomLeft = value;
                setCornerRadius();
            }
        }

        /// <summary>
        /// Rounds the bottom right corner of the plate
        /// </summary>
        internal bool IsBottomRight
        {
            get => bottomRight;
            set
            {
                bottomRight = value;
                setCornerRadius();
            }
        }

        /// <summary>
        /// Each flagged corner gets a radius of half the size, which fully rounds it; for example a
        /// size of 40 with only the two top flags set gives 20, 20, 0, 0, rounding just the top.
        /// </summary>
        private void setCornerRadius()
        {
            var topLeft = 0.0d;
            var topRight = 0.0d;
            var bottomLeft = 0.0d;
            var bottomRight = 0.0d;
            if (IsTopLeft)
                topLeft = ControlSize / 2;
            if (IsTopRight)
                topRight = ControlSize / 2;
            if (IsBottomLeft)
                bottomLeft = ControlSize / 2;
            if (IsBottomRight)
                bottomRight = ControlSize / 2;
            // CornerRadius takes topLeft, topRight, bottomRight, bottomLeft in that order, so the
            // two bottom values are passed in the reverse of the order the locals were declared.
            OuterBorder.CornerRadius = new CornerRadius(topLeft, topRight, bottomRight, bottomLeft);
        }

        private void setInnerRadius()
        {
            // This does not depend on the corner flags, so the inner area stays circular even when
            // the outer border is square.
            InnerBorder.CornerRadius = new CornerRadius(ControlSize / 2);
        }
    }
}
