using NormeRex.Desktop.PlateControl.Enumerations;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    /// <summary>
    /// Class generates the Axes of the plate.
    /// </summary>
    internal class Axes : ModelVisual3D
    {
        public static readonly DependencyProperty FirstPointXProperty = DependencyProperty.Register("FirstPointX", typeof(double), typeof(Axes), new PropertyMetadata(default(double), PointChanged));
        public static readonly DependencyProperty FirstPointYProperty = DependencyProperty.Register("FirstPointY", typeof(double), typeof(Axes), new PropertyMetadata(default(double), PointChanged));
        public static readonly DependencyProperty FirstPointZProperty = DependencyProperty.Register("FirstPointZ", typeof(double), typeof(Axes), new PropertyMetadata(default(double), PointChanged));
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register("Length", typeof(double), typeof(Axes), new PropertyMetadata(default(double), PointChanged), ValidateSize);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(Axes), new PropertyMetadata(default(double), PointChanged), ValidateSize);
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(Axes), new PropertyMetadata(default(double), HeightChanged));
        /// <summary>
        /// When false, every axis is hidden and no layout or angle updates run until it is true
        /// again.
        /// </summary>
        public static readonly DependencyProperty ZScaleProperty = DependencyProperty.Register("ZScale", typeof(bool), typeof(Axes), new PropertyMetadata(true, ZScaleChanged));
        public static readonly DependencyProperty ScopeWidthProperty = DependencyProperty.Register("ScopeWidth", typeof(double), typeof(Axes), new PropertyMetadata(default(double), DisplayHeadersChanged), ValidateSize);
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(Positions), typeof(Axes), new PropertyMetadata(Positions.CenterBottom, PositionChanged));
        public static readonly DependencyProperty PositionAngleProperty = DependencyProperty.Register("PositionAngle", typeof(AnglePositions), typeof(Axes), new PropertyMetadata(AnglePositions.Down, PositionAngleChanged));
        public static readonly DependencyProperty DisplayHeadersProperty = DependencyProperty.Register("DisplayHeaders", typeof(bool), typeof(Axes), new PropertyMetadata(true, DisplayHeadersChanged));
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register("IsHidden", typeof(bool), typeof(Axes), new PropertyMetadata(false, IsHiddenChanged));
        public static readonly DependencyProperty IsCameraOverPlateProperty = DependencyProperty.Register("IsCameraOverPlate", typeof(bool), typeof(Axes), new PropertyMetadata(false, IsCameraOverPlateChanged));

        /// <summary>
        /// Four child axes, one per corner; index 0 sits at the low X/low Z corner, 1 at high X/low
        /// Z, 2 at high X/high Z and 3 at low X/high Z, as set by ChangePositionX and
        /// ChangePositionZ. Every Set* helper takes its four flags in this index order.
        /// </summary>
        private Axis[] axes;

        /// <summary>
        /// Axes Constructor.
        /// </summary>
        public Axes()
        {
            createAxes();
            ChangePositionAxes();
            ChangePositionAngle();
        }

        /// <summary>
        /// Gets or Sets the axes visibility.
        /// </summary>
        public bool ZScale
        {
            get { return (bool)GetValue(ZScaleProperty); }
            set { SetValue(ZScaleProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the lenght to be used while drawing.
        /// </summary>
        public double Length
        {
            get { return (double)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the width to be used while drawing.
        /// </summary>
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the height to be used while drawing.
        /// </summary>
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the first point on x axis.
        /// </summary>
        public double FirstPointX
        {
            get { return (double)GetValue(FirstPointXProperty); }
            set { SetValue(FirstPointXProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the first point on y axis.
        /// </summary>
        public double FirstPointY
        {
            get { return (double)GetValue(FirstPointYProperty); }
            set { SetValue(FirstPointYProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the first point on z axis.
        /// </summary>
        public double FirstPointZ
        {
            get { return (double)GetValue(FirstPointZProperty); }
            set { SetValue(FirstPointZProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the position on z axis.
        /// </summary>
        public Positions Position
        {
            get { return (Positions)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the axis angle if is on top position.
        /// </summary>
        public AnglePositions PositionAngle
        {
            get { return (AnglePositions)GetValue(PositionAngleProperty); }
            set { SetValue(PositionAngleProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the value that show visibility of axes names .
        /// </summary>
        public bool DisplayHeaders
        {
            get { return (bool)GetValue(DisplayHeadersProperty); }
            set { SetValue(DisplayHeadersProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the width that user scopes for navigation (zoom or pan).
        /// </summary>
        public double ScopeWidth
        {
            get { return (double)GetValue(ScopeWidthProperty); }
            set { SetValue(ScopeWidthProperty, value); }
        }
        /// <summary>
        /// Value range shown on every axis. It is kept here so the getter returns the last value
        /// pushed to the axes.
        /// </summary>
        double minValue;

        /// <summary>
        /// Gets or Sets MinValue.
        /// </summary>
        internal double MinValue
        {
            get { return minValue; }
            // Not a dependency property, so setting it pushes the value straight to all four axes,
            // and no change callback or validation runs. The same applies to MaxValue.
            set { minValue = value; SetMinValue(value); }
        }
        double maxValue;

        /// <summary>
        /// Gets or Sets MaxValue.
        /// </summary>
        internal double MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; SetMaxValue(value); }
        }
        /// <summary>
        /// Gets or Sets the value that show visibility of axes on the control.
        /// </summary>
        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the value that show on what side camera is located.
        /// </summary>
        public bool IsCameraOverPlate
        {
            get { return (bool)GetValue(IsCameraOverPlateProperty); }
            set { SetValue(IsCameraOverPlateProperty, value); }
        }

        /// <summary>
        /// Used for Length, Width and ScopeWidth. Negative values are rejected by the property
        /// system, so it throws and the offsets never move an axis back across the plate.
        /// </summary>
        private static bool ValidateSize(object value)
        {
            var val = (double)value;
            return val >= 0;
        }
        private static void PointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var axes = (Axes)obj;
            // X placement depends on Width and Z placement depends on Length. A change to either
            // size must therefore re-run the matching position update, not only the change to the
            // origin.
            if (args.Property.Name == "FirstPointX" || args.Property.Name == "Width")
                axes.ChangePositionX();
            if (args.Property.Name == "FirstPointY")
                axes.ChangePositiontY();
            if (args.Property.Name == "FirstPointZ" || args.Property.Name == "Length")
                axes.ChangePositionZ();
        }
        private static void ZScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((Axes)obj).ChangeZScale();
        }
        private static void IsHiddenChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((Axes)obj).ChangeIsHidden();
        }
        private static void PositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((Axes)obj).ChangePositionAxes();
        }
        private static void PositionAngleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((Axes)obj).ChangePositionAngle();
        }
        /// <summary>
        /// ScopeWidth shares this callback because it is used only in the no-header offsets of the
        /// X and Z positions. Y placement does not depend on either value.
        /// </summary>
        private static void DisplayHeadersChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var axes = (Axes)obj;
            axes.ChangePositionX();
            axes.ChangePositionZ();
        }
        private static void HeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((Axes)obj).ChangeHeight();
        }
        /// <summary>
        /// The camera side decides which of the two layout tables applies. Running
        /// ChangePositionAxes and then ChangePositionAngle covers both cases, because each applies
        /// only on its own side.
        /// </summary>
        private static void IsCameraOverPlateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var axes = (Axes)obj;
            axes.ChangePositionAxes();
            axes.ChangePositionAngle();
        }

        /// <summary>
        /// Method generated axes of the control.
        /// </summary>
        private void createAxes()
        {
            axes = new Axis[4];
            axes[0] = new Axis();
            axes[1] = new Axis();
            axes[2] = new Axis();
            axes[3] = new Axis();
            for (int i = 0; i < axes.Count(); i++)
            {
                // Length and Width here are the size of each axis. Only Height is synced from the
                // plate later, through ChangeHeight.
                axes[i].Length = 0.2;
                axes[i].Width = 0.2;
                Children.Add(axes[i]);
            }
        }

        /// <summary>
        /// Method changes the position on x axis
        /// </summary>
        private void ChangePositionX()
        {
            // With headers, the axes sit 1 unit outside the plate on both X sides. Without
            // headers, the low-X pair moves inward by ScopeWidth. For example, with FirstPointX 0,
            // Width 10 and ScopeWidth 2, axes 0 and 3 go to 1 and axes 1 and 2 go to 11.
            if (DisplayHeaders)
            {
                axes[0].FirstPointX = FirstPointX - 1;
                axes[1].FirstPointX = (FirstPointX + Width) + 1;
                axes[2].FirstPointX = (FirstPointX + Width) + 1;
                axes[3].FirstPointX = FirstPointX - 1;
            }
            else
            {
                axes[0].FirstPointX = (FirstPointX - 1) + ScopeWidth;
                axes[1].FirstPointX = (FirstPointX + 1) + Width;
                axes[2].FirstPointX = (FirstPointX + 1) + Width;
                axes[3].FirstPointX = (FirstPointX - 1) + ScopeWidth;
            }
        }

        /// <summary>
        /// Method changes the position on y axis
        /// </summary>
        private void ChangePositiontY()
        {
            axes[0].FirstPointY = FirstPointY;
            axes[1].FirstPointY = FirstPointY;
            axes[2].FirstPointY = FirstPointY;
            axes[3].FirstPointY = FirstPointY;
        }

        /// <summary>
        /// Method changes the position on z axis
        /// </summary>
        private void ChangePositionZ()
        {
            // Same scheme as X, but along Z and measured by Length. Without headers, only the
            // low-Z pair (0 and 1) is shifted by ScopeWidth, and the high-Z pair stays at
            // FirstPointZ + Length + 1.
            if (DisplayHeaders)
            {
                axes[0].FirstPointZ = FirstPointZ - 1;
                axes[1].FirstPointZ = FirstPointZ - 1;
                axes[2].FirstPointZ = (FirstPointZ + 1) + Length;
                axes[3].FirstPointZ = (FirstPointZ + 1) + Length;
            }
            else
            {
                axes[0].FirstPointZ = (FirstPointZ - 1) + ScopeWidth;
                axes[1].FirstPointZ = (FirstPointZ - 1) + ScopeWidth;
                axes[2].FirstPointZ = (FirstPointZ + 1) + Length;
                axes[3].FirstPointZ = (FirstPointZ + 1) + Length;
            }
        }

        /// <summary>
        /// Method changes value of Z scale
        /// </summary>
        private void ChangeZScale()
        {
            // The layout and angle calls inside the loop repeat for each of the four axes. They do
            // not depend on i, so they only need to run after all IsNone flags are set. Turning
            // the scale on while IsHidden is true leaves every IsNone untouched, so hidden axes
            // stay hidden.
            for (var i = 0; i < axes.Count(); i++)
            {
                if (ZScale)
                {
                    if (!IsHidden)
                    {
                        axes[i].IsNone = !ZScale;
                        ChangePositionAxes();
                        this.ChangePositionAngle();
                    }
                }
                else
                {
                    axes[i].IsNone = !ZScale;
                    ChangePositionAxes();
                    ChangePositionAngle();
                }
            }
        }

        /// <summary>
        /// Method changes properties to be used to draw axes.
        /// This method applies them only if the camera is not over the plate.
        /// </summary>
        private void ChangePositionAxes()
        {
            // Layout is applied only when the scale is on, the axes are shown and the camera is
            // not over the plate. In the over-plate case the layout is set from PositionAngle by
            // ChangePositionAngle, so callers run both methods in that order.
            if (ZScale)
            {
                if (!IsHidden)
                {
                    if (!IsCameraOverPlate)
                    {
                        ChangePositionAxesNotOverPlate();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Method changes properties to be used to draw axes.
        /// This method is used only if the camera is not over the plate.
        /// </summary>
        private void ChangePositionAxesNotOverPlate()
        {
            // Flags are in axis index order 0..3. Each corner position hides at most one axis, the
            // one at that corner, and marks two axes as fixed-number. Positions.None shows all
            // four with none fixed. An unlisted value leaves the axes as they were.
            switch (Position)
            {
                case Positions.CenterBottom:
                    SetAxesRightDirection(false, false, true, false);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(false, false, true, true);
                    break;
                case Positions.CenterTop:
                    SetAxesRightDirection(true, false, false, false);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(true, true, false, false);
                    break;
                case Positions.LeftBottom:
                    SetAxesRightDirection(false, false, true, false);
                    SetAxesIsNone(false, false, false, true);
                    SetAxesIsFix(true, false, true, false);
                    break;
                case Positions.LeftCenter:
                    SetAxesRightDirection(false, false, false, true);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(true, false, false, true);
                    break;
                case Positions.LeftTop:
                    SetAxesRightDirection(false, false, false, true);
                    SetAxesIsNone(true, false, false, false);
                    SetAxesIsFix(false, true, false, true);
                    break;
                case Positions.RightBottom:
                    SetAxesRightDirection(false, true, false, false);
                    SetAxesIsNone(false, false, true, false);
                    SetAxesIsFix(false, true, false, true);
                    break;
                case Positions.RightCenter:
                    SetAxesRightDirection(false, true, false, false);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(false, true, true, false);
                    break;
                case Positions.RightTop:
                    SetAxesRightDirection(true, false, false, false);
                    SetAxesIsNone(false, true, false, false);
                    SetAxesIsFix(true, false, true, false);
                    break;
                case Positions.None:
                    SetAxesRightDirection(true, false, false, false);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(false, false, false, false);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Method changes properties to be used to draw axes.
        /// This method is used only if the camera is over the plate.
        /// </summary>
        private void ChangePositionAxesOverPlate()
        {
            // The four flags to each Set* call are in axis index order 0..3. Only the
            // camera-over-plate branch of ChangePositionAngle calls this, so these flags override
            // whatever ChangePositionAxesNotOverPlate left from the last non-over-plate state.
            switch (PositionAngle)
            {
                case AnglePositions.Down:
                    SetAxesRightDirection(false, true, false, false);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(true, true, false, false);
                    break;
                case AnglePositions.Left:
                    SetAxesRightDirection(false, false, true, false);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(false, true, true, false);
                    break;
                case AnglePositions.Right:
                    SetAxesRightDirection(true, false, false, false);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(true, false, false, true);
                    break;
                case AnglePositions.Top:
                    SetAxesRightDirection(false, false, false, true);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(false, false, true, true);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Method resets the position of axes.
        /// </summary>
        internal void ResetPositionAngle()
        {
            // Each branch first writes one angle and then the final one. This forces a real change
            // of RotateY even when the final angle equals the current value, so the axis
            // re-applies its rotation. For example, Top goes 0 then 179, and Down goes 179 then 0.
            if (!IsHidden)
            {
                if (PositionAngle == AnglePositions.Top)
                {
                    axes[0].RotateY = 0;
                    axes[1].RotateY = 0;
                    axes[2].RotateY = 0;
                    axes[3].RotateY = 0;
                    axes[0].RotateY = 179;
                    axes[1].RotateY = 179;
                    axes[2].RotateY = 179;
                    axes[3].RotateY = 179;
                }
                else if (PositionAngle == AnglePositions.Right)
                {

                    axes[1].RotateY = -90;
                    axes[0].RotateY = -90;
                    axes[3].RotateY = -90;
                    axes[2].RotateY = -90;
                    axes[0].RotateY = 90;
                    axes[1].RotateY = 90;
                    axes[2].RotateY = 90;
                    axes[3].RotateY = 90;
                }
                else if (PositionAngle == AnglePositions.Down)
                {

                    axes[0].RotateY = 179;
                    axes[1].RotateY = 179;
                    axes[2].RotateY = 179;
                    axes[3].RotateY = 179;
                    axes[0].RotateY = 0;
                    axes[1].RotateY = 0;
                    axes[2].RotateY = 0;
                    axes[3].RotateY = 0;
                }
                else
                {
                    axes[0].RotateY = 90;
                    axes[1].RotateY = 90;
                    axes[2].RotateY = 90;
                    axes[3].RotateY = 90;
                    axes[1].RotateY = -90;
                    axes[0].RotateY = -90;
                    axes[3].RotateY = -90;
                    axes[2].RotateY = -90;
                }
            }
        }

        /// <summary>
        /// Method changes the angle of axes.
        /// </summary>
        private void ChangePositionAngle()
        {
            // Left is -90, Right (the else branch) is 90, Top is 179 and Down is 0. The code uses
            // 179 rather than 180 for Top.
            if (ZScale)
            {
                if (!IsHidden)
                {
                    if (PositionAngle == AnglePositions.Down)
                    {
                        axes[0].RotateY = 0;
                        axes[1].RotateY = 0;
                        axes[2].RotateY = 0;
                        axes[3].RotateY = 0;
                    }
                    else if (PositionAngle == AnglePositions.Left)
                    {
                        axes[1].RotateY = -90;
                        axes[0].RotateY = -90;
                        axes[3].RotateY = -90;
                        axes[2].RotateY = -90;
                    }
                    else if (PositionAngle == AnglePositions.Top)
                    {
                        axes[0].RotateY = 179;
                        axes[1].RotateY = 179;
                        axes[2].RotateY = 179;
                        axes[3].RotateY = 179;
                    }
                    else
                    {
                        axes[0].RotateY = 90;
                        axes[1].RotateY = 90;
                        axes[2].RotateY = 90;
                        axes[3].RotateY = 90;
                    }
                    if (IsCameraOverPlate)
                        ChangePositionAxesOverPlate();
                }
            }
        }

        /// <summary>
        /// Method set value of IsFix property
        /// </summary>
        /// <param name="ax1">Property value of axis1.</param>
        /// <param name="ax2">Property value of axis2.</param>
        /// <param name="ax3">Property value of axis3.</param>
        /// <param name="ax4">Property value of axis4.</param>
        private void SetAxesIsFix(bool ax1, bool ax2, bool ax3, bool ax4)
        {
            axes[0].IsFixNumber = ax1;
            axes[1].IsFixNumber = ax2;
            axes[2].IsFixNumber = ax3;
            axes[3].IsFixNumber = ax4;
        }

        /// <summary>
        /// Method set value of IsNone property
        /// </summary>
        /// <param name="ax1">Property value of axis1.</param>
        /// <param name="ax2">Property value of axis2.</param>
        /// <param name="ax3">Property value of axis3.</param>
        /// <param name="ax4">Property value of axis4.</param>
        private void SetAxesIsNone(bool ax1, bool ax2, bool ax3, bool ax4)
        {
            axes[0].IsNone = ax1;
            axes[1].IsNone = ax2;
            axes[2].IsNone = ax3;
            axes[3].IsNone = ax4;
        }

        /// <summary>
        /// Method set value of RightDirection property
        /// </summary>
        /// <param name="ax1">Property value of axis1.</param>
        /// <param name="ax2">Property value of axis2.</param>
        /// <param name="ax3">Property value of axis3.</param>
        /// <param name="ax4">Property value of axis4.</param>
        private void SetAxesRightDirection(bool ax1, bool ax2, bool ax3, bool ax4)
        {
            axes[0].RightDirection = ax1;
            axes[1].RightDirection = ax2;
            axes[2].RightDirection = ax3;
            axes[3].RightDirection = ax4;
        }

        /// <summary>
        /// Method changes min value of axis
        /// </summary>
        /// <param name="value">Min value.</param>
        private void SetMinValue(double value)
        {
            for (var i = 0; i < axes.Count(); i++)
                axes[i].MinValue = value;
        }

        /// <summary>
        /// Method changes max value of axis
        /// </summary>
        /// <param name="value">Max value.</param>
        private void SetMaxValue(double value)
        {
            for (var i = 0; i < axes.Count(); i++)
                axes[i].MaxValue = value;
        }

        /// <summary>
        /// Method changes the height of axes
        /// </summary>
        private void ChangeHeight()
        {
            for (var i = 0; i < axes.Count(); i++)
                axes[i].Height = Height;
        }

        /// <summary>
        /// Method changes visibility of axes
        /// </summary>
        private void ChangeIsHidden()
        {
            // Mirrors ChangeZScale. Hiding always sets IsNone on every axis. Showing again clears
            // IsNone only while ZScale is on, so the axes stay off if the scale itself is
            // disabled.
            for (var i = 0; i < axes.Count(); i++)
            {
                if (IsHidden)
                {
                    axes[i].IsNone = IsHidden;
                    ChangePositionAxes();
                    ChangePositionAngle();
                }
                else
                {
                    if (ZScale)
                    {
                        axes[i].IsNone = IsHidden;
                        ChangePositionAxes();
                        ChangePositionAngle();
                    }
                }
            }

        }
    }

}
