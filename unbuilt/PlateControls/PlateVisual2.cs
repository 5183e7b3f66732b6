/*
 * Draws four axis markers, stored as child visuals, at the corners of a rectangular plate in 3D.
 * Dependency properties carry the geometry and display options, and each one's change callback
 * moves the markers or changes how they look. Corner coordinates come from the origin, width,
 * depth and header settings. Visibility and rotation come from the Z-scale, hidden and camera
 * flags and the two position enums. Every callback writes straight into the same _axis array,
 * which the constructor must fill before any property is set.
 */
namespace PlateControls {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using WPFPlateControl.Control3D;
    using WPFPlateControl.Enumerations;

    class PlateVisual2 : ModelVisual3D
    {
        /// <summary>
        /// Positions indices:
        /// 0 - P1
        /// 1 - P2
        /// 2 - P3
        /// 3 - P4
        /// </summary>
        Axis[] _axis;

        /// <summary>
        /// Backing stores for MinValue and MaxValue; each is also pushed to every axis when its
        /// property is set.
        /// </summary>
        double _minValue;
        double _maxValue;

        /// <summary>
        /// WPF invokes change callbacks only when a value actually changes, so the defaults below
        /// never reach the axes; axes keep their own defaults until each property is first set.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(PlateVisual2), new PropertyMetadata(0.0, HeightChanged));

        /// <summary>
        /// Registered as "JointLength"; PointChanged matches that string, not the CLR name Depth,
        /// to route changes to UpdateZ2. ValidatePoint makes SetValue throw for negative values.
        /// </summary>
        public static readonly DependencyProperty DepthProperty =
            DependencyProperty.Register("JointLength", typeof(double), typeof(PlateVisual2), new PropertyMetadata(0.0, PointChanged), ValidatePoint);

        /// <summary>
        /// Registered as "MinY" and rejected when negative. Its callback recomputes both X and Z
        /// corners, because the offset shifts the near edges when headers are off.
        /// </summary>
        public static readonly DependencyProperty HeaderOffsetProperty =
            DependencyProperty.Register("MinY", typeof(double), typeof(PlateVisual2), new PropertyMetadata(0.0, DisplayHeadersChanged), ValidatePoint);

        /// <summary>
        /// A change here goes through PointChanged's nameof(Width) check, which equals the
        /// registered name "Width", so it re-runs UpdateX.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(PlateVisual2), new PropertyMetadata(0.0, PointChanged), ValidatePoint);

        /// <summary>
        /// Registered as "X"; PointChanged compares against this string.
        /// </summary>
        public static readonly DependencyProperty OriginXProperty =
            DependencyProperty.Register("X", typeof(double), typeof(PlateVisual2), new PropertyMetadata(default(double), PointChanged));

        /// <summary>
        /// Registered as "ZOffset", which PointChanged sends to UpdateZ2 together with
        /// "JointLength".
        /// </summary>
        public static readonly DependencyProperty OriginZProperty =
            DependencyProperty.Register("ZOffset", typeof(double), typeof(PlateVisual2), new PropertyMetadata(default(double), PointChanged));

        /// <summary>
        /// Registered as "Z" but feeds FirstPointY of every axis through UpdateZ, not the Z
        /// coordinates.
        /// </summary>
        public static readonly DependencyProperty OriginYProperty =
            DependencyProperty.Register("Z", typeof(double), typeof(PlateVisual2), new PropertyMetadata(0.0, PointChanged));

        /// <summary>
        /// When false, RedrawChanged sets IsNone true on all axes, and both Correct methods then do
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty IsZScaledProperty =
            DependencyProperty.Register("ZScale", typeof(bool), typeof(PlateVisual2), new PropertyMetadata(true, ZScaleChanged));

        /// <summary>
        /// Chooses which of the SetRightDirection, SetIsNone and SetIsFixNumber tables
        /// UpdateHeaderHeigthPosition applies while the camera is not over the plate.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(Positions), typeof(PlateVisual2), new PropertyMetadata(Positions.CenterBottom, PositionChanged));

        /// <summary>
        /// Sets the common RotateY of all axes and, while the camera is over the plate, also picks
        /// the flag table in UpdateHeaderAnglePosition.
        /// </summary>
        public static readonly DependencyProperty AnglePositionProperty =
            DependencyProperty.Register("AnglePosition", typeof(AnglePositions), typeof(PlateVisual2), new PropertyMetadata(AnglePositions.Down, PositionAngleChanged));

