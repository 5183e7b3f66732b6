/*
 * Animates a named Scene3D's three offsets and three rotations from where they are to target
 * values as one storyboard. The constructor zeroes the offset and X rotation targets and takes the
 * run time in milliseconds from the application configuration; setters may change some targets
 * later. MovePlate rebuilds the six child animations against the same target name and starts each
 * from the scene's current value, so it must run before the storyboard starts.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Animation;
using NormeRex.Desktop.PlateControl.ApplicationConfigReader;
using NormeRex.Desktop.PlateControl.Control3D;

namespace NormeRex.Desktop.PlateControl.Animation
{
    internal class AnimationPlate : Storyboard
    {
        private Scene3D scene;
        private string target_name;

        private readonly ApplicationConfigReader.ApplicationConfigReader configreader = new ApplicationConfigReader.ApplicationConfigReader(CultureInfo.CurrentCulture); 
		private readonly DoubleAnimation offsetanimX = new DoubleAnimation();
        private readonly DoubleAnimation offsetanimY = new DoubleAnimation();
        private readonly DoubleAnimation offsetanimZ = new DoubleAnimation();
        private readonly DoubleAnimation rotateanimX = new DoubleAnimation();
        private readonly DoubleAnimation rotateanimY = new DoubleAnimation();
        private readonly DoubleAnimation rotateanimZ = new DoubleAnimation();

        public AnimationPlate(Scene3D scene, string name)
        {
            offsetanimX.To = 0;
            offsetanimY.To = 0;
            offsetanimZ.To = 0;
            rotateanimX.To = 0;
            // With a configured time of 500, the storyboard and, through SetDoubleAnimParam, every
            // child animation run for 500 ms.
            Duration = new Duration(TimeSpan.FromMilliseconds(configreader.ViewTransformTime));
            target_name = name;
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
            // Clearing first keeps repeated calls from adding each animation a second time.
            Children.Clear();
            SetDoubleAnimParam(offsetanimX, Scene3D.OffsetXProperty);
            SetDoubleAnimParam(offsetanimY, Scene3D.OffsetYProperty);
            SetDoubleAnimParam(offsetanimZ, Scene3D.OffsetZProperty);
            SetDoubleAnimParam(rotateanimX, Scene3D.RotateXProperty);
            SetDoubleAnimParam(rotateanimY, Scene3D.RotateYProperty);
            SetDoubleAnimParam(rotateanimZ, Scene3D.RotateZProperty);
            // From is read at call time, so each animation starts wherever the scene currently is
            // instead of jumping.
            offsetanimX.From = scene.OffsetX;
            offsetanimY.From = scene.OffsetY;
            offsetanimZ.From = scene.OffsetZ;
            // These two targets are reset on every call, so the Y and Z rotations always end at
            // zero.
            rotateanimY.To = 0;
            rotateanimZ.To = 0;
            rotateanimX.From = scene.RotateX;
            rotateanimY.From = scene.RotateY;
            rotateanimZ.From = scene.RotateZ;
        }
        
        //---------------------------------------------------------------------------------
        private void SetDoubleAnimParam(DoubleAnimation animation, DependencyProperty property)
        {
            SetTargetName(animation, target_name);
            SetTargetProperty(animation, new PropertyPath(property));
            // Copies the storyboard duration so each child runs for the same time.
            animation.Duration = Duration;
            Children.Add(animation);
        }
    }
}
