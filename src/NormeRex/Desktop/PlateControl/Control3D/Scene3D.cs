/*
 * Wraps a ModelVisual3D in a fixed chain of transforms that bindable properties edit in place. The
 * constructor builds one Transform3DGroup and assigns it to Transform once: rotations about Z, Y
 * and X, then a translation, then a uniform scale. Each later change to RotateX/Y/Z, CenterX/Y/Z,
 * OffsetX/Y/Z or Scale only updates the matching field of those shared transform objects. Every
 * dependency property change is also re-raised through INotifyPropertyChanged under the property's
 * registered name.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    class Scene3D : System.Windows.Media.Media3D.ModelVisual3D,System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Each transform object lasts for the lifetime of the scene and is changed rather than
        /// replaced. The group assigned to Transform therefore stays valid and picks up changes
        /// without being reassigned.
        /// </summary>
        RotateTransform3D rotateTransform3DX = new RotateTransform3D();
        RotateTransform3D rotateTransform3DY = new RotateTransform3D();
        RotateTransform3D rotateTransform3DZ = new RotateTransform3D();

        AxisAngleRotation3D axisAngleRotation3DX = new AxisAngleRotation3D();
        AxisAngleRotation3D axisAngleRotation3DY = new AxisAngleRotation3D();
        AxisAngleRotation3D axisAngleRotation3DZ = new AxisAngleRotation3D();
        TranslateTransform3D translateTransform3D = new TranslateTransform3D();
        ScaleTransform3D scaleTransform3D = new ScaleTransform3D();
        Transform3DGroup transform3DGroup = new Transform3DGroup();

        public Scene3D()
        {
            InitRotation();
        }

        /// <summary>
        /// Rotation angles are taken in radians and converted by the change handlers to the degrees
        /// AxisAngleRotation3D expects; for example, RotateX = π/2 gives a 90° turn about X.
        /// </summary>
        public static readonly DependencyProperty RotateXProperty =
            DependencyProperty.Register("RotateX", typeof(double), typeof(Scene3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(RotateChanged)));

        public static readonly DependencyProperty RotateYProperty =
            DependencyProperty.Register("RotateY", typeof(double), typeof(Scene3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(RotateChanged)));

        public static readonly DependencyProperty RotateZProperty =
            DependencyProperty.Register("RotateZ", typeof(double), typeof(Scene3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(RotateChanged)));

        /// <summary>
        /// A single pivot shared by all three rotations and the scale; the translation does not use
        /// it.
        /// </summary>
        public static readonly DependencyProperty CenterXProperty =
            DependencyProperty.Register("CenterX", typeof(double), typeof(Scene3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(CenterChanged)));

        public static readonly DependencyProperty CenterYProperty =
            DependencyProperty.Register("CenterY", typeof(double), typeof(Scene3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(CenterChanged)));

        public static readonly DependencyProperty CenterZProperty =
            DependencyProperty.Register("CenterZ", typeof(double), typeof(Scene3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(CenterChanged)));

        /// <summary>
        /// The offset is applied after the rotations and before the scale.
        /// </summary>
        public static readonly DependencyProperty OffsetXProperty =
            DependencyProperty.Register("OffsetX", typeof(double), typeof(Scene3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OffsetChanged)));

        public static readonly DependencyProperty OffsetYProperty =
            DependencyProperty.Register("OffsetY", typeof(double), typeof(Scene3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OffsetChanged)));

        public static readonly DependencyProperty OffsetZProperty =
            DependencyProperty.Register("OffsetZ", typeof(double), typeof(Scene3D),
                new PropertyMetadata(0.0, new PropertyChangedCallback(OffsetChanged)));

        /// <summary>
        /// One factor for all three axes. It defaults to 1, the same as ScaleTransform3D's own
        /// default, so nothing is scaled until it changes.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(Scene3D),
                new PropertyMetadata(1.0, new PropertyChangedCallback(ScaleChanged)));

        public double RotateX
        {
            get { return (double)GetValue(RotateXProperty); }
            set { SetValue(RotateXProperty, value); }
        }

        public double RotateY
        {
            get { return (double)GetValue(RotateYProperty); }
            set { SetValue(RotateYProperty, value); }
        }

        public double RotateZ
        {
            get { return (double)GetValue(RotateZProperty); }
            set { SetValue(RotateZProperty, value); }
        }

        public double CenterX
        {
            get { return (double)GetValue(CenterXProperty); }
            set { SetValue(CenterXProperty, value); }
        }
        public double CenterY
        {
            get { return (double)GetValue(CenterYProperty); }
            set { SetValue(CenterYProperty, value); }
        }
        public double CenterZ
        {
            get { return (double)GetValue(CenterZProperty); }
            set { SetValue(CenterZProperty, value); }
        }
        public double OffsetX
        {
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }
        public double OffsetY
        {
            get { return (double)GetValue(OffsetYProperty); }
            set { SetValue(OffsetYProperty, value); }
        }
        public double OffsetZ
        {
            get { return (double)GetValue(OffsetZProperty); }
            set { SetValue(OffsetZProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One callback serves all three rotation properties and dispatches on args.Property, so
        /// only the affected axis is updated.
        /// </summary>
        protected static void RotateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Scene3D scene = (Scene3D)obj;

            if(args.Property == RotateXProperty)
            {
                scene.changeRotateX();
            }
            else if(args.Property == RotateYProperty)
            {
                scene.changeRotateY();
            }
            else if(args.Property == RotateZProperty)
            {
                scene.changeRotateZ();
            }
            
        }

        protected static void CenterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Scene3D scene = (Scene3D)obj;

            if (args.Property == CenterXProperty)
            {
                scene.changeCenterX();
            }
            else if (args.Property == CenterYProperty)
            {
                scene.changeCenterY();
            }
            else if (args.Property == CenterZProperty)
            {
                scene.changeCenterZ();
            }
        }

        protected static void OffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Scene3D scene = (Scene3D)obj;

            if (args.Property == OffsetXProperty)
            {
                scene.changeOffsetX();
            }
            else if (args.Property == OffsetYProperty)
            {
                scene.changeOffsetY();
            }
            else if (args.Property == OffsetZProperty)
            {
                scene.changeOffsetZ();
            }
        }

        protected static void ScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Scene3D scene = (Scene3D)obj;

            scene.ChangeScale();

        }


        /// <summary>
        /// Runs from the constructor, so it reads the registered defaults: zero centre, angles and
        /// offsets. Scale factors are not set here; they keep ScaleTransform3D's default of 1 until
        /// ChangeScale runs.
        /// </summary>
        private void InitRotation()
        {
            rotateTransform3DX.CenterX = CenterX;
            rotateTransform3DX.CenterY = CenterY;
            rotateTransform3DX.CenterZ = CenterZ;
            rotateTransform3DY.CenterX = CenterX;
            rotateTransform3DY.CenterY = CenterY;
            rotateTransform3DY.CenterZ = CenterZ;
            rotateTransform3DZ.CenterX = CenterX;
            rotateTransform3DZ.CenterY = CenterY;
            rotateTransform3DZ.CenterZ = CenterZ;

            axisAngleRotation3DX.Axis = new Vector3D(1, 0, 0);
            axisAngleRotation3DX.Angle = RotateX * 180 / Math.PI;
            axisAngleRotation3DY.Axis = new Vector3D(0, 1, 0);
            axisAngleRotation3DY.Angle = RotateY * 180 / Math.PI;
            axisAngleRotation3DZ.Axis = new Vector3D(0, 0, 1);
            axisAngleRotation3DZ.Angle = RotateZ * 180 / Math.PI;

            translateTransform3D.OffsetX = OffsetX;
            translateTransform3D.OffsetY = OffsetY;
            translateTransform3D.OffsetZ = OffsetZ;

            rotateTransform3DX.Rotation = axisAngleRotation3DX;
            rotateTransform3DY.Rotation = axisAngleRotation3DY;
            rotateTransform3DZ.Rotation = axisAngleRotation3DZ;

            // Replaces the instance created by the field initialiser; the group built here is the
            // one that is kept.
            transform3DGroup = new Transform3DGroup();
            scaleTransform3D.CenterX = CenterX;
            scaleTransform3D.CenterY = CenterY;
            scaleTransform3D.CenterZ = CenterZ;

            // Children apply in order: Z rotation, Y, X, offset, then scale. Because scaling comes
            // last it also scales the offset: with centre 0, OffsetX 10 and Scale 2, the point
            // (1,0,0) goes to (11,0,0) and then to (22,0,0).
            transform3DGroup.Children.Add(rotateTransform3DZ);
            transform3DGroup.Children.Add(rotateTransform3DY);
            transform3DGroup.Children.Add(rotateTransform3DX);
            transform3DGroup.Children.Add(translateTransform3D);
            transform3DGroup.Children.Add(scaleTransform3D);
            

            this.Transform = transform3DGroup;
        }

        /// <summary>
        /// Each rotation handler rewrites only the angle; the axis set in InitRotation is kept.
        /// </summary>
        private void changeRotateX()
        {
            axisAngleRotation3DX.Angle = RotateX * 180 / Math.PI;
        }

        private void changeRotateY()
        {
            axisAngleRotation3DY.Angle = RotateY * 180 / Math.PI;
        }

        private void changeRotateZ()
        {
            axisAngleRotation3DZ.Angle = RotateZ * 180 / Math.PI;
        }

        /// <summary>
        /// A centre change moves the pivot of every rotation and of the scale together, so they
        /// stay in step.
        /// </summary>
        private void changeCenterX()
        {
            rotateTransform3DX.CenterX = CenterX;
            rotateTransform3DY.CenterX = CenterX;
            rotateTransform3DZ.CenterX = CenterX;
            scaleTransform3D.CenterX = CenterX;
        }

        private void changeCenterY()
        {
            rotateTransform3DX.CenterY = CenterY;
            rotateTransform3DY.CenterY = CenterY;
            rotateTransform3DZ.CenterY = CenterY;
            scaleTransform3D.CenterY = CenterY;
        }

        private void changeCenterZ()
        {
            rotateTransform3DX.CenterZ = CenterZ;
            rotateTransform3DY.CenterZ = CenterZ;
            rotateTransform3DZ.CenterZ = CenterZ;
            scaleTransform3D.CenterZ = CenterZ;
        }

        private void changeOffsetX()
        {
            translateTransform3D.OffsetX = OffsetX;
        }

        private void changeOffsetY()
        {
            translateTransform3D.OffsetY = OffsetY;
        }

        private void changeOffsetZ()
        {
            translateTransform3D.OffsetZ = OffsetZ;
        }

        /// <summary>
        /// Sets all three factors to the same value and copies the current centre again, which
        /// changeCenterX/Y/Z also keep up to date.
        /// </summary>
        private void ChangeScale()
        {
            scaleTransform3D.ScaleX = Scale;
            scaleTransform3D.ScaleY = Scale;
            scaleTransform3D.ScaleZ = Scale;

            scaleTransform3D.CenterX = CenterX;
            scaleTransform3D.CenterY = CenterY;
            scaleTransform3D.CenterZ = CenterZ;
        }

        /// <summary>
        /// Called for every dependency property change on this object, including inherited ones
        /// such as Transform, so PropertyChanged fires for those as well. The base call keeps
        /// ModelVisual3D's own handling.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            NotifyPropertyChanged(e.Property.Name);
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if(this.PropertyChanged!=null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

    }
}
