/*
 * Moves a perspective camera to a new position and look direction by running a storyboard that
 * holds one position animation and one direction animation, both aimed at the camera by name. The
 * constructor sets the length from configuration and points both animations at the camera. Set the
 * target values before calling Zoom, and call Zoom before the storyboard is begun, because Zoom
 * copies those targets and the camera's current state into the two animations.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using WPFPlateControl.ApplicationConfigReader;

namespace WPFPlateControl.Animation
{
    /// <summary>
    /// Обертка для анимаций камер
    /// </summary>
    internal class AnimationCamera : Storyboard
    {
        private PerspectiveCamera camera;
        /// <summary>
        /// Конечное положение
        /// </summary>
        private Point3D myPositionCameraTo;
        /// <summary>
        /// Конечное положение
        /// </summary>
        public Point3D PositionCameraTo
        {
            get { return myPositionCameraTo; }
            set { myPositionCameraTo = value; }
        }
        /// <summary>
        /// Конечный вид
        /// </summary>
        private Vector3D myDirectionCameraTo;
        
        /// <summary>
        /// Конечный вид
        /// </summary>
        public Vector3D DirectionCameraTo
        {
            get { return myDirectionCameraTo; }
            set { myDirectionCameraTo = value; }
        }
        /// <summary>
        /// Reads the application config once per instance, using the current culture. Only
        /// ViewTransformTimeZoom is used here.
        /// </summary>
        ApplicationConfigReader.ApplicationConfigReader configreader = new ApplicationConfigReader.ApplicationConfigReader(System.Globalization.CultureInfo.CurrentCulture);
        Point3DAnimation positionAnim = new Point3DAnimation();
        Vector3DAnimation directionAnim = new Vector3DAnimation();
        /// <summary>
        /// Сonstructor
        /// </summary>
        /// <param name="cam">Камера</param>
        /// <param name="name">Имя камеры</param>
        public AnimationCamera(PerspectiveCamera cam, string name)
		{
            // The length comes from ViewTransformTimeZoom, which is 500 ms unless the config holds
            // a positive integer.
            Duration = new Duration(TimeSpan.FromMilliseconds(configreader.ViewTransformTimeZoom));
            camera = cam;
            // Until it is changed, the target position equals the starting one, so Zoom without a
            // new target leaves the position still. DirectionCameraTo is not set here and stays
            // the zero vector until assigned.
            PositionCameraTo = camera.Position;

            //Анимация позиции
            Storyboard.SetTargetName(positionAnim, name);
            // Target names resolve only in the name scope given when the storyboard begins, so
            // name must be registered there for this camera.
            Storyboard.SetTargetProperty(positionAnim, new PropertyPath(PerspectiveCamera.PositionProperty));

            //Анимация угла
            Storyboard.SetTargetName(directionAnim, name);
            Storyboard.SetTargetProperty(directionAnim, new PropertyPath(PerspectiveCamera.LookDirectionProperty));
            
            Children.Add(directionAnim);
            Children.Add(positionAnim);
            FillBehavior = FillBehavior.HoldEnd;
        }
        public void Zoom()
        {
            positionAnim.Duration = Duration;
            directionAnim.Duration = Duration;
            positionAnim.To = PositionCameraTo;
            // From is read from the camera when Zoom is called, so each new zoom starts from where
            // the camera is at that moment.
            positionAnim.From = camera.Position;
            directionAnim.To = DirectionCameraTo;
            directionAnim.From = camera.LookDirection;
            positionAnim.FillBehavior = FillBehavior.Stop;
            directionAnim.FillBehavior = FillBehavior.Stop;
        }
    }
}
