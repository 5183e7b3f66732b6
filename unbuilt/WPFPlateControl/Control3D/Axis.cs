/*
 * Builds a 3D vertical scale on top of CubePlate: a thin bar as tall as Height, nine evenly spaced
 * tick boxes, and a SolidText number beside every other tick. The bar and ticks sit in model
 * groups under one base group that serves as Content, while the labels go into Children, so a Y
 * rotation has to be applied both to the base group and to each label's own transform. Changing
 * the range, the fixed-number flag or the side rebuilds ticks and labels through UpdateIndicators;
 * GeneratePositions rebuilds the bar as well. Tick values come from rounding MinValue and MaxValue
 * to leading digits, adding digits until the rounded span covers at least 70% of the real one.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using WPFPlateControl.Text3D;

namespace WPFPlateControl.Control3D
{
    public class Axis : CubePlate
    {
        #region Private Members

        /// <summary>
        /// Number of equal steps between the rounded bounds; the loops draw one more tick than
        /// this, so 8 gives nine ticks at i = 0..8.
        /// </summary>
        private readonly int _numberSpectrum;
        private bool _isNegative;
        /// <summary>
        /// Static, so the flag is shared by every Axis; it changes how MinValue is clamped and how
        /// Precision2 rounds the lower bound.
        /// </summary>
        private static bool _canBeNegative2;
        /// <summary>
        /// Root group set as Content in the constructor; AxisReset puts the Y rotation on it, which
        /// turns the bar and ticks together.
        /// </summary>
        private Model3DGroup _base3DModelGroup = new Model3DGroup();
        /// <summary>
        /// Holds only the bar box, refilled by GeneratePositions.
        /// </summary>
        private Model3DGroup _vertical3DModelGroup = new Model3DGroup();
        /// <summary>
        /// Holds the tick boxes, cleared and refilled by both UpdateIndicators and
        /// GeneratePositions.
        /// </summary>
        private Model3DGroup _indicators3DModelGroup = new Model3DGroup();

        #endregion

        #region Constructor
        public Axis ()
        {
            _numberSpectrum = 8;
            // Both child groups are attached once here and never replaced, so the rebuild methods
            // only clear and refill their Children.
            _base3DModelGroup.Children.Add(_vertical3DModelGroup);
            _base3DModelGroup.Children.Add(_indicators3DModelGroup);
            Content = _base3DModelGroup;
        }
        #endregion

        #region DependencyProperty Members

        /// <summary>
        /// When false, no ticks or labels are built; only the bar remains after GeneratePositions.
        /// </summary>
        public static readonly DependencyProperty IsFixNumberProperty =
            DependencyProperty.Register("IsFixNumber", typeof(bool), typeof(Axis),
                new PropertyMetadata(true, FixNumberChanged));

        /// <summary>
        /// Angle in degrees about the Y axis through the first point; a change re-rotates the
        /// existing model and labels without rebuilding them.
        /// </summary>
        public static readonly DependencyProperty RotateYProperty =
            DependencyProperty.Register("RotateY", typeof(double), typeof(Axis),
                new PropertyMetadata(0.0, RotateChanged));

        public static readonly DependencyProperty IsNoneProperty =
            DependencyProperty.Register("IsNone", typeof(bool), typeof(Axis),
                new PropertyMetadata(false, EverythingChanged));

        /// <summary>
        /// MaxValue and MinValue are mapped linearly onto Height; a change to either rebuilds ticks
        /// and labels.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof (double), typeof (Axis),
                new PropertyMetadata(0.0, FixNumberChanged));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof (double), typeof (Axis),
                new PropertyMetadata(0.0, FixNumberChanged));

        /// <summary>
        /// True draws ticks and labels toward +X from FirstPointX, false toward -X.
        /// </summary>
        public static readonly DependencyProperty RightDirectionProperty =
            DependencyProperty.Register("RightDirection", typeof(bool), typeof(Axis),
                new PropertyMetadata(false, FixNumberChanged));

        #endregion Dependency Property Members

        #region Public Properties

        internal static bool CanBeNegative
        {
            get { return _canBeNegative2; }
            set { _canBeNegative2 = value; }
        }

        public bool IsFixNumber
        {
            get { return (bool)GetValue(IsFixNumberProperty); }
            set { SetValue(IsFixNumberProperty, value); }
        }

        public double RotateY
        {
            get { return (double)GetValue(RotateYProperty); }
            set
            {
                // Plus or minus 180 is stored as 0 here; values set through SetValue or a binding
                // skip this wrapper and are stored as given.
                if (value == 180)
                    SetValue(RotateYProperty, 0.0);
                else if(value==-180)
                    SetValue(RotateYProperty, 0.0);
                else
                    SetValue(RotateYProperty, value);
            }
        }

        public bool IsNone
        {
            get { return (bool)GetValue(IsNoneProperty); }
            set { SetValue(IsNoneProperty, value); }
        }

        /// <summary>
        /// The getter reads the dependency property value, so bindings and styles are seen too.
        /// </summary>
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        } 

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set
            {
                // Without CanBeNegative a negative minimum becomes 0.0001, which Precision2 later
                // rounds to 0 because it lies below the first 0.001 decade.
                if(!CanBeNegative && value<0)
                {
                    SetValue(MinValueProperty, 0.0001);
                }
                else
                    SetValue(MinValueProperty, value);
            }
        }

        public bool RightDirection
        {
            get { return (bool)GetValue(RightDirectionProperty); }
            set { SetValue(RightDirectionProperty, value); }
        }

        public bool IsNegative
        {
            get { return _isNegative; }
            set { _isNegative = value; }
        }

        #endregion

        #region DependencyProperty CallBackMethods

        /// <summary>
        /// Shared by IsFixNumber, MaxValue, MinValue and RightDirection; it redoes ticks and labels
        /// but leaves the bar as it is.
        /// </summary>
        static void FixNumberChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var axis = (Axis)obj;
            axis.UpdateIndicators();
        }

        /// <summary>
        /// AxisReset turns the base group; IndicatosRotate is also needed because labels sit in
        /// Children, outside that group.
        /// </summary>
        static void RotateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var axis = (Axis)obj;
            axis.AxisReset();
            axis.IndicatosRotate();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Clears and rebuilds ticks and labels from the current range, leaving the bar group
        /// untouched; unlike GeneratePositions it draws every step, even one whose rounded value is
        /// below MinValue.
        /// </summary>
        private void UpdateIndicators()
        {
            var indicatorPoints = new Point3DCollection();
            const double indicatorHight = 0.2;
            double xLength = 2.0;
            double zLength = Length;
            int xDirection;
            // Sign applied to every X offset; yDirection stays 1, so larger values sit higher
            // above FirstPointY.
            if (RightDirection) xDirection = 1; else xDirection = -1;
            int yDirection = 1;

            // Both collections are cleared first so repeated property changes do not stack ticks
            // or labels.
            _indicators3DModelGroup.Children.Clear();
            Children.Clear();

            if (!IsNone)
            {
                if (IsFixNumber)
                {
                    double udValue;
                    // Lower bound from Precision2 and upper from Precision, each at one
                    // significant digit; a result of exactly -1, which Precision returns when no
                    // decade matches, is replaced by 0.
                    var ldValue = Precision2(MinValue, 1);
                    udValue = Precision(MaxValue, 1);
                    if (ldValue == -1) ldValue = 0;
                    if (udValue == -1) udValue = 0;
                    // Widens the rounded bounds until they span at least 70% of MaxValue minus
                    // MinValue.
                    Precision2(ref ldValue,ref udValue);
                    for (int i = 0; i < _numberSpectrum + 1; i++)
                    {
                        // Example: bounds 0 and 300 give the values 0, 37.5, 75 and so on up to
                        // 300.
                        double indicatorNumber = ((udValue - ldValue) / _numberSpectrum) * i + ldValue;
                        int result;
                        (Math.DivRem(i, 2, out result)).ToString(CultureInfo.InvariantCulture);
                        // result is i mod 2: even steps get a label and a long tick, odd steps
                        // only a short tick.
                        if (result == 0 )
                        {
                            // The label repeats indicatorNumber formatted with the current
                            // culture, so decimal separators follow the user's settings.
                            var indicatorNo = new SolidText
                            {
                                Text = ((udValue - ldValue) / _numberSpectrum * i + ldValue).ToString(System.Globalization.CultureInfo.CurrentCulture),
                                Depth = 0.1
                            };
                             // Below a Height of 10 labels use font size 2 and an offset of 1.5
                             // above the tick; otherwise size 3 and 2.0.
                             if(Height<10)
                           {
                                // On the right the label starts 1.5 past the tick end; on the left
                                // it moves a further 1.0 left per character (1.7 at the larger
                                // size), so a longer number starts further left.
                                if (xDirection == 1)
                                    indicatorNo.Origin = new Point(FirstPointX + xLength * xDirection + 1.5, FirstPointY + yDirection * (((indicatorNumber - MinValue) / (MaxValue - MinValue) * Height)) + 1.5);
                                else
                                    indicatorNo.Origin = new Point(FirstPointX + xLength * xDirection + indicatorNo.Text.Length * xDirection*1.0 - 1.0, FirstPointY + yDirection * (((indicatorNumber - MinValue) / (MaxValue - MinValue) * Height)) + 1.5);
                                indicatorNo.FontSize = 2;
                            }
                            else
                            {
                                if (xDirection == 1)
                                    indicatorNo.Origin = new Point(FirstPointX + xLength * xDirection +1.5, FirstPointY + yDirection * (((indicatorNumber - MinValue) / (MaxValue - MinValue) * Height)) + 2.0);
                                else
                                    indicatorNo.Origin = new Point(FirstPointX + xLength * xDirection + indicatorNo.Text.Length * xDirection * 1.7 - 1.0, FirstPointY + yDirection * (((indicatorNumber - MinValue) / (MaxValue - MinValue) * Height)) + 2.0);
                                indicatorNo.FontSize = 3;
                            }
                           
                            // Labels carry their own transform because they are not inside the
                            // rotated base group.
                            SetSolidTextOrientation(indicatorNo);

                            Children.Add(indicatorNo);
                            // The label above reads xLength before this reset, so the label at i =
                            // 0 sees 2.0 and later labels see the 1.0 left by the preceding odd
                            // step; the tick below uses 2.0.
                            xLength = 2.0;
                        }
                        else
                        {
                           xLength = 1.0;
                        }
                  
                        // Maps the value onto the bar: with MinValue 0, MaxValue 347 and Height
                        // 20, the value 300 lands about 17.29 above FirstPointY.
                        var indicatorNumber1 = (indicatorNumber - MinValue) / (MaxValue - MinValue) * Height;               
                        indicatorPoints=new Point3DCollection();
                        // Corners in the order ReturnIndicatorGeometry expects: 0 to 3 are
                        // top-left, bottom-left, bottom-right, top-right at FirstPointZ, and 4 to
                        // 7 repeat them at FirstPointZ + zLength, giving a box 0.2 tall and
                        // xLength wide.
                        indicatorPoints.Add(new Point3D(FirstPointX,FirstPointY + (indicatorNumber1 + indicatorHight)*yDirection, FirstPointZ));
                        indicatorPoints.Add(new Point3D(FirstPointX, FirstPointY + indicatorNumber1 * yDirection, FirstPointZ));
                        indicatorPoints.Add(new Point3D(FirstPointX + xLength * xDirection, FirstPointY + indicatorNumber1 * yDirection, FirstPointZ));
                        indicatorPoints.Add(new Point3D(FirstPointX + xLength * xDirection, FirstPointY + (indicatorNumber1 + indicatorHight) * yDirection, FirstPointZ));
                        indicatorPoints.Add(new Point3D(FirstPointX, FirstPointY + (indicatorNumber1 + indicatorHight) * yDirection, FirstPointZ + zLength));
                        indicatorPoints.Add(new Point3D(FirstPointX, FirstPointY + indicatorNumber1 * yDirection, FirstPointZ + zLength));
                        indicatorPoints.Add(new Point3D(FirstPointX + xLength * xDirection, FirstPointY + indicatorNumber1 * yDirection, FirstPointZ + zLength));
                        indicatorPoints.Add(new Point3D(FirstPointX + xLength * xDirection, FirstPointY + (indicatorNumber1 + indicatorHight) * yDirection, FirstPointZ + zLength));
                        _indicators3DModelGroup.Children.Add(ReturnIndicatorGeometry(indicatorPoints));
                    }
                }

            }
        }

        /// <summary>
        /// Full rebuild: clears labels, ticks and bar, redraws the bar, then the ticks when
        /// IsFixNumber holds; compared with UpdateIndicators it skips any step whose value falls
        /// below MinValue.
        /// </summary>
        protected override void GeneratePositions()
        {
            var indicatorPoint = new Point3DCollection();
            var indicatorPoints=new Point3DCollection();
            const double indicatorHight = 0.2;
            double xLength = 2.0, zLength = Length;
            Children.Clear();
            _indicators3DModelGroup.Children.Clear();
            _vertical3DModelGroup.Children.Clear();

            int xDirection;
            if (RightDirection) xDirection = 1; else xDirection = -1;
            int yDirection = 1;

            if (!IsNone)
            {
                indicatorPoint.Clear();
                // Bar box spanning Width in X and Height in Y, reaching from FirstPointZ back by
                // Length toward -Z, the opposite Z side from the ticks.
                indicatorPoint.Add(new Point3D(FirstPointX, FirstPointY + Height * yDirection, FirstPointZ));
                indicatorPoint.Add(new Point3D(FirstPointX, FirstPointY, FirstPointZ));
                indicatorPoint.Add(new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ));
                indicatorPoint.Add(new Point3D(FirstPointX + Width, FirstPointY + Height * yDirection, FirstPointZ));
                indicatorPoint.Add(new Point3D(FirstPointX, FirstPointY + Height * yDirection, FirstPointZ - Length));
                indicatorPoint.Add(new Point3D(FirstPointX, FirstPointY, FirstPointZ - Length));
                indicatorPoint.Add(new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ - Length));
                indicatorPoint.Add(new Point3D(FirstPointX + Width, FirstPointY + Height * yDirection, FirstPointZ - Length));
                _vertical3DModelGroup.Children.Add(ReturnIndicatorGeometry(indicatorPoint));

                if (IsFixNumber)
                {
                    double udValue;
                    var ldValue = Precision2(MinValue, 1);
                    udValue = Precision(MaxValue, 1);
                    if (ldValue == -1) ldValue = 0;
                    Precision2(ref ldValue, ref udValue);
                    for (int i = 0; i < _numberSpectrum + 1; i++)
                    {
                        double indicatorNumber = ((udValue - ldValue) / _numberSpectrum) * i + ldValue;
                        int result;
                        var temp = (Math.DivRem(i, 2, out result)).ToString(CultureInfo.InvariantCulture);
                        // Example: MinValue 0.47 is rounded to 0.4 by Precision2, so the first
                        // step at 0.4 is dropped; xLength changes only on steps that pass this
                        // test.
                        if (indicatorNumber >= MinValue)
                        {
                            if (result == 0)
                            {
                                var indicatorNo = new SolidText
                                {
                                    Text = ((udValue - ldValue) / _numberSpectrum * i + ldValue).ToString(System.Globalization.CultureInfo.CurrentCulture),
                                    Depth = 0.1
                                };
                                if(Height<10)
                                {
                                    if (xDirection == 1)
                                        indicatorNo.Origin = new Point(FirstPointX + xLength * xDirection + 1.5, FirstPointY + yDirection * (((indicatorNumber - MinValue) / (MaxValue - MinValue) * Height)) + 1.5);
                                    else
                                        indicatorNo.Origin = new Point(FirstPointX + xLength * xDirection + indicatorNo.Text.Length * xDirection * 1.0 - 1.0, FirstPointY + yDirection * (((indicatorNumber - MinValue) / (MaxValue - MinValue) * Height)) + 1.5);
                                    indicatorNo.FontSize = 2;
                                }
                                else
                                {
                                    if (xDirection == 1)
                                        indicatorNo.Origin = new Point(FirstPointX + xLength * xDirection + 1.5, FirstPointY + yDirection * (((indicatorNumber - MinValue) / (MaxValue - MinValue) * Height)) + 2.0);
                                    else
                                        indicatorNo.Origin = new Point(FirstPointX + xLength * xDirection + indicatorNo.Text.Length * xDirection * 1.7 - 1.0, FirstPointY + yDirection * (((indicatorNumber - MinValue) / (MaxValue - MinValue) * Height)) + 2.0);
                                    indicatorNo.FontSize = 3;
                                }
                                SetSolidTextOrientation(indicatorNo);
                                Children.Add(indicatorNo);
                                xLength = 2.0;
                            }
                            else
                            {
                                xLength = 1.0;
                            }

                            var indicatorNumber1 = (indicatorNumber - MinValue) / (MaxValue - MinValue) * Height;
                            indicatorPoints = new Point3DCollection();
                            indicatorPoints.Add(new Point3D(FirstPointX, FirstPointY + (indicatorNumber1 + indicatorHight) * yDirection, FirstPointZ));
                            indicatorPoints.Add(new Point3D(FirstPointX, FirstPointY + indicatorNumber1 * yDirection, FirstPointZ));
                            indicatorPoints.Add(new Point3D(FirstPointX + xLength * xDirection, FirstPointY + indicatorNumber1 * yDirection, FirstPointZ));
                            indicatorPoints.Add(new Point3D(FirstPointX + xLength * xDirection, FirstPointY + (indicatorNumber1 + indicatorHight) * yDirection, FirstPointZ));
                            indicatorPoints.Add(new Point3D(FirstPointX, FirstPointY + (indicatorNumber1 + indicatorHight) * yDirection, FirstPointZ + zLength));
                            indicatorPoints.Add(new Point3D(FirstPointX, FirstPointY + indicatorNumber1 * yDirection, FirstPointZ + zLength));
                            indicatorPoints.Add(new Point3D(FirstPointX + xLength * xDirection, FirstPointY + indicatorNumber1 * yDirection, FirstPointZ + zLength));
                            indicatorPoints.Add(new Point3D(FirstPointX + xLength * xDirection, FirstPointY + (indicatorNumber1 + indicatorHight) * yDirection, FirstPointZ + zLength));
                            _indicators3DModelGroup.Children.Add(ReturnIndicatorGeometry(indicatorPoints));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns eight box corners into one mesh: twelve triangles, two per face, cover the six
        /// faces, with 0-1-2-3 and 4-5-6-7 as the two end faces and the other four joining them.
        /// The passed collection becomes the mesh positions as is, and the inherited Material is
        /// used, so bar and ticks share it.
        /// </summary>
        private GeometryModel3D ReturnIndicatorGeometry(Point3DCollection mypoints)
        {
            var triangleindices = new Int32Collection();
            CreateTriangleModel(0, 1, 3, triangleindices);
            CreateTriangleModel(3, 1, 2, triangleindices);
            CreateTriangleModel(2, 6, 3, triangleindices);
            CreateTriangleModel(7, 3, 6, triangleindices);
            CreateTriangleModel(7, 6, 5, triangleindices);
            CreateTriangleModel(7, 5, 4, triangleindices);
            CreateTriangleModel(4, 5, 0, triangleindices);
            CreateTriangleModel(5, 1, 0, triangleindices);
            CreateTriangleModel(3, 4, 0, triangleindices);
            CreateTriangleModel(3, 7, 4, triangleindices);
            CreateTriangleModel(2, 1, 5, triangleindices);
            CreateTriangleModel(6, 2, 5, triangleindices);

            var indicator = new GeometryModel3D();
            var indicatorGeometry = new MeshGeometry3D
            {
                Positions = mypoints,
                TriangleIndices = triangleindices
            };
            indicator.Geometry = indicatorGeometry;
            indicator.Material = Material;

            return indicator;
        }

        /// <summary>
        /// Gives one label a fresh transform: shift by FirstPointZ, then rotate by RotateY about
        /// the vertical line through the first point. Transform3DGroup applies its children in
        /// order, so the shift happens before the turn; the label's Origin is a 2D Point, so its
        /// depth comes only from this translation.
        /// </summary>
        private void SetSolidTextOrientation(SolidText solidText)
        {
            var transX = new TranslateTransform3D();
            transX.OffsetZ = FirstPointZ;

            var axisAngleRotation3D = new AxisAngleRotation3D();
            var rotateTransform3D = new RotateTransform3D(); 
        
            rotateTransform3D.CenterX = FirstPointX;
            rotateTransform3D.CenterY = FirstPointY;
            rotateTransform3D.CenterZ = FirstPointZ;

            axisAngleRotation3D.Axis = new Vector3D(0, 1.0, 0);
            axisAngleRotation3D.Angle = RotateY;

            rotateTransform3D.Rotation = axisAngleRotation3D;

            var myTransForm3DGroup = new Transform3DGroup();
            myTransForm3DGroup.Children.Add(transX);
            myTransForm3DGroup.Children.Add(rotateTransform3D);

            solidText.Transform = myTransForm3DGroup;

        }

        /// <summary>
        /// Builds the same transform as SetSolidTextOrientation once and shares that one instance
        /// with every SolidText in Children, so existing labels follow a new RotateY without being
        /// rebuilt.
        /// </summary>
        private void IndicatosRotate()
        {
            var transX = new TranslateTransform3D();
            transX.OffsetZ = FirstPointZ;

            var axisAngleRotation3D = new AxisAngleRotation3D();
            var rotateTransform3D = new RotateTransform3D(); 

            rotateTransform3D.CenterX = FirstPointX;
            rotateTransform3D.CenterY = FirstPointY;
            rotateTransform3D.CenterZ = FirstPointZ;

            axisAngleRotation3D.Axis = new Vector3D(0, 1.0, 0);
            axisAngleRotation3D.Angle = RotateY;

            rotateTransform3D.Rotation = axisAngleRotation3D;

            var myTransForm3DGroup = new Transform3DGroup();
            myTransForm3DGroup.Children.Add(transX);
            myTransForm3DGroup.Children.Add(rotateTransform3D);

            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is SolidText)
                    ((SolidText) Children[i]).Transform = myTransForm3DGroup;
            }

        }

        /// <summary>
        /// Replaces the base group's transform rather than adding to it, so RotateY acts as an
        /// absolute angle; no Z shift is needed because bar and tick positions already include
        /// FirstPointZ.
        /// </summary>
        private void AxisReset()
        {
            var rotateTransform3D = new RotateTransform3D();
            var axisAngleRotation3D = new AxisAngleRotation3D();

            axisAngleRotation3D.Axis = new Vector3D(0, 1.0, 0);
            axisAngleRotation3D.Angle = RotateY;

            rotateTransform3D.CenterX = FirstPointX;
            rotateTransform3D.CenterY = FirstPointY;
            rotateTransform3D.CenterZ = FirstPointZ;
            
            rotateTransform3D.Rotation = axisAngleRotation3D;

            _base3DModelGroup.Transform = rotateTransform3D;
        }

        /// <summary>
        /// Rounds a positive value down to its leading digits. It walks decades from 0.001 upward
        /// until testValue lies in [temp, 10 temp), then floors at a step of temp / yDirection, so
        /// yDirection 1, 10, 100 keep one, two, three digits: 347 gives 300 with 1 and 340 with 10.
        /// Zero, negatives, NaN and values under 0.001 never match; temp then overflows to
        /// infinity, the loop ends and -1 is returned.
        /// </summary>
        private double Precision(double testValue, int yDirection)
        { 
            double temp = 1 / 1000.0;
            int testNumber = 10;
            while (temp <= double.MaxValue)
            {
                if (testValue >= temp && testValue < (temp * testNumber))
                    return (Math.Floor(testValue / (temp / yDirection)) * temp) / yDirection;

                temp *= testNumber;
            }
            return -1;
        }

        /// <summary>
        /// Rounds the lower bound at the same digit count, but adds yf = 1 whenever the decade is
        /// larger than yDirection, moving the result up one step: 347 with yDirection 1 gives 400,
        /// while 0.47 (decade 0.1) gives 0.4. With CanBeNegative it tests the magnitude and
        /// truncates, so -347 gives truncate(-3.47 + 1) times 100 = -200, scanning up to the larger
        /// of the absolute bounds. Otherwise negatives give 0 and the scan stops at MaxValue. No
        /// match returns 0.
        /// </summary>
        private double Precision2(double low, int yDirection)
        {
            double temp = 1 / 1000.0;
            int testNumber = 10;
            if (CanBeNegative)
            {
                while (temp <= Math.Max(Math.Abs(MaxValue), Math.Abs(MinValue)))
                {
                    if (Math.Abs(low) >= temp && Math.Abs(low) < (temp * testNumber))
                    {
                        int yf=yDirection>=temp ? 0:1;
                        return (Math.Truncate(low / (temp / yDirection)+yf) * temp) / yDirection;
                    }

                    temp *= testNumber;
                }
            }
            else
            {
                if (low < 0) return 0;
                while (temp <= MaxValue)
                {
                    if (low >= temp && low < (temp * testNumber))
                    {
                        int yf = yDirection >= temp ? 0 : 1;
                        return (Math.Floor(low / (temp / yDirection)+yf) * temp) / yDirection;
                    }
                    temp *= testNumber;
                }
            }
            return 0;
        }

        /// <summary>
        /// Alternates between recomputing the upper bound and the lower one, growing decimalPoint
        /// tenfold after each lower pass, until the rounded range covers 70% of the real one.
        /// Example MinValue 0, MaxValue 199: 0 and 100 cover 50%; the upper pass with 1 changes
        /// nothing, the lower pass keeps 0 and sets decimalPoint to 10, and the next upper pass
        /// gives 190, covering about 95%. Nothing happens unless MaxValue is positive.
        /// </summary>
        private void Precision2(ref double low, ref double up)
        {
            int decimalPoint = 1;
            bool control = false;
            if (MaxValue > 0)
                while ((up - low) / (MaxValue - MinValue) < 0.7)
                {
                    if (control)
                    {
                        low = Precision2(MinValue, decimalPoint);
                        control = false;
                        decimalPoint *= 10;
                    }
                    else
                    {
                        up = Precision(MaxValue, decimalPoint);
                        control = true;
                    }
                }
        }
        #endregion

    }
}