        public static readonly DependencyProperty ShowHeadersProperty =
            DependencyProperty.Register("DisplayHeaders", typeof(bool), typeof(PlateVisual2), new PropertyMetadata(true, DisplayHeadersChanged));

        /// <summary>
        /// Visibility needs both IsZScaled true and IsHidden false; either one alone can hide every
        /// axis.
        /// </summary>
        public static readonly DependencyProperty IsHiddenProperty =
            DependencyProperty.Register("IsHidden", typeof(bool), typeof(PlateVisual2), new PropertyMetadata(false, IsHiddenChanged));

        /// <summary>
        /// Switches which table drives the direction and flag settings: the Position table when
        /// false, the AnglePosition table when true.
        /// </summary>
        public static readonly DependencyProperty IsCameraOverPlateProperty =
            DependencyProperty.Register("IsCameraOverPlate", typeof(bool), typeof(PlateVisual2), new PropertyMetadata(false, IsCameraOverPlateChanged));

        public bool IsZScaled
        {
            get { return (bool)GetValue(IsZScaledProperty); }
            set { SetValue(IsZScaledProperty, value); }
        }

        public double OriginZ
        {
            get { return (double)GetValue(OriginZProperty); }
            set { SetValue(OriginZProperty, value); }
        }

        public double Depth
        {
            get { return (double)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public double OriginX
        {
            get { return (double)GetValue(OriginXProperty); }
            set { SetValue(OriginXProperty, value); }
        }

        public double OriginY
        {
            get { return (double)GetValue(OriginYProperty);}
            set { SetValue(OriginYProperty, value); }
        }

        public double HeaderOffset
        {
            get { return (double)GetValue(HeaderOffsetProperty); }
            set { SetValue(HeaderOffsetProperty, value); }
        }

        /// <summary>
        /// Not a dependency property, so the value is kept in a field and copied to each axis on
        /// every set, including repeated equal values.
        /// </summary>
        internal double MinValue
        {
            get { return _minValue; }
            set { _minValue = value; ChangeMinValue(value); }
        }

        internal double MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; ChangeMaxValue(value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public Positions Position
        {
            get { return (Positions)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public AnglePositions AnglePosition
        {
            get { return (AnglePositions)GetValue(AnglePositionProperty); }
            set { SetValue(AnglePositionProperty, value); }
        }

        public bool ShowHeaders
        {
            get { return (bool)GetValue(ShowHeadersProperty); }
            set { SetValue(ShowHeadersProperty, value); }
        }

        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        public bool IsCameraOverPlate
        {
            get { return (bool)GetValue(IsCameraOverPlateProperty); }
            set { SetValue(IsCameraOverPlateProperty, value); }
        }


        public PlateVisual2()
        {
            Initi();
        }

        /// <summary>
        /// Position1, Position2, Position3, Position4
        /// </summary>
        void Initi()
        {
            _axis = new Axis[4];
            _axis[0] = new Axis();
            _axis[1] = new Axis();
            _axis[2] = new Axis();
            _axis[3] = new Axis();
            // _axis.Count() is the LINQ extension on the array and always yields 4 here.
            for (int i = 0; i < _axis.Count(); i++)
            {
                _axis[i].Length = 0.2;
                _axis[i].Width = 0.2;
                Children.Add(_axis[i]);
            }
        }
        /// <summary>
        /// Validation callback for Depth, HeaderOffset and Width: a negative value fails, and the
        /// SetValue call that supplied it throws.
        /// </summary>
        static bool ValidatePoint(object value)
        {
            return (double)value >= 0;
        }

        /// <summary>
        /// Dispatches on the registered property name, not the CLR name. "X" or "Width" moves the X
        /// corners, "Z" moves the Y of every axis, and "ZOffset" or "JointLength" moves the Z
        /// corners.
        /// </summary>
        static void PointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var model = (PlateVisual2)obj;
            if (args.Property.Name == "X" || args.Property.Name == nameof(Width))
                model.UpdateX();
            if (args.Property.Name == "Z")
                model.UpdateZ();
            if (args.Property.Name == "ZOffset" || args.Property.Name == "JointLength")
                model.UpdateZ2();
        }
        static void ZScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var model = (PlateVisual2)obj;
            model.RedrawChanged();
        }
        static void IsHiddenChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var model = (PlateVisual2)obj;
            model.CheackingIsVisible();
        }
        static void PositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var model = (PlateVisual2)obj;
            model.CorrectHeaderHeigthPosition();
        }
        static void PositionAngleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var model = (PlateVisual2)obj;
            model.CorrectHeaderAnglePosition();
        }
        /// <summary>
        /// Shared by ShowHeaders and HeaderOffset. Both change the near-edge terms in UpdateX and
        /// UpdateZ2, so both coordinates are recomputed.
        /// </summary>
        static void DisplayHeadersChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var model = (PlateVisual2)obj;
            model.UpdateX();
            model.UpdateZ2();
        }
        static void HeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var model = (PlateVisual2)obj;
            model.HeightUpdate();
        }
        static void IsCameraOverPlateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var model = (PlateVisual2)obj;
            model.CorrectHeaderHeigthPosition();
            model.CorrectHeaderAnglePosition();
        }

        /// <summary>
        /// With headers shown, the markers sit one unit outside the plate on each side. Example:
        /// OriginX 2, Width 10 gives 1 for axes 0 and 3 and 13 for axes 1 and 2. With headers off,
        /// the low side adds HeaderOffset (0.5 gives 1.5); the high side is unchanged.
        /// </summary>
        void UpdateX()
        {
            if (ShowHeaders)
            {
                _axis[0].FirstPointX = OriginX - 1;
                _axis[1].FirstPointX = OriginX + Width + 1;
                _axis[2].FirstPointX = OriginX + Width + 1;
                _axis[3].FirstPointX = OriginX - 1;
            }
            else
            {
                _axis[0].FirstPointX = OriginX - 1 + HeaderOffset;
                _axis[1].FirstPointX = OriginX + 1 + Width;
                _axis[2].FirstPointX = OriginX + 1 + Width;
                _axis[3].FirstPointX = OriginX - 1 + HeaderOffset;
            }
        }
        /// <summary>
        /// Every axis gets the same vertical coordinate from the property registered as "Z".
        /// </summary>
        void UpdateZ()
        {
            _axis[0].FirstPointY = OriginY;
            _axis[1].FirstPointY = OriginY;
            _axis[2].FirstPointY = OriginY;
            _axis[3].FirstPointY = OriginY;
        }
        /// <summary>
        /// Same pattern along Z. Example: OriginZ 0, Depth 4 puts axes 0 and 1 at -1 and axes 2 and
        /// 3 at 5; with headers off and HeaderOffset 0.5, axes 0 and 1 move to -0.5.
        /// </summary>
        void UpdateZ2()
        {
            if (ShowHeaders)
            {
                _axis[0].FirstPointZ = OriginZ - 1;
                _axis[1].FirstPointZ = OriginZ - 1;
                _axis[2].FirstPointZ = OriginZ + 1 + Depth;
                _axis[3].FirstPointZ = OriginZ + 1 + Depth;
            }
            else
            {
                _axis[0].FirstPointZ = OriginZ - 1 + HeaderOffset;
                _axis[1].FirstPointZ = OriginZ - 1 + HeaderOffset;
                _axis[2].FirstPointZ = OriginZ + 1 + Depth;
                _axis[3].FirstPointZ = OriginZ + 1 + Depth;
            }
        }
        /// <summary>
        /// When not scaled, each axis gets IsNone true, and the Correct calls do nothing because
        /// they require IsZScaled. When scaled and visible, IsNone is cleared, then the Correct
        /// calls reapply the active table. That table's SetIsNone may hide individual axes again,
        /// so the order matters. When scaled but hidden, nothing changes. The Correct calls repeat
        /// on each iteration with the same result.
        /// </summary>
        void RedrawChanged()
        {
            for (int i = 0; i < _axis.Count(); i++)
            {
                if (!IsZScaled)
                {
                    _axis[i].IsNone = !IsZScaled;
                    CorrectHeaderHeigthPosition();
                    CorrectHeaderAnglePosition();
                }
                else
                {
                    if (!IsHidden)
                    {
                        _axis[i].IsNone = !IsZScaled;
                        CorrectHeaderHeigthPosition();
                        CorrectHeaderAnglePosition();
                    }
                }
            }
        }
        /// <summary>
        /// Applies the Position table only when the axes are shown and the camera is not over the
        /// plate; in the other camera state CorrectHeaderAnglePosition applies the angle table
        /// instead.
        /// </summary>
        void CorrectHeaderHeigthPosition()
        {
            if (IsZScaled && !IsHidden)
                if (!IsCameraOverPlate)
                    UpdateHeaderHeigthPosition();
        }
        /// <summary>
        /// Each case writes all four axes for direction, IsNone and IsFixNumber, in axis index
        /// order 0 to 3. A Positions value with no case leaves the previous settings in place. For
        /// example, LeftBottom hides only axis 3, while LeftTop hides only axis 0.
        /// </summary>
        void UpdateHeaderHeigthPosition()
        {
            switch (Position)
            {
                case Positions.CenterBottom:
                    SetRightDirection(false, false, true, false);
                    SetIsNone(false, false, false, false);
                    SetIsFixNumber(false, false, true, true);
                    break;
                case Positions.CenterTop:
                    SetRightDirection(true, false, false, false);
                    SetIsNone(false, false, false, false);
                    SetIsFixNumber(true, true, false, false);
                    break;
                case Positions.LeftBottom:
                    SetRightDirection(false, false, true, false);
                    SetIsNone(false, false, false, true);
                    SetIsFixNumber(true, false, true, false);
                    break;
                case Positions.LeftCenter:
                    SetRightDirection(false, false, false, true);
                    SetIsNone(false, false, false, false);
                    SetIsFixNumber(true, false, false, true);
                    break;
                case Positions.LeftTop:
                    SetRightDirection(false, false, false, true);
                    SetIsNone(true, false, false, false);
                    SetIsFixNumber(false, true, false, true);
                    break;
                case Positions.RightBottom:
                    SetRightDirection(false, true, false, false);
                    SetIsNone(false, false, true, false);
                    SetIsFixNumber(false, true, false, true);
                    break;
                case Positions.RightCenter:
                    SetRightDirection(false, true, false, false);
                    SetIsNone(false, false, false, false);
                    SetIsFixNumber(false, true, true, false);
                    break;
                case Positions.RightTop:
                    SetRightDirection(true, false, false, false);
                    SetIsNone(false, true, false, false);
                    SetIsFixNumber(true, false, true, false);
                    break;
                case Positions.None:
                    SetRightDirection(true, false, false, false);
                    SetIsNone(false, false, false, false);
                    SetIsFixNumber(false, false, false, false);
                    break;
            }
        }
        /// <summary>
        /// Sets one rotation for all axes: Down 0, Left -90, Top 179, and any other value 90. With
        /// the camera over the plate, it then applies the AnglePosition flag table, which leaves
        /// every axis with IsNone false.
        /// </summary>
        void CorrectHeaderAnglePosition()
        {
            if (IsZScaled && !IsHidden)
            {
                if (AnglePosition == AnglePositions.Down)
                {
                    _axis[0].RotateY = 0;
                    _axis[1].RotateY = 0;
                    _axis[2].RotateY = 0;
                    _axis[3].RotateY = 0;
                }
                else if (AnglePosition == AnglePositions.Left)
                {
                    _axis[1].RotateY = -90;
                    _axis[0].RotateY = -90;
                    _axis[3].RotateY = -90;
                    _axis[2].RotateY = -90;
                }
                else if (AnglePosition == AnglePositions.Top)
                {
                    _axis[0].RotateY = 179;
                    _axis[1].RotateY = 179;
                    _axis[2].RotateY = 179;
                    _axis[3].RotateY = 179;
                }
                else
                {
                    _axis[0].RotateY = 90;
                    _axis[1].RotateY = 90;
                    _axis[2].RotateY = 90;
                    _axis[3].RotateY = 90;
                }
                if (IsCameraOverPlate)
                    UpdateHeaderAnglePosition();
            }
        }
        /// <summary>
        /// Every case clears IsNone on all four axes and sets exactly one RightDirection and two
        /// IsFixNumber flags. An AnglePositions value with no case leaves the flags unchanged.
        /// </summary>
        void UpdateHeaderAnglePosition()
        {
            switch (AnglePosition)
            {
                case AnglePositions.Down:
                    SetRightDirection(false, true, false, false);
                    SetIsNone(false, false, false, false);
                    SetIsFixNumber(true, true, false, false);
                    break;
                case AnglePositions.Left:
                    SetRightDirection(false, false, true, false);
                    SetIsNone(false, false, false, false);
                    SetIsFixNumber(false, true, true, false);
                    break;
                case AnglePositions.Right:
                    SetRightDirection(true, false, false, false);
                    SetIsNone(false, false, false, false);
                    SetIsFixNumber(true, false, false, true);
                    break;
                case AnglePositions.Top:
                    SetRightDirection(false, false, false, true);
                    SetIsNone(false, false, false, false);
                    SetIsFixNumber(false, false, true, true);
                    break;
            }
        }

        /// <summary>
        /// Unlike CorrectHeaderAnglePosition, this checks only IsHidden, not IsZScaled, and sets
        /// rotation without touching any flags. Each branch leaves all four axes at its last value
        /// written: Top 179, Right 90, Down 0, any other -90.
        /// </summary>
        internal void ApplyAngleRotations()
        {
            if (!IsHidden)
                if (AnglePosition == AnglePositions.Top)
                {
                    _axis[0].RotateY = 0;
                    _axis[1].RotateY = 0;
                    _axis[2].RotateY = 0;
                    _axis[3].RotateY = 0;
                    _axis[0].RotateY = 179;
                    _axis[1].RotateY = 179;
                    _axis[2].RotateY = 179;
                    _axis[3].RotateY = 179;
                }
                else if (AnglePosition == AnglePositions.Right)
                {
                    _axis[1].RotateY = -90;
                    _axis[0].RotateY = -90;
                    _axis[3].RotateY = -90;
                    _axis[2].RotateY = -90;
                    _axis[0].RotateY = 90;
                    _axis[1].RotateY = 90;
                    _axis[2].RotateY = 90;
                    _axis[3].RotateY = 90;
                }
                else if (AnglePosition == AnglePositions.Down)
                {
                    _axis[0].RotateY = 179;
                    _axis[1].RotateY = 179;
                    _axis[2].RotateY = 179;
                    _axis[3].RotateY = 179;
                    _axis[0].RotateY = 0;
                    _axis[1].RotateY = 0;
                    _axis[2].RotateY = 0;
                    _axis[3].RotateY = 0;
                }
                else
                {
                    _axis[0].RotateY = 90;
                    _axis[1].RotateY = 90;
                    _axis[2].RotateY = 90;
                    _axis[3].RotateY = 90;
                    _axis[1].RotateY = -90;
                    _axis[0].RotateY = -90;
                    _axis[3].RotateY = -90;
                    _axis[2].RotateY = -90;
                }
        }
        /// <summary>
        /// Copies the same lower bound into every axis.
        /// </summary>
        void ChangeMinValue(double value)
        {
            for (int i = 0; i < _axis.Count(); i++)
                _axis[i].MinValue = value;
        }
        void ChangeMaxValue(double value)
        {
            for (int i = 0; i < _axis.Count(); i++)
                _axis[i].MaxValue = value;
        }
        /// <summary>
        /// Gives every axis the plate's current Height; called only from HeightChanged.
        /// </summary>
        void HeightUpdate()
        {
            for (int i = 0; i < _axis.Count(); i++)
                _axis[i].Height = Height;
        }
        /// <summary>
        /// When hidden, all axes get IsNone true, and the Correct calls do nothing. When visible
        /// and scaled, IsNone is cleared and the active table is reapplied, possibly hiding some
        /// axes. When visible but not scaled, the axes stay as RedrawChanged left them, all hidden.
        /// </summary>
        void CheackingIsVisible()
        {
            for (int i = 0; i < _axis.Count(); i++)
            {
                if (IsHidden)
                {
                    _axis[i].IsNone = IsHidden;
                    CorrectHeaderHeigthPosition();
                    CorrectHeaderAnglePosition();
                }
                else
                {
                    if (IsZScaled)
                    {
                        _axis[i].IsNone = IsHidden;
                        CorrectHeaderHeigthPosition();
                        CorrectHeaderAnglePosition();
                    }
                }
            }
        }
        /// <summary>
        /// The four arguments map to axis indices 0 to 3, matching the order in the Position and
        /// AnglePosition tables.
        /// </summary>
        void SetIsNone(bool one, bool two, bool three, bool four)
        {
            _axis[0].IsNone = one;
            _axis[1].IsNone = two;
            _axis[2].IsNone = three;
            _axis[3].IsNone = four;
        }
        void SetIsFixNumber(bool one, bool two, bool three, bool four)
        {
            _axis[0].IsFixNumber = one;
            _axis[1].IsFixNumber = two;
            _axis[2].IsFixNumber = three;
            _axis[3].IsFixNumber = four;
        }
        void SetRightDirection(bool one, bool two, bool three, bool four)
        {
            _axis[0].RightDirection = one;
            _axis[1].RightDirection = two;
            _axis[2].RightDirection = three;
            _axis[3].RightDirection = four;
        }
    }
}
