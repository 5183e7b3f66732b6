/*
 * Draws a 3D value axis: a bar cuboid, up to nine evenly spaced tick cuboids, and a text label at
 * every other tick, all placed from the inherited FirstPointX/Y/Z corner and the Height, Width and
 * Length sizes. The bar and ticks sit in one Model3DGroup used as Content, while labels are
 * separate SolidText children, so a rotation has to be applied to both the group and each label.
 * Property callbacks decide how much work is done. Size, material, FirstPoint and IsNone rebuild
 * everything through GeneratePositions; range and tick settings rebuild only ticks and labels
 * through GenerateFixNumbers; RotateY only swaps transforms. Tick values come from rounding
 * MinValue and MaxValue to decade steps in getMinZScale and getMaxZScale. scaleMinMax then widens
 * that range until it covers at least 70% of the real range.
 */
using NormeRex.Desktop.PlateControl.Text3D;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    public class Axis : CubePlate
    {
        /// <summary>
        /// Number of intervals between ticks. The loops run i = 0..numoffix, so 8 gives up to nine
        /// ticks, with labels on i = 0, 2, 4, 6 and 8.
        /// </summary>
        private readonly int numoffix;
        private bool isNegative;

        /// <summary>
        /// Root group shown as Content. It holds both the bar and the tick groups, so the one
        /// transform set in rotateAxis turns them together.
        /// </summary>
        private Model3DGroup commonModel = new Model3DGroup();
        /// <summary>
        /// Holds only the bar cuboid; GeneratePositions is the only method that clears and refills
        /// it.
        /// </summary>
        private Model3DGroup mainAxisModel = new Model3DGroup();
        /// <summary>
        /// Holds the tick cuboids. Both generators clear it before adding, so a rebuild never
        /// stacks old ticks.
        /// </summary>
        private Model3DGroup fixModel = new Model3DGroup();

        /// <summary>
        /// When false, no ticks or labels are built, though GeneratePositions still builds the bar.
        /// </summary>
        public static readonly DependencyProperty IsFixNumberProperty =
            DependencyProperty.Register(nameof(IsFixNumber), typeof(bool), typeof(Axis), 
            new PropertyMetadata(true, FixNumberChanged));
        /// <summary>
        /// The callback only replaces transforms and never rebuilds geometry.
        /// </summary>
        public static readonly DependencyProperty RotateYProperty =
            DependencyProperty.Register(nameof(RotateY), typeof(double), typeof(Axis), 
            new PropertyMetadata(0.0, RotateChanged));
        /// <summary>
        /// Uses EverythingChanged, so toggling it triggers a full rebuild; while true, every group
        /// and the label list stay empty.
        /// </summary>
        public static readonly DependencyProperty IsNoneProperty =
            DependencyProperty.Register(nameof(IsNone), typeof(bool), typeof(Axis), 
            new PropertyMetadata(false, EverythingChanged));
        /// <summary>
        /// MaxValue, MinValue and RightDirection use FixNumberChanged, which rebuilds ticks and
        /// labels but leaves the bar as it is.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(Axis), 
            new PropertyMetadata(0.0, FixNumberChanged));
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(Axis), 
            new PropertyMetadata(0.0, FixNumberChanged));
        public static readonly DependencyProperty RightDirectionProperty =
            DependencyProperty.Register(nameof(RightDirection), typeof(bool), typeof(Axis), 
            new PropertyMetadata(false, FixNumberChanged));

        /// <summary>
        /// Static, so every Axis shares it. It switches getMinZScale between its signed and
        /// non-negative branches and gates the clamp in the MinValue setter.
        /// </summary>
        internal static bool CanBeNegative { get; set; }
        public bool IsFixNumber
        {
            get => (bool)GetValue(IsFixNumberProperty);
            set => SetValue(IsFixNumberProperty, value);
        }
        public double RotateY
        {
            get => (double)GetValue(RotateYProperty);
            // The ±180 mapping lives only in this CLR setter, so values set through SetValue, a
            // binding or XAML are stored unchanged. Through this setter, a half turn either way
            // leaves the axis unrotated.
            set
            {
                if (value == 180.00){
                    SetValue(RotateYProperty, 0.00);return;
                }
                else if (value == -180.00)
                {
                    SetValue(RotateYProperty, 0.00);return;
                }
                SetValue(RotateYProperty, value);
            }
        }
        public bool IsNone
        {
            get => (bool)GetValue(IsNoneProperty);
            set => SetValue(IsNoneProperty, value);
        }
        /// <summary>
        /// The getter returns the dependency property value, so a value set through SetValue or a
        /// binding shows up here as well.
        /// </summary>
        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }
        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            // Only the CLR setter clamps. With CanBeNegative false, -5 is stored as 0.0001, which
            // getMinZScale then rounds to 0 because it lies below the 0.001 starting decade.
            // Bindings and SetValue skip this clamp.
            set
            {
                if (CanBeNegative==false && value < 0)
                    SetValue(MinValueProperty, 0.0001);
                else SetValue(MinValueProperty, value);
            }
        }
        public bool RightDirection
        {
            get => (bool)GetValue(RightDirectionProperty);
            set => SetValue(RightDirectionProperty, value);
        }
        public bool IsNegative {
            get => isNegative;
            set => isNegative = value; }

        /// <summary>
        /// Only links the groups and sets Content; no geometry exists until a property callback
        /// runs one of the generators.
        /// </summary>
        public Axis() {
            numoffix = 8;
            commonModel.Children.Add(mainAxisModel);
            commonModel.Children.Add(fixModel);
            Content = commonModel;
        }

        private static void FixNumberChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((Axis)obj).GenerateFixNumbers(); }
        /// <summary>
        /// Rotates without rebuilding. The model group's transform is replaced, and then every
        /// label's, because the labels sit outside commonModel.
        /// </summary>
        private static void RotateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            var axis = (Axis)obj;
            axis.rotateAxis();
            axis.rotateText();
        }

        #region FixNumbers
        /// <summary>
        /// Rebuilds ticks and labels but leaves mainAxisModel alone, so the bar keeps its size.
        /// Labels are created through offsetText and therefore take the current RotateY.
        /// </summary>
        private void GenerateFixNumbers() {
            double offset = 0.2;
            var point = new Point3DCollection();
            double numberOffsetY = 1.5;
            double pointXoffset = 2;
            // Ticks run forward from FirstPointZ by Length, while the bar built in
            // GeneratePositions runs back from FirstPointZ by Length.
            double fixLineLength = Length;
            int direction;
            // Sign of X for ticks and labels: +1 places them to the right of FirstPointX, -1 to
            // the left.
            if (RightDirection)
                direction = 1;
            else
                direction = -1;
            // Fixed at 1, so every Y offset is measured upward from FirstPointY.
            int paraller = 1;

            fixModel.Children.Clear();
            // Children holds only SolidText labels, because the cuboids go through Content;
            // clearing it removes the old labels.
            Children.Clear();

            // With IsNone true or IsFixNumber false, the method ends with both ticks and labels
            // cleared.
            if (IsNone == false)
                if (IsFixNumber == true)
                {
                    double newMaxValue = getMaxZScale(MaxValue, 1);
                    double newMinValue = getMinZScale(MinValue, 1);

                    // getMaxZScale returns -1 when MaxValue is zero, negative or below 0.001; that
                    // result is mapped to 0 so the range does not reach down to -1.
                    if (newMaxValue == -1)
                        newMaxValue = 0;
                    if (newMinValue == -1)
                        newMinValue = 0;
                    // Widens the rounded range until it spans at least 70% of MaxValue − MinValue.
                    scaleMinMax(ref newMinValue, ref newMaxValue);

                    for (int i = 0; i < numoffix + 1; i++)
                    {
                        // Example: MinValue 12 and MaxValue 95 give newMin 20 and newMax 90. The
                        // step is 70 / 8 = 8.75, so ticks fall at 20, 28.75, 37.5 … 90, with
                        // labels at 20, 37.5, 55, 72.5 and 90.
                        var value = (newMaxValue - newMinValue) / numoffix * i + newMinValue;
                        // Rounding in getMinZScale can land below the real minimum; for example,
                        // MinValue 0.35 with MaxValue 0.9 rounds down to 0.3. Such ticks are
                        // skipped so nothing is drawn under the bar's base.
                        if (value < MinValue)
                            continue;
                        // Even i gets a label and a 2-unit tick; odd i gets a bare 1-unit tick.
                        Math.DivRem(i, 2, out var devide);
                        double relativeHeight;

                        if (devide == 0) {
                            // The label repeats the value formula and formats it with the current
                            // culture, so the decimal separator follows the user's locale.
                            var text = new SolidText {
                                Text = ((newMaxValue - newMinValue) /
                                numoffix * i + newMinValue).ToString(CultureInfo.CurrentCulture),
                                Depth = 0.1
                            };

                            // Bars shorter than 10 units use font size 2 and a 1.5 lift; taller
                            // bars use size 3 and a 2 lift.
                            if (Height < 10) {
                                double x;
                                if (direction == 1)
                                    x = FirstPointX + (pointXoffset * direction) + numberOffsetY;
                                else
                                    x = FirstPointX + (pointXoffset * direction) +
                                        (text.Text.Length * direction * 1) - 1;
                                text.Origin = new Point(x,
                                    (FirstPointY + paraller * ((value - MinValue) / (MaxValue - MinValue) * Height)) + numberOffsetY);
                                text.FontSize = 2;
                            } else {
                                double x;
                                // To the left, the origin moves one unit further out per
                                // character, or 1.7 at size 3, so longer labels stay clear of the
                                // tick. Example: "12.5" at size 3 with pointXoffset 2 starts at
                                // FirstPointX − 2 − 6.8 − 1 = FirstPointX − 9.8.
                                if (direction == 1)
                                    x = FirstPointX + (pointXoffset * direction) + numberOffsetY;
                                else
                                    x = FirstPointX + (pointXoffset * direction) +
                                        (text.Text.Length * direction * 1.7) - 1;
                                // Y maps the value linearly onto the bar using the raw MinValue
                                // and MaxValue rather than the rounded ones, so each label lines
                                // up with its tick.
                                text.Origin = new Point(x,
                                    (FirstPointY + paraller * ((value - MinValue) / (MaxValue - MinValue) * Height)) + (numberOffsetY + 0.5));
                                text.FontSize = 3;
                            }
                            // offsetText runs before the label is added, so the label is placed at
                            // FirstPointZ and rotated by the current RotateY.
                            offsetText(text);
                            Children.Add(text);
                            pointXoffset = 2;
                        }
                        else
                            pointXoffset = 1;

                        // If MaxValue equals MinValue this divides by zero, which gives infinity
                        // or NaN for doubles rather than an exception.
                        relativeHeight = (value - MinValue) / (
                            MaxValue - MinValue) * Height;
                        // Corners 0–3 form the front face at FirstPointZ and 4–7 repeat them at
                        // FirstPointZ + Length, in the order getCube's triangle list expects. The
                        // band is offset (0.2) tall and pointXoffset wide.
                        point = new Point3DCollection {
                            new Point3D(FirstPointX, FirstPointY + (relativeHeight + offset) * paraller,
                            FirstPointZ),
                            new Point3D(FirstPointX, FirstPointY + (relativeHeight * paraller),FirstPointZ),
                            new Point3D(FirstPointX + (pointXoffset * direction), FirstPointY + (relativeHeight * paraller), FirstPointZ),
                            new Point3D(FirstPointX + (pointXoffset * direction), FirstPointY + (relativeHeight + offset) * paraller, FirstPointZ),

                            new Point3D(FirstPointX, FirstPointY + (relativeHeight + offset) * paraller,
                            FirstPointZ + (fixLineLength)),
                            new Point3D(FirstPointX, FirstPointY + (relativeHeight * paraller),FirstPointZ + (fixLineLength)),
                            new Point3D(FirstPointX + (pointXoffset * direction), FirstPointY + (relativeHeight * paraller), FirstPointZ + (fixLineLength)),
                            new Point3D(FirstPointX + (pointXoffset * direction), FirstPointY +(relativeHeight + offset) * paraller, FirstPointZ + (fixLineLength))
                        };
                        fixModel.Children.Add(getCube(point));
                    }
                }
        }
        #endregion

        #region PointPositionSetup
        /// <summary>
        /// Full rebuild of the bar, ticks and labels. Like GenerateFixNumbers, this path skips
        /// ticks below MinValue, but unlike it, it does not map a -1 maximum to zero.
        /// </summary>
        protected override void GeneratePositions() {
            var point = new Point3DCollection();
            Point3DCollection fixpoint;
            double offset = 0.2;
            double pointXoffset = 2;
            double fixLineLength = Length;
            // Clears labels, ticks and bar before rebuilding. commonModel and its Transform are
            // kept, so the current rotation stays in effect.
            Children.Clear();
            fixModel.Children.Clear();
            mainAxisModel.Children.Clear();
            int paraller = 1;
            int direction;
            if (RightDirection)
                direction = 1;
            else
                direction = -1;

            if (IsNone == false) {
                point.Clear();
                   // Bar cuboid: Width along X, Height up Y, and Length back from FirstPointZ
                   // toward −Z, in the same corner order as the tick cuboids.
                   point.Add(new Point3D(FirstPointX, FirstPointY + (Height * paraller), FirstPointZ));
                   point.Add(new Point3D(FirstPointX, FirstPointY, FirstPointZ));
                   point.Add(new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ));
                   point.Add(new Point3D(FirstPointX + Width, FirstPointY + (Height * paraller), FirstPointZ));

                   point.Add(new Point3D(FirstPointX, FirstPointY + (Height * paraller), FirstPointZ - Length));
                   point.Add(new Point3D(FirstPointX, FirstPointY, FirstPointZ - Length));
                   point.Add(new Point3D(FirstPointX + Width, FirstPointY, FirstPointZ - Length));
                   point.Add(new Point3D(FirstPointX + Width, FirstPointY + (Height * paraller), FirstPointZ - Length));

                mainAxisModel.Children.Add(getCube(point));

                // Follows the same tick and label steps as GenerateFixNumbers, except that the
                // label lifts of 1.5 and 2 are written inline.
                if (IsFixNumber) {
                    double newMaxValue = getMaxZScale(MaxValue, 1);
                    double newMinValue = getMinZScale(MinValue, 1);
                    if (newMinValue == -1)
                        newMinValue = 0;
                    scaleMinMax(ref newMinValue, ref newMaxValue);

                    for (int i = 0; i < numoffix + 1; i++) {
                        var value = (newMaxValue - newMinValue) / numoffix * i + newMinValue;
                        if (value >= MinValue) {
                            Math.DivRem(i, 2, out var devide);
                            double relativeHeight;

                            if (devide == 0) {
                                var text = new SolidText {
                                    Text = ((newMaxValue - newMinValue) / numoffix * i + newMinValue).ToString(CultureInfo.CurrentCulture),
                                    Depth = 0.1
                                };

                                if (Height < 10) {
                                    double x;
                                    if (direction == 1)
                                        x = FirstPointX + (pointXoffset * direction) + 1.5;
                                    else
                                        x = FirstPointX + (pointXoffset * direction) +
                                            (text.Text.Length * direction * 1) - 1;
                                    text.Origin = new Point(x,
                                        (FirstPointY + paraller * ((value - MinValue) / (MaxValue - MinValue) * Height)) + 1.5);
                                    text.FontSize = 2;
                                } else {
                                    double x;
                                    if (direction == 1)
                                        x = FirstPointX + (pointXoffset * direction) + 1.5;
                                    else
                                        x = FirstPointX + (pointXoffset * direction) +
                                            (text.Text.Length * direction * 1.7) - 1;
                                    text.Origin = new Point(x,
                                        (FirstPointY + paraller * ((value - MinValue) / (MaxValue - MinValue) * Height)) + 2);
                                    text.FontSize = 3;
                                }
                                offsetText(text);
                                Children.Add(text);
                                pointXoffset = 2;
                            } else
                                pointXoffset = 1;

                            relativeHeight = (value - MinValue) / (MaxValue - MinValue) * Height;
                            fixpoint = new Point3DCollection {
                                new Point3D(FirstPointX, FirstPointY + ((relativeHeight + offset) * paraller), FirstPointZ),
                                new Point3D(FirstPointX, FirstPointY + (relativeHeight * paraller), FirstPointZ),
                                new Point3D(FirstPointX + (pointXoffset * direction), FirstPointY + (relativeHeight * paraller), FirstPointZ),
                                new Point3D(FirstPointX + (pointXoffset * direction), FirstPointY + ((relativeHeight + offset) * paraller), FirstPointZ),

                                new Point3D(FirstPointX, FirstPointY + ((relativeHeight + offset) * paraller), FirstPointZ + fixLineLength),
                                new Point3D(FirstPointX, FirstPointY + (relativeHeight * paraller), FirstPointZ + fixLineLength),
                                new Point3D(FirstPointX + (pointXoffset * direction), FirstPointY + (relativeHeight * paraller), FirstPointZ + fixLineLength),
                                new Point3D(FirstPointX + (pointXoffset * direction), FirstPointY + ((relativeHeight + offset) * paraller), FirstPointZ + fixLineLength)
                            };

                            fixModel.Children.Add(getCube(fixpoint));
                        }
                    }
                }
            }
        }
        #endregion

        #region CubeCreation
        /// <summary>
        /// Builds the same twelve triangles as CubePlate.getCube, two per face over the eight
        /// corners, and it is the version both generators here call. Each cuboid takes the Material
        /// current at build time; a Material change rebuilds through EverythingChanged.
        /// </summary>
        private GeometryModel3D getCube(Point3DCollection p) {
            var TriangleIndices = new Int32Collection();

            CreateTriangleModel(0, 1, 3, TriangleIndices);
            CreateTriangleModel(3, 1, 2, TriangleIndices);
            CreateTriangleModel(2, 6, 3, TriangleIndices);
            CreateTriangleModel(7, 3, 6, TriangleIndices);
            CreateTriangleModel(7, 6, 5, TriangleIndices);
            CreateTriangleModel(7, 5, 4, TriangleIndices);
            CreateTriangleModel(4, 5, 0, TriangleIndices);
            CreateTriangleModel(5, 1, 0, TriangleIndices);
            CreateTriangleModel(3, 4, 0, TriangleIndices);
            CreateTriangleModel(3, 7, 4, TriangleIndices);
            CreateTriangleModel(2, 1, 5, TriangleIndices);
            CreateTriangleModel(6, 2, 5, TriangleIndices);

            var cube = new GeometryModel3D();
            var _meshGeometry3D = new MeshGeometry3D() {
                Positions = p,
                TriangleIndices = TriangleIndices
            };

            cube.Geometry = _meshGeometry3D;
            cube.Material = Material;

            return cube;
        }
        #endregion

        #region Text
        /// <summary>
        /// Gives one label its own transform. It first shifts the label in Z to FirstPointZ, since
        /// Origin carries only X and Y. It then turns it by RotateY degrees about the vertical line
        /// through the first corner, the same pivot rotateAxis uses, so labels and ticks turn
        /// together.
        /// </summary>
        private void offsetText(SolidText text) {
            var rotationAxis = new AxisAngleRotation3D();
            var textOffset = new TranslateTransform3D();
            RotateTransform3D rotation = new RotateTransform3D();

            textOffset.OffsetZ = FirstPointZ;
            rotation.CenterX = FirstPointX;
            rotation.CenterY = FirstPointY;
            rotation.CenterZ = FirstPointZ;
            rotationAxis.Axis = new Vector3D(0, 1, 0);

            rotationAxis.Angle = this.RotateY;

            rotation.Rotation = rotationAxis;

            var newHelix = new Transform3DGroup();
            newHelix.Children.Add(textOffset);
            newHelix.Children.Add(rotation);

            text.Transform = newHelix;
        }

        /// <summary>
        /// Builds the same transform as offsetText once and assigns that single instance to every
        /// SolidText child, replacing the transforms they had before.
        /// </summary>
        private void rotateText() {
            var rotationAxis = new AxisAngleRotation3D();
            var textOffset = new TranslateTransform3D();
            RotateTransform3D rotation = new RotateTransform3D();

            textOffset.OffsetZ = FirstPointZ;
            rotation.CenterX = FirstPointX;
            rotation.CenterY = FirstPointY;
            rotation.CenterZ = FirstPointZ;

            rotationAxis.Axis = new Vector3D(0, 1, 0);
            rotationAxis.Angle = RotateY;

            rotation.Rotation = rotationAxis;

            var newHelix = new Transform3DGroup();
            newHelix.Children.Add(textOffset);
            newHelix.Children.Add(rotation);

            for (int i = 0; i < Children.Count; i++)
                if (Children[i] is SolidText)
                    ((SolidText)Children[i]).Transform = newHelix;
        }
        #endregion

        #region RotateAxis
        /// <summary>
        /// Replaces commonModel's transform, so the bar and ticks rotate about the Y axis through
        /// the first corner while their geometry stays untouched.
        /// </summary>
        private void rotateAxis()
        {
            var rotationAxis = new AxisAngleRotation3D();
            rotationAxis.Axis = new Vector3D(0, 1, 0);
            rotationAxis.Angle = RotateY;

            RotateTransform3D rotation = new RotateTransform3D();
            rotation.CenterX = FirstPointX;
            rotation.CenterY = FirstPointY;
            rotation.CenterZ = FirstPointZ;
            rotation.Rotation = rotationAxis;

            commonModel.Transform = rotation;
        }
        #endregion

        #region MathPart
        /// <summary>
        /// Rounds maxValue down to a multiple of its decade divided by accuracy, walking decades
        /// 0.001, 0.01, … until maxValue lies in [startPoint, 10·startPoint). Example: 347 with
        /// accuracy 1 lies in [100, 1000) and gives floor(3.47)·100 = 300. With accuracy 10 the
        /// step is 10, which gives 340.
        /// </summary>
        private double getMaxZScale(double maxValue, int accuracy)
        {
                double startPoint = 0.001;
                int nextPoint = 10;
                // Zero, negative, NaN or sub-0.001 values match no decade. startPoint keeps
                // growing until it overflows to infinity, which ends the loop, and -1 is returned.
                while (startPoint <= double.MaxValue) {
                    if (maxValue >= startPoint
                        && maxValue < startPoint * nextPoint) {
                        return System.Math.Floor(maxValue / (startPoint / accuracy)) 
                            * startPoint / accuracy;
                    }
                    startPoint *= nextPoint;
                }
            return -1;
        }
        /// <summary>
        /// Rounds minValue to a multiple of its decade divided by accuracy, adding one step (devide
        /// = 1) when the decade exceeds accuracy, so larger minimums round up. If no decade matches
        /// before the search bound, 0 is returned.
        /// </summary>
        private double getMinZScale(double minValue, int accuracy) {
            double startPoint = 0.001;
            int nextPoint = 10;
            if (CanBeNegative)
            {
                // Signed branch: the search is bounded by the larger magnitude of MaxValue and
                // MinValue, finds the decade of |minValue| and truncates toward zero. Example:
                // MinValue −347 with MaxValue 500 and accuracy 1 lies in [100, 1000), so devide is
                // 1 and Truncate(−3.47 + 1)·100 = −200.
                while (startPoint <= (Math.Max(Math.Abs(MaxValue), Math.Abs(MinValue))))
                {
                    if (Math.Abs(minValue) >= startPoint
                        && Math.Abs(minValue) < startPoint * nextPoint)
                    {
                        int devide;
                        // accuracy is at least 1, so with accuracy 1 the decades 0.001 to 1 round
                        // down (devide 0) and decades from 10 upward round up.
                        if (accuracy >= startPoint) {
                            devide = 0;
                        } else devide = 1;
                        return System.Math.Truncate((minValue / (startPoint / accuracy)) + devide) 
                            * startPoint / accuracy;
                    }
                    startPoint *= nextPoint;
                }
            } else
            {
                // Non-negative branch: it is bounded by MaxValue and returns 0 for a negative
                // minValue or anything below 0.001. Example: 12 with MaxValue 95 lies in [10,
                // 100), so devide is 1 and floor(1.2 + 1)·10 = 20.
                if (minValue < 0) return 0;
                while (startPoint <= MaxValue) {
                    if (minValue >= startPoint
                        && minValue < startPoint * nextPoint) {
                        int devide;
                        if (accuracy >= startPoint) {
                            devide = 0;
                        } else devide = 1;
                        return System.Math.Floor(minValue / (startPoint / accuracy) + devide) 
                            * startPoint / accuracy;
                    }
                    startPoint *= nextPoint;
                }
            }
            return 0;
        }

        /// <summary>
        /// Alternately refines max at the current accuracy, then min, after which accuracy grows
        /// tenfold, until the range covers at least 70% of MaxValue − MinValue. Example: MinValue 0
        /// and MaxValue 1.5 start as 0 and 1 (ratio 0.67). The first max and min steps change
        /// nothing. Accuracy 10 then gives max floor(15)·0.1 = 1.5, and a ratio of 1 ends the loop.
        /// </summary>
        private void scaleMinMax(ref double minValue, ref double maxValue)
        {
            int accuracy = 1;
            bool isMax = false;
            // Skipped when MaxValue has no decade. When MaxValue equals MinValue, the ratio is
            // infinity or NaN, neither of which is below 0.7, so the loop does not run.
            if (getMaxZScale(MaxValue, 1) > 0)
                while ((maxValue - minValue) / (MaxValue - MinValue) < 0.7) {
                    if (!isMax) {
                        maxValue = getMaxZScale(MaxValue, accuracy);
                        isMax = true;
                    } else {
                        minValue = getMinZScale(MinValue, accuracy);
                        isMax = false;
                        accuracy *= 10;
                    } 
                }
            }        
        #endregion
    }
}
