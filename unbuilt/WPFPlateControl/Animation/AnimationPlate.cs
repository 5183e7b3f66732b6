/*
 * Builds a storyboard that animates a Scene3D's three offsets and three rotations from the scene's
 * current values to target values, which default to zero, over a time read from configuration. The
 * constructor fixes the default targets and the shared duration. The storyboard has no children
 * until MovePlate runs: each call rebuilds the six animations and reads the scene's live values
 * into their From, so it has to be called again right before each run.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using WPFPlateControl.Control3D;
using WPFPlateControl.ApplicationConfigReader;
using System.Globalization;

namespace WPFPlateControl.Animation
{
    class AnimationPlate : Storyboard
    {
        private Scene3D scene;
        /// <summary>
        /// Reader built with the current culture; only its ViewTransformTime is used, as the length
        /// of every animation in milliseconds.
        /// </summary>
        private ApplicationConfigReader.ApplicationConfigReader configreader= new ApplicationConfigReader.ApplicationConfigReader(CultureInfo.CurrentCulture);
        DoubleAnimation offsetanimX = new DoubleAnimation();
        DoubleAnimation offsetanimY = new DoubleAnimation();
        DoubleAnimation offsetanimZ = new DoubleAnimation();
        DoubleAnimation rotateanimX = new DoubleAnimation();
        DoubleAnimation rotateanimY = new DoubleAnimation();
        DoubleAnimation rotateanimZ = new DoubleAnimation();
        private string target_name;
        
        public AnimationPlate(Scene3D scene, string name)
        {
            // Offsets and X rotation start with a target of 0. Callers can move them through the
            // properties below, except Y offset, which has only a getter.
            offsetanimX.To = 0;
            offsetanimY.To = 0;
            offsetanimZ.To = 0;
            rotateanimX.To = 0;
            Duration = new Duration(TimeSpan.FromMilliseconds(configreader.ViewTransformTime));
            this.target_name = name;
            this.scene = scene;
        }
        public double OffsetXTo
        {
            get { return offsetanimX.To.Value; }
            set { offsetanimX.To = value; }
        }
        public double OffsetYTo
        {
            get { return offsetanimY.To.Value; }
        }
        public double OffsetZTo
        {
            get { return offsetanimZ.To.Value; }
            set { offsetanimZ.To = value; }
        }
        public double RotateXTo
        {
            get { return rotateanimX.To.Value; }
            set { rotateanimX.To = value; }
        }
        public void MovePlate()
        {
            // Clearing first lets MovePlate be called many times; without it each call would
            // append the six animations again.
            Children.Clear();
            SetDoubleAnimParam(offsetanimX, Scene3D.OffsetXProperty);
            SetDoubleAnimParam(offsetanimY, Scene3D.OffsetYProperty);
            SetDoubleAnimParam(offsetanimZ, Scene3D.OffsetZProperty);
            SetDoubleAnimParam(rotateanimX, Scene3D.RotateXProperty);
            SetDoubleAnimParam(rotateanimY, Scene3D.RotateYProperty);
            SetDoubleAnimParam(rotateanimZ, Scene3D.RotateZProperty);
            // From is read when MovePlate runs, so the animation starts where the scene is now
            // rather than where it was when the storyboard was built.
            offsetanimX.From = scene.OffsetX;
            offsetanimY.From = scene.OffsetY;
            offsetanimZ.From = scene.OffsetZ;
            // Y and Z rotation are put back to 0 on every call, while X rotation keeps whatever
            // RotateXTo set.
            rotateanimY.To = 0;
            rotateanimZ.To = 0;
            rotateanimX.From = scene.RotateX;
            rotateanimY.From = scene.RotateY;
            rotateanimZ.From = scene.RotateZ;

        }

        /// <summary>
        /// Binds one animation to the scene property through the element name given to the
        /// constructor. That name has to resolve in the name scope of whatever begins the
        /// storyboard. Each child also gets the storyboard's own duration.
        /// </summary>
        private void SetDoubleAnimParam(DoubleAnimation animation, DependencyProperty property)
        {
            Storyboard.SetTargetName(animation, target_name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            animation.Duration = Duration;
            Children.Add(animation);
        }
    }
}
