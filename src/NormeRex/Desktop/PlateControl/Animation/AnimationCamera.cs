/*
 * Builds a storyboard that moves one named perspective camera from its current position and look
 * direction to target values over a configured time. The constructor reads the duration from the
 * application settings and binds a point animation to the camera's position and a vector animation
 * to its look direction by target name. Zoom then copies the duration into both animations and
 * starts them from the camera's present state, so callers set the targets, call Zoom, and then
 * begin the storyboard.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Animation
{
    class AnimationCamera : Storyboard
    {
        PerspectiveCamera camera;
        ApplicationConfigReader.ApplicationConfigReader configreader = new ApplicationConfigReader.ApplicationConfigReader(CultureInfo.CurrentCulture);

        Point3DAnimation positionAnim = new Point3DAnimation();
        Vector3DAnimation directionAnim = new Vector3DAnimation();

        public AnimationCamera(PerspectiveCamera cam, string name)
        {
            // Each instance builds its own settings reader, so the duration is fixed from the
            // configuration file when this object is created, not when Zoom runs.
            this.Duration = new Duration(TimeSpan.FromMilliseconds(configreader.ViewTransformTimeZoom));

            // Set the Storyboard to operate on the camera and target name
            camera = cam;
            // The start position and look direction are used as the default targets, so Zoom makes
            // no move until a new target is set.
            PositionCameraTo = camera.Position;
            DirectionCameraTo = camera.LookDirection;

            Storyboard.SetTargetName(positionAnim, name);
            Storyboard.SetTargetProperty(positionAnim, new PropertyPath(ProjectionCamera.PositionProperty));
            Storyboard.SetTargetName(directionAnim, name);
            Storyboard.SetTargetProperty(directionAnim, new PropertyPath(ProjectionCamera.LookDirectionProperty));

            this.Children.Add(directionAnim);
            this.Children.Add(positionAnim);
            this.FillBehavior = FillBehavior.HoldEnd;
        }

        public Point3D PositionCameraTo { get; set; }

        public Vector3D DirectionCameraTo { get; set; }

        public void Zoom()
        {
            positionAnim.Duration = this.Duration;
            directionAnim.Duration = this.Duration;

            positionAnim.To = PositionCameraTo;
            // From is read from the camera at the moment Zoom is called, so a zoom started
            // mid-move begins wherever the camera is at that point.
            positionAnim.From = camera.Position;

            directionAnim.To = DirectionCameraTo;
            directionAnim.From = camera.LookDirection;
            
            positionAnim.FillBehavior = FillBehavior.Stop;
            directionAnim.FillBehavior = FillBehavior.Stop;
        }
    }
}
