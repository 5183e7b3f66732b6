/*
 * Builds four Axis models as children of one 3D visual, one at each corner of a plate's rectangle,
 * and keeps them in step with the plate's dependency properties. Each property-changed callback
 * routes to a private method that recomputes one aspect: the X and Z corner coordinates, the
 * shared Y, the height, the value range, visibility, or each axis's direction flag, fixed-number
 * flag and yaw. The position and angle layouts are applied only while ZScale is true and IsHidden
 * is false. When the camera is over the plate, the angle-based flag pattern takes the place of the
 * position-based one. The constructor applies the default layout itself, because WPF raises no
 * change callback for default values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using WPFPlateControl.Enumerations;

namespace WPFPlateControl.Control3D
{
    class Axes : ModelVisual3D
    {
        /// <summary>
        /// Corner of the plate. A change to X moves axes along X, and a change to Z moves them
        /// along Z, together with Width and Length respectively. Y is copied unchanged to every
        /// axis.
        /// </summary>
        public static readonly DependencyProperty FirstPointXProperty = DependencyProperty.Register(
            "FirstPointX", typeof(double), typeof(Axes),
            new PropertyMetadata(0.0, PointChanged));

        public static readonly DependencyProperty FirstPointYProperty = DependencyProperty.Register(
            "FirstPointY", typeof(double), typeof(Axes),
            new PropertyMetadata(0.0, PointChanged));

        public static readonly DependencyProperty FirstPointZProperty = DependencyProperty.Register(
            "FirstPointZ", typeof(double), typeof(Axes),
            new PropertyMetadata(0.0, PointChanged));

        /// <summary>
        /// Length and Width are the extents along Z and X. ValidateSize makes SetValue throw for a
        /// negative value, and also for NaN, since NaN &gt;= 0 is false.
        /// </summary>
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register(
            "Length", typeof(double), typeof(Axes),
            new PropertyMetadata(0.0, PointChanged), ValidateSize);

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width", typeof(double), typeof(Axes),
            new PropertyMetadata(0.0, PointChanged), ValidateSize);

        /// <summary>
        /// Height is passed straight to every axis and does not affect the corner coordinates.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height", typeof(double), typeof(Axes),
            new PropertyMetadata(0.0, HeightChanged));

        /// <summary>
        /// When false, every axis is set to IsNone, and the position and angle layouts are no
        /// longer applied until it is true again.
        /// </summary>
        public static readonly DependencyProperty ZScaleProperty = DependencyProperty.Register(
            "ZScale", typeof(bool), typeof(Axes),
            new PropertyMetadata(true, ZScaleChanged));

        /// <summary>
        /// ScopeWidth reuses the DisplayHeaders callback because it only shifts the low-X and low-Z
        /// axes, and only while headers are off.
        /// </summary>
        public static readonly DependencyProperty ScopeWidthProperty = DependencyProperty.Register(
            "ScopeWidth", typeof(double), typeof(Axes),
            new PropertyMetadata(0.0, DisplayHeadersChanged), ValidateSize);

        /// <summary>
        /// Position chooses the flag pattern used while the camera is not over the plate.
        /// PositionAngle sets the yaw and, with the camera over the plate, also the flag pattern.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(Positions), typeof(Axes),
            new PropertyMetadata(Positions.CenterBottom, PositionChanged));

        public static readonly DependencyProperty PositionAngleProperty = DependencyProperty.Register(
            "PositionAngle", typeof(AnglePositions), typeof(Axes),
            new PropertyMetadata(AnglePositions.Down, PositionAngleChanged));

        public static readonly DependencyProperty DisplayHeadersProperty = DependencyProperty.Register(
            "DisplayHeaders", typeof(bool), typeof(Axes),
            new PropertyMetadata(true, DisplayHeadersChanged));

        /// <summary>
        /// Hiding sets every axis to IsNone. Unhiding restores the layout only if ZScale is also
        /// true.
        /// </summary>
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(
            "IsHidden", typeof(bool), typeof(Axes),
            new PropertyMetadata(false, IsHiddenChanged));

        public static readonly DependencyProperty IsCameraOverPlateProperty = DependencyProperty.Register(
            "IsCameraOverPlate", typeof(bool), typeof(Axes),
            new PropertyMetadata(false, IsCameraOverPlateChanged));

        /// <summary>
        /// Value range shared by all axes. These are plain fields rather than dependency
        /// properties, so their setters push each new value to the axes directly.
        /// </summary>
        private double minValue;
        private double maxValue;

        /// <summary>
        /// Always four axes, in the order used by every SetAxes argument list: 0 at low X and low
        /// Z, 1 at high X and low Z, 2 at high X and high Z, 3 at low X and high Z (relative to
        /// FirstPoint, with non-negative Width and Length).
        /// </summary>
        private Axis[] axes;

        /// <summary>
        /// The axes must exist before any layout runs. With the defaults (ZScale true, not hidden,
        /// camera not over plate, CenterBottom, Down), these two calls apply the CenterBottom flag
        /// pattern and a yaw of 0.
        /// </summary>
        public Axes()
        {
            createAxes();
            ChangePositionAxes();
            ChangePositionAngle();
        }

        public bool ZScale
        {
            get
            {
                return (bool)GetValue(ZScaleProperty);
            }
            set
            {
                SetValue(ZScaleProperty, value);
            }
        }
        public double Length
        {
            get
            {
                return (double)GetValue(LengthProperty);
            }
            set
            {
                SetValue(LengthProperty, value);
            }
        }
        public double Width
        {
            get
            {
                return (double)GetValue(WidthProperty);
            }
            set
            {
                SetValue(WidthProperty, value);
            }
        }
        public double Height
        {
            get
            {
                return (double)GetValue(HeightProperty);
            }
            set
            {
                SetValue(HeightProperty, value);
            }
        }
        public double FirstPointX
        {
            get
            {
                return (double)GetValue(FirstPointXProperty);
            }
            set
            {
                SetValue(FirstPointXProperty, value);
            }
        }
        public double FirstPointY
        {
            get
            {
                return (double)GetValue(FirstPointYProperty);
            }
            set
            {
                SetValue(FirstPointYProperty, value);
            }
        }
        public double FirstPointZ
        {
            get
            {
                return (double)GetValue(FirstPointZProperty);
            }
            set
            {
                SetValue(FirstPointZProperty, value);
            }
        }
        public Positions Position
        {
            get
            {
                return (Positions)GetValue(PositionProperty);
            }
            set
            {
                SetValue(PositionProperty, value);
            }
        }
        public AnglePositions PositionAngle
        {
            get
            {
                return (AnglePositions)GetValue(PositionAngleProperty);
            }
            set
            {
                SetValue(PositionAngleProperty, value);
            }
        }

        public bool DisplayHeaders
        {
            get
            {
                return (bool)GetValue(DisplayHeadersProperty);
            }
            set
            {
                SetValue(DisplayHeadersProperty, value);
            }
        }
        public double ScopeWidth
        {
            get
            {
                return (double)GetValue(ScopeWidthProperty);
            }
            set
            {
                SetValue(ScopeWidthProperty, value);
            }
        }
        /// <summary>
        /// Settable only from inside the assembly; storing the field and then forwarding it keeps
        /// the getter and the axes in agreement.
        /// </summary>
        internal double MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
                SetMinValue(value);
            }
        }
        internal double MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
                SetMaxValue(value);
            }
        }
        public bool IsHidden
        {
            get
            {
                return (bool)GetValue(IsHiddenProperty);
            }
            set
            {
                SetValue(IsHiddenProperty, value);
            }
        }
        public bool IsCameraOverPlate
        {
            get
            {
                return (bool)GetValue(IsCameraOverPlateProperty);
            }
            set
            {
                SetValue(IsCameraOverPlateProperty, value);
            }
        }

        /// <summary>
        /// Used for Length, Width and ScopeWidth, so zero is allowed but any negative value is
        /// rejected by SetValue.
        /// </summary>
        private static bool ValidateSize(object value)
        {
            return (double)value >= 0;
        }
        /// <summary>
        /// Shared by four properties and told apart by registered name: a Width change recomputes
        /// X, a Length change recomputes Z, and FirstPointY touches only Y.
        /// </summary>
        private static void PointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Axes a = (Axes)obj;
            if (args.Property.Name == "FirstPointX" || args.Property.Name == "Width") a.ChangePositionX();
            if (args.Property.Name == "FirstPointY") a.ChangePositiontY();
            if (args.Property.Name == "FirstPointZ" || args.Property.Name == "Length") a.ChangePositionZ();
        }
        private static void ZScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Axes a = (Axes)obj;
            a.ChangeZScale();
        }
        private static void IsHiddenChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Axes a = (Axes)obj;
            a.ChangeIsHidden();
        }
        private static void PositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Axes a = (Axes)obj;
            a.ChangePositionAxes();
        }
        private static void PositionAngleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Axes a = (Axes)obj;
            a.ChangePositionAngle();
        }
        /// <summary>
        /// Runs for both DisplayHeaders and ScopeWidth, recomputing X and Z because both methods
        /// branch on DisplayHeaders.
        /// </summary>
        private static void DisplayHeadersChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Axes a = (Axes)obj;
            a.ChangePositionX();
            a.ChangePositionZ();
        }
        /// <summary>
        /// Height changes reach the axes only through this callback and do not trigger any other
        /// layout.
        /// </summary>
        private static void HeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Axes a = (Axes)obj;
            a.ChangeHeight();
        }
        /// <summary>
        /// ChangePositionAxes does nothing while the camera is over the plate. Turning the flag on
        /// therefore relies on ChangePositionAngle to apply the angle pattern, and turning it off
        /// restores the Position pattern.
        /// </summary>
        private static void IsCameraOverPlateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Axes a = (Axes)obj;
            a.ChangePositionAxes();
            a.ChangePositionAngle();
        }
        /// <summary>
        /// Each axis starts with Length and Width of 0.2. Adding it to Children makes it render as
        /// part of this visual, so all four move with any transform on it.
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
                axes[i].Length = 0.2;
                axes[i].Width = 0.2;
                Children.Add(axes[i]);
            }
        }

        /// <summary>
        /// Puts the low-X axes one unit before FirstPointX and the high-X axes one unit past
        /// FirstPointX + Width. Example: FirstPointX 2 and Width 10 give 1 for axes 0 and 3 and 13
        /// for axes 1 and 2. With headers off and ScopeWidth 3, axes 0 and 3 move to 4, while axes
        /// 1 and 2 stay at 13.
        /// </summary>
        private void ChangePositionX()
        {
            if (DisplayHeaders)
            {
                axes[0].FirstPointX = FirstPointX - 1;
                axes[1].FirstPointX = FirstPointX + Width+1;
                axes[2].FirstPointX = FirstPointX + Width+1;
                axes[3].FirstPointX = FirstPointX - 1;
            }
            else
            {
                axes[0].FirstPointX = (FirstPointX - 1)+ScopeWidth;
                axes[1].FirstPointX = FirstPointX + 1 + Width;
                axes[2].FirstPointX = FirstPointX + 1 + Width;
                axes[3].FirstPointX = (FirstPointX - 1)+ScopeWidth;
            }
        }

        /// <summary>
        /// Y is the same for all four axes; no extent is added.
        /// </summary>
        private void ChangePositiontY()
        {
            axes[0].FirstPointY = FirstPointY;
            axes[1].FirstPointY = FirstPointY;
            axes[2].FirstPointY = FirstPointY;
            axes[3].FirstPointY = FirstPointY;
        }

        /// <summary>
        /// Same scheme along Z, using Length. Example: FirstPointZ 0 and Length 5 put axes 0 and 1
        /// at -1 and axes 2 and 3 at 6. With headers off and ScopeWidth 3, axes 0 and 1 move to 2.
        /// </summary>
        private void ChangePositionZ()
        {
            if (DisplayHeaders)
            {
                axes[0].FirstPointZ = FirstPointZ - 1;
                axes[1].FirstPointZ = FirstPointZ - 1;
                axes[2].FirstPointZ = FirstPointZ + 1 + Length;
                axes[3].FirstPointZ = FirstPointZ + 1 + Length;
            }
            else
            {
                axes[0].FirstPointZ = (FirstPointZ - 1)+ScopeWidth;
                axes[1].FirstPointZ = (FirstPointZ - 1)+ScopeWidth;
                axes[2].FirstPointZ = FirstPointZ + 1 + Length;
                axes[3].FirstPointZ = FirstPointZ + 1 + Length;
            }
        }

        /// <summary>
        /// With ZScale false, every axis gets IsNone true, and the two layout calls return at once
        /// because they require ZScale. With ZScale true and not hidden, each pass clears one
        /// axis's IsNone and then reapplies the layout. After the last pass, the visibility set by
        /// the Position pattern, or by the over-plate pattern, is what remains. While hidden,
        /// turning ZScale on changes nothing.
        /// </summary>
        private void ChangeZScale()
        {
            for (int i = 0; i < axes.Count(); i++)
            {
                if (!ZScale)
                {
                    axes[i].IsNone = !ZScale;
                    ChangePositionAxes();
                    ChangePositionAngle();
                }
                else
                {
                    if (!IsHidden)
                    {
                    axes[i].IsNone = !ZScale;
                    ChangePositionAxes();
                    ChangePositionAngle();
                    }
                }
            }
        }
        /// <summary>
        /// Applies the Position pattern only when the axes are visible and the camera is not over
        /// the plate. The over-plate case is reached through ChangePositionAngle instead.
        /// </summary>
        private void ChangePositionAxes()
        {
            if (ZScale && !IsHidden)
            {
                if (!IsCameraOverPlate) ChangePositionAxesNotOverPlate();
             }
         }
        /// <summary>
        /// Each case writes three four-flag patterns, one flag per axis in index order. For
        /// example, CenterBottom gives RightDirection only to axis 2, keeps all axes visible and
        /// sets IsFixNumber on axes 2 and 3. LeftBottom and the three Left/Right cases named Top or
        /// Bottom hide one axis each. A value with no case leaves the flags unchanged.
        /// </summary>
        private void ChangePositionAxesNotOverPlate()
        {
            switch (Position)
            {
                case Positions.CenterBottom:
                    SetAxesRightDirection(false, false, true, false);
                    SetAxesIsNone (false, false, false, false);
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
                    SetAxesIsNone(false, false, false,false);
                    SetAxesIsFix(false, true, true, false);
                    break;
                case Positions.RightTop:
                    SetAxesRightDirection(true, false, false, false);
                    SetAxesIsNone(false,true,false,false);
                    SetAxesIsFix(true, false, true, false);
                    break;
                case Positions.None:
                    SetAxesRightDirection(true, false, false, false);
                    SetAxesIsNone(false, false, false, false);
                    SetAxesIsFix(false, false,false,false);
                    break;
            }
        
        }

        /// <summary>
        /// Called only from ChangePositionAngle, so it inherits that method's ZScale and IsHidden
        /// check. Every case clears IsNone on all four axes, undoing any axis hidden by the
        /// Position pattern.
        /// </summary>
        private void ChangePositionAxesOverPlate()
        {
            switch (PositionAngle)
            {
                case AnglePositions.Down:
                    SetAxesRightDirection(false, true, false,false);
                    SetAxesIsNone(false, false, false,false);
                    SetAxesIsFix (true,true,false,false);
                    break;
                case AnglePositions.Left:
                    SetAxesRightDirection(false, false,true, false);
                    SetAxesIsNone(false, false, false,false);
                    SetAxesIsFix (false,true,true,false);
                    break;
                case AnglePositions.Right:
                    SetAxesRightDirection(true,false,false,false);
                    SetAxesIsNone(false, false, false,false);
                    SetAxesIsFix (true,false,false,true);
                    break;
                case AnglePositions.Top:
                    SetAxesRightDirection(false, false, false,true);
                    SetAxesIsNone(false, false, false,false);
                    SetAxesIsFix (false,false,true,true);
                    break;
            }
        }

        /// <summary>
        /// Skipped while hidden but, unlike ChangePositionAngle, not gated on ZScale. Each branch
        /// first writes an intermediate yaw and then the yaw that ChangePositionAngle uses for the
        /// same angle (Top 179, Right 90, Down 0, otherwise -90), so the last write always differs
        /// from the one before it. It does not reapply any flag pattern.
        /// </summary>
        internal void ResetPositionAngle()
        {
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
        /// Gives all four axes one shared yaw: Down 0, Left -90, Top 179, and 90 for any other
        /// value. With the camera over the plate it then applies the angle-based flags, which is
        /// why IsCameraOverPlate and PositionAngle changes both end here.
        /// </summary>
        private void ChangePositionAngle()
        {
            if (ZScale && !IsHidden)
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
                if (IsCameraOverPlate) ChangePositionAxesOverPlate();
            }
        }
        /// <summary>
        /// These three setters map their arguments in order to axes[0] through axes[3], and every
        /// layout case relies on that order.
        /// </summary>
        private void SetAxesIsFix(bool ax1, bool ax2, bool ax3, bool ax4)
        {
            axes[0].IsFixNumber = ax1;
            axes[1].IsFixNumber = ax2;
            axes[2].IsFixNumber = ax3;
            axes[3].IsFixNumber = ax4;
        }
        private void SetAxesIsNone(bool ax1, bool ax2, bool ax3, bool ax4)
        {
            axes[0].IsNone = ax1;
            axes[1].IsNone = ax2;
            axes[2].IsNone = ax3;
            axes[3].IsNone = ax4;
        }
        private void SetAxesRightDirection(bool ax1, bool ax2, bool ax3, bool ax4)
        {
            axes[0].RightDirection = ax1;
            axes[1].RightDirection = ax2;
            axes[2].RightDirection = ax3;
            axes[3].RightDirection = ax4;
        }
        /// <summary>
        /// Called from the MinValue and MaxValue setters after the field is stored, so each axis
        /// gets the same range.
        /// </summary>
        private void SetMinValue(double value)
        {
            for (int i = 0; i < axes.Count(); i++) axes[i].MinValue = value;
        }
        private void SetMaxValue(double value)
        {
            for (int i = 0; i < axes.Count(); i++) axes[i].MaxValue = value;
        }
        /// <summary>
        /// Reads the dependency property's current value rather than the callback's arguments,
        /// which gives the same number since the callback runs after the value is set.
        /// </summary>
        private void ChangeHeight()
        {
            for (int i = 0; i < axes.Count(); i++) axes[i].Height = Height;
        }
        /// <summary>
        /// Hiding sets IsNone on every axis, and the layout calls return at once because they
        /// require the axes to be visible. Unhiding with ZScale true clears one axis per pass and
        /// then reapplies the layout, so the final visibility is the pattern's. Unhiding with
        /// ZScale false leaves every axis as IsNone.
        /// </summary>
        private void ChangeIsHidden()
        {
            for (int i = 0; i < axes.Count(); i++) 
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
