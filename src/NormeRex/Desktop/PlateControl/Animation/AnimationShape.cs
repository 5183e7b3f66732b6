/*
 * Collects double animations for plate elements into one storyboard that drops its animated values
 * when it finishes. A caller sets the From and To values, the Y angles and the length, then calls
 * AddAnimationShape once per plate. Each call picks a branch by the plate's exact runtime type and
 * adds animations aimed at that plate by name, so several plates can share one storyboard and run
 * together.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Animation
{
    class AnimationShape : Storyboard
    {
        /// <summary>
        /// actual delay of the storyboard for staggered effect
        /// </summary>
        private double startDelay;

        /// <summary>
        /// default constructor
        /// </summary>
        public AnimationShape()
        {
            // With Stop, each animated property goes back to its base value once the storyboard
            // ends instead of holding the final animated value.
            this.FillBehavior = FillBehavior.Stop;
        }

        /// <summary>
        /// target double
        /// </summary>
        public double DoubleTo { get; set; }
        /// <summary>
        /// source double
        /// </summary>
        public double DoubleFrom { get; set; }
        /// <summary>
        /// target angle
        /// </summary>
        public double AngleYTo { get; set; }
        /// <summary>
        /// source angle
        /// </summary>
        public double AngleYFrom { get; set; }
        /// <summary>
        /// length of animation in milliseconds
        /// </summary>
        public int OneDuration { get; set; }

        /// <summary>
        /// adding animation to storyboard - animates height when object is NumericPlate, factor when object is XYPlate or XYZPlate
        /// </summary>
        /// <param name="obj">NumericPlate, XYPlate or XYZPlate</param>
        public void AddAnimationShape(object obj)
        {
            // The match is on exact type, so a subclass of one of these plates, or any other
            // object, falls through every branch and adds nothing. A null argument throws on
            // GetType.
            if (obj.GetType() == typeof(Control3D.Elements.NumericPlate))
            {
                DoubleAnimation plateAnimationHeight = new DoubleAnimation();
                plateAnimationHeight.Duration = TimeSpan.FromMilliseconds(OneDuration); 
                plateAnimationHeight.BeginTime = TimeSpan.FromMilliseconds(startDelay);

                Control3D.Elements.NumericPlate nplate = (Control3D.Elements.NumericPlate)obj;

                // The target name is the type name followed by the Id; for example a NumericPlate
                // with Id 7 gives NumericPlate7. The plate must be registered under that name in
                // the scope the storyboard is begun in.
                Storyboard.SetTargetName(plateAnimationHeight, nplate.GetType().Name + nplate.Id.ToString());
                Storyboard.SetTargetProperty(plateAnimationHeight, new PropertyPath(Control3D.Elements.NumericPlate.heightProperty));

                // NaN is turned into zero only for numeric plates, so a NaN height target animates
                // to 0; the XY and XYZ branches pass NaN through unchanged.
                if (Double.IsNaN(DoubleTo))
                    plateAnimationHeight.To = 0;
                else
                    plateAnimationHeight.To = DoubleTo;

                if (Double.IsNaN(DoubleFrom))
                    plateAnimationHeight.From = 0;
                else
                    plateAnimationHeight.From = DoubleFrom;

                this.Children.Add(plateAnimationHeight);

                startDelay = 0;

            }
            else if (obj.GetType() == typeof(Control3D.Elements.XYPlate))
            {
                DoubleAnimation plateAnimationFactor = new DoubleAnimation();
                DoubleAnimation plateAnimationRotateY = new DoubleAnimation();
                plateAnimationFactor.Duration = TimeSpan.FromMilliseconds(OneDuration);
                plateAnimationRotateY.Duration = TimeSpan.FromMilliseconds(OneDuration);
                plateAnimationFactor.BeginTime = TimeSpan.FromMilliseconds(startDelay);
                plateAnimationRotateY.BeginTime = TimeSpan.FromMilliseconds(startDelay);

                Control3D.Elements.XYPlate xyplate = (Control3D.Elements.XYPlate)obj;

                Storyboard.SetTargetName(plateAnimationFactor, xyplate.GetType().Name + xyplate.Id.ToString());
                // Both animations target the same named plate, one driving its factor and the
                // other its Y rotation, with the same length and begin time.
                Storyboard.SetTargetName(plateAnimationRotateY, xyplate.GetType().Name + xyplate.Id.ToString());

                Storyboard.SetTargetProperty(plateAnimationFactor, new PropertyPath(Control3D.Elements.XYPlate.FactorProperty));
                Storyboard.SetTargetProperty(plateAnimationRotateY, new PropertyPath(Control3D.Rectangle3D.rotateY));

                plateAnimationFactor.To = DoubleTo;
                plateAnimationFactor.From = DoubleFrom;

                // AngleYFrom and AngleYTo are read only in this branch.
                plateAnimationRotateY.To = AngleYTo;
                plateAnimationRotateY.From = AngleYFrom;

                this.Children.Add(plateAnimationFactor);
                this.Children.Add(plateAnimationRotateY);

                startDelay = 0;

            }
            else if (obj.GetType() == typeof(Control3D.Elements.XYZPlate))
            {
                // XYZ plates animate only their factor; no rotation animation is added.
                DoubleAnimation plateAnimationFactor = new DoubleAnimation();
                plateAnimationFactor.Duration = TimeSpan.FromMilliseconds(OneDuration);
                plateAnimationFactor.BeginTime = TimeSpan.FromMilliseconds(startDelay);

                Control3D.Elements.XYZPlate xyzplate = (Control3D.Elements.XYZPlate)obj;

                Storyboard.SetTargetName(plateAnimationFactor, xyzplate.GetType().Name + xyzplate.Id.ToString());
                Storyboard.SetTargetProperty(plateAnimationFactor, new PropertyPath(Control3D.Elements.XYZPlate.FactorProperty));

                plateAnimationFactor.To = DoubleTo;
                plateAnimationFactor.From = DoubleFrom;

                this.Children.Add(plateAnimationFactor);

                startDelay = 0;

            }
        }
    }
}
