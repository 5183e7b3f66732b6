using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.ComponentModel;

namespace PlateControls
{
    /// <summary>
    /// Builds the plate as child shapes of this visual. ControlSize, Columns and Startposition must
    /// be set before ShowCell is called, because positions are computed once when a cell is added
    /// and are not moved later.
    /// </summary>
    class CellGrid : ModelVisual3D
    {
        double controlSize;
        int columns;
        Point3D startPosition;
        /// <summary>
        /// Records the ids that already have a shape in Children, so that no id is added twice.
        /// </summary>
        List<uint> shownIds = new List<uint>();

        public CellGrid()
        {

        }
        public double ControlSize
        {
            get { return controlSize; }
            set { controlSize = value; }
        }

        public int Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        public Point3D Startposition
        {
            get { return startPosition; }
            set { startPosition = value; }
        }

        internal void ShowCell(uint id)
        {
            // Id 0 is skipped, which also keeps GetRow away from the unsigned wrap of id - 1. An
            // id that is already shown is ignored here and keeps its existing shape and value.
            if ((id > 0) && (!shownIds.Contains(id)))
            {
                shownIds.Add(id);
                NumericShape3D shape = new NumericShape3D();
                shape.Id = id;
                shape.IsVisible = true;
                // X puts the bar in the middle of its column slot. With Startposition.X = 0 and
                // ControlSize = 10, column 2 lands at 25. Z uses the row start without a half-cell
                // shift.
                shape.PositionX = (double)(this.Startposition.X + ((double)this.GetColumn(id) * this.ControlSize) + (this.ControlSize / 2));
                // Every bar sits at the same fixed height above Startposition.Y, whatever its row
                // or column.
                shape.PositionY = (double)(this.Startposition.Y + 0.21);
                shape.PositionZ = this.Startposition.Z + ((double)this.GetRow(id) * this.ControlSize);
                shape.Width = this.ControlSize;
                shape.Depth = this.ControlSize;
                shape.Color = Colors.Transparent;
                shape.Angle = 90;
                // HasValue stays false for a placeholder cell. The other ShowCell overload sets it
                // when a height is given.
                shape.HasValue = false;
                
                Children.Add(shape);
            }
        }

        internal void ShowCell(uint id, double reallyHeight, string hoverText)
        {
            NumericShape3D shape;
            // A new id creates a shape carrying the value. An id already shown falls through to
            // the update branch below, so calling this again refreshes height and hover text
            // without adding a second shape.
            if ((id > 0) && (!shownIds.Contains(id)))
            {
                shownIds.Add(id);
                shape = new NumericShape3D();
                shape.Id = id;
                shape.IsVisible = true;
                shape.ReallyHeight = reallyHeight;
                shape.HoverText = hoverText;
                shape.PositionX = (double)(this.Startposition.X + ((double)this.GetColumn(id) * this.ControlSize) + (this.ControlSize / 2));
                shape.PositionY = (double)(this.Startposition.Y + 0.21);
                shape.PositionZ = this.Startposition.Z + ((double)this.GetRow(id) * this.ControlSize);
                shape.Width = this.ControlSize;
                shape.Depth = this.ControlSize;
                shape.Color = Colors.Transparent;
                shape.Angle = 90;
                shape.HasValue = true;
                
                Children.Add(shape);
            }
            else
            {
                if (shownIds.Contains(id))
                {
                    // The id was recorded in shownIds when its shape was added. A null result
                    // would only come from a child that was removed without clearing shownIds.
                    shape = FindCell(id);
                    if (shape != null)
                    {
                        shape.Id = id;
                        shape.ReallyHeight = reallyHeight;
                        shape.HoverText = hoverText;
                        shape.HasValue = true;
                    }
                }
            }
        }

        private int GetRow(uint id)
        {
            // Ids are 1-based and laid out row by row, so with Columns = 12 the id 12 is row 0 and
            // id 13 is row 1. Columns must be set above zero before any cell is shown, or the
            // integer division throws DivideByZeroException.
            int row = (int)(id - 1) / this.Columns;
            return row;
        }

        private int GetColumn(uint id)
        {
            // This is the 0-based column left over after removing the full rows, so with Columns =
            // 12 the id 13 gives 13 - 12 - 1 = 0 and the id 24 gives 11.
            int cl = (int)((id) - (this.GetRow(id) * this.Columns) - 1);
            return cl;
        }

        private NumericShape3D FindCell(uint id)
        {
            int i = 0;
            while (i < Children.Count)
            {
                // Every child is cast to NumericShape3D, so Children must hold only NumericShape3D
                // instances or this throws InvalidCastException. The search is linear in the
                // number of shown cells.
                if (id == ((NumericShape3D)Children[i]).Id)
                    return (NumericShape3D)Children[i];
                else
                    i++;
            }
            return null;
        }

    }

    /// <summary>
    /// Exposes rotation, centre, offset and scale as dependency properties. Each change is pushed
    /// into a fixed Transform3DGroup built in the constructor.
    /// </summary>
    class RotatableModel : ModelVisual3D, System.ComponentModel.INotifyPropertyChanged
    {

        public RotatableModel()
        {
            // Runs after the field initializers, so the transform objects exist. It reads the
            // dependency property defaults, all 0 apart from Scale = 1.
            InitializeTransform();
        }

        #region Dependency Properties

        /// <summary>
        /// The property for the x-axis rotation. 
        /// </summary>
        public static readonly DependencyProperty RotateXProperty = DependencyProperty.Register(ErrorMessages.GetString(1315), typeof(double), typeof(RotatableModel), new PropertyMetadata(0.0, RotateChanged));

        /// <summary>
        /// The property for the y-axis rotation.
        /// </summary>
        public static readonly DependencyProperty RotateYProperty = DependencyProperty.Register(ErrorMessages.GetString(1040), typeof(double), typeof(RotatableModel), new PropertyMetadata(0.0, RotateChanged));

        /// <summary>
        /// The property for the z-axis rotation.
        /// </summary>
        public static readonly DependencyProperty RotateZProperty = DependencyProperty.Register(ErrorMessages.GetString(2117), typeof(double), typeof(RotatableModel), new PropertyMetadata(0.0, RotateChanged));

        /// <summary>
        /// The X coordinate of the center point.
        /// </summary>
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register(ErrorMessages.GetString(2177), typeof(double), typeof(RotatableModel), new PropertyMetadata(0.0, CenterChanged));

        /// <summary>
        /// The Y coordinate of the center point.
        /// </summary>
        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register(ErrorMessages.GetString(2192), typeof(double), typeof(RotatableModel), new PropertyMetadata(0.0, CenterChanged));

        /// <summary>
        /// The Z coordinate of the center point.
        /// </summary>
        public static readonly DependencyProperty CenterZProperty = DependencyProperty.Register(ErrorMessages.GetString(2207), typeof(double), typeof(RotatableModel), new PropertyMetadata(0.0, CenterChanged));

        /// <summary>
        /// The property for the x-axis offset.
        /// </summary>
        public static readonly DependencyProperty OffsetXProperty = DependencyProperty.Register(ErrorMessages.GetString(2132), typeof(double), typeof(RotatableModel), new PropertyMetadata(0.0, OffsetChanged));

        /// <summary>
        /// The property for the y-axis offset.
        /// </summary>
        public static readonly DependencyProperty OffsetYProperty = DependencyProperty.Register(ErrorMessages.GetString(2147), typeof(double), typeof(RotatableModel), new PropertyMetadata(0.0, OffsetChanged));

        /// <summary>
        /// The property for the z-axis offset.
        /// </summary>
        public static readonly DependencyProperty OffsetZProperty = DependencyProperty.Register(ErrorMessages.GetString(2162), typeof(double), typeof(RotatableModel), new PropertyMetadata(0.0, OffsetChanged));

        /// <summary>
        /// The property for the scale.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(ErrorMessages.GetString(1195), typeof(double), typeof(RotatableModel), new PropertyMetadata(1.0, ScaleChanged));

        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// The accessors forward to the private delegate field, which NotifyPropertyChanged raises.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets or sets rotation around x-axis.
        /// </summary>
        public double RotateX
        {
            get { return (double)GetValue(RotateXProperty); }
            set { SetValue(RotateXProperty, value); }
        }


        /// <summary>
        /// Gets or sets rotation around y-axis.
        /// </summary>
        public double RotateY
        {
            get { return (double)GetValue(RotateYProperty); }
            set { SetValue(RotateYProperty, value); }
        }


        /// <summary>
        /// Gets or sets rotation around z-axis.
        /// </summary>
        public double RotateZ
        {
            get { return (double)GetValue(RotateZProperty); }
            set { SetValue(RotateZProperty, value); }
        }


        /// <summary>
        /// Gets or sets the X coordinate of the center.
        /// </summary>
        public double CenterX
        {
            get { return (double)GetValue(CenterXProperty); }
            set { SetValue(CenterXProperty, value); }
        }


        /// <summary>
        /// Gets or sets the Y coordinate of the center.
        /// </summary>
        public double CenterY
        {
            get { return (double)GetValue(CenterYProperty); }
            set { SetValue(CenterYProperty, value); }
        }


        /// <summary>
        /// Gets or sets the Z coordinate of the center.
        /// </summary>
        public double CenterZ
        {
            get { return (double)GetValue(CenterZProperty); }
            set { SetValue(CenterZProperty, value); }
        }


        /// <summary>
        /// Gets or sets the offset in the x-axis direction.
        /// </summary>
        public double OffsetX
        {
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }


        /// <summary>
        /// Gets or sets the offset in the y-axis direction.
        /// </summary>
        public double OffsetY
        {
            get { return (double)GetValue(OffsetYProperty); }
            set { SetValue(OffsetYProperty, value); }
        }


        /// <summary>
        /// Gets or sets the offset in the z-axis direction.
        /// </summary>
        public double OffsetZ
        {
            get { return (double)GetValue(OffsetZProperty); }
            set { SetValue(OffsetZProperty, value); }
        }


        /// <summary>
        /// Gets or sets the common scale.
        /// </summary>
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        #endregion

        #region DependencyObject Overwrites

        /// <summary>
        /// Handles the rotation change.
        /// </summary>
        /// <param name="obj">The source of the property change.</param>
        /// <param name="args">The arguments of the change.</param>
        protected static void RotateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The cast assumes the callback is only registered for RotatableModel, which holds for
            // the properties declared here.
            RotatableModel x3DTransformation = (RotatableModel)obj;

            if (args.Property == RotateXProperty)
                x3DTransformation.UpdateRotateX();
            else if (args.Property == RotateYProperty)
                x3DTransformation.UpdateRotateY();
            else if (args.Property == RotateZProperty)
                x3DTransformation.UpdateRotateZ();
        }


        /// <summary>
        /// Handles the change of the center point.
        /// </summary>
        /// <param name="obj">The source of the property change.</param>
        /// <param name="args">The arguments of the change.</param>
        protected static void CenterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RotatableModel x3DTransformation = (RotatableModel)obj;

            if (args.Property == CenterXProperty)
                x3DTransformation.UpdateCenterX();
            else if (args.Property == CenterYProperty)
                x3DTransformation.UpdateCenterY();
            else if (args.Property == CenterZProperty)
                x3DTransformation.UpdateCenterZ();
        }


        /// <summary>
        /// Handles the offset change.
        /// </summary>
        /// <param name="obj">The source of the property change.</param>
        /// <param name="args">The arguments of the change.</param>
        protected static void OffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RotatableModel x3DTransformation = (RotatableModel)obj;

            if (args.Property == OffsetXProperty)
                x3DTransformation.UpdateOffsetX();
            else if (args.Property == OffsetYProperty)
                x3DTransformation.UpdateOffsetY();
            else if (args.Property == OffsetZProperty)
                x3DTransformation.UpdateOffsetZ();
        }


        /// <summary>
        /// Handles the scale change.
        /// </summary>
        /// <param name="obj">The source of the property change.</param>
        /// <param name="args">The arguments of the change.</param>
        protected static void ScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RotatableModel x3DTransformation = (RotatableModel)obj;

            x3DTransformation.UpdateScale();
        }

        #endregion

        #region Interface

        /// <summary>
        /// Initializes the transformation.
        /// </summary>
        void InitializeTransform()
        {
            this.rotateTransformX.CenterX = CenterX;
            this.rotateTransformX.CenterY = CenterY;
            this.rotateTransformX.CenterZ = CenterZ;
            this.rotateTransformY.CenterX = CenterX;
            this.rotateTransformY.CenterY = CenterY;
            this.rotateTransformY.CenterZ = CenterZ;
            this.rotateTransformZ.CenterX = CenterX;
            this.rotateTransformZ.CenterY = CenterY;
            this.rotateTransformZ.CenterZ = CenterZ;

            this.rotationX.Axis = new Vector3D(1, 0, 0);
            // The Rotate properties hold radians, while AxisAngleRotation3D takes degrees. For
            // example, RotateX = Math.PI / 2 gives 90.
            this.rotationX.Angle = RotateX * 180 / Math.PI;

            this.rotationY.Axis = new Vector3D(0, 1, 0);
            this.rotationY.Angle = RotateY * 180 / Math.PI;

            this.rotationZ.Axis = new Vector3D(0, 0, 1);
            this.rotationZ.Angle = RotateZ * 180 / Math.PI;

            this.translateTransform.OffsetX = OffsetX;
            this.translateTransform.OffsetY = OffsetY;
            this.translateTransform.OffsetZ = OffsetZ;

            // The scale values are not set here. ScaleTransform3D starts at 1, which matches the
            // Scale default of 1.0.
            this.scaleTransform.CenterX = CenterX;
            this.scaleTransform.CenterY = CenterY;
            this.scaleTransform.CenterZ = CenterZ;

            // The rotation objects are shared with the Update methods. Changing their Angle later
            // updates the transform in place without rebuilding the group.
            this.rotateTransformX.Rotation = this.rotationX;
            this.rotateTransformY.Rotation = this.rotationY;
            this.rotateTransformZ.Rotation = this.rotationZ;

            // A Transform3DGroup applies its children in order. Each point is turned about Z, then
            // Y, then X, then moved by the offset, and scaling comes last. Because scaling follows
            // the translation, the offset is scaled too, about the centre point. With Scale = 2
            // and the centre at the origin, OffsetX = 1 moves the model by 2.
            this.transformGroup = new Transform3DGroup();
            
            this.transformGroup.Children.Add(this.rotateTransformZ);
            this.transformGroup.Children.Add(this.rotateTransformY);
            this.transformGroup.Children.Add(this.rotateTransformX);
            this.transformGroup.Children.Add(this.translateTransform);
            this.transformGroup.Children.Add(this.scaleTransform);

            // Replaces any Transform this visual had before, and that raises OnPropertyChanged for
            // Transform too.
            this.Transform = this.transformGroup;
        }


        /// <summary>
        /// Handles the change of the property RotateX.
        /// </summary>
        private void UpdateRotateX()
        {
            this.rotationX.Angle = RotateX * 180 / Math.PI;
        }


        /// <summary>
        /// Handles the change of the property RotateY.
        /// </summary>
        private void UpdateRotateY()
        {
            this.rotationY.Angle = RotateY * 180 / Math.PI;
        }


        /// <summary>
        /// Handles the change of the property RotateZ.
        /// </summary>
        private void UpdateRotateZ()
        {
            this.rotationZ.Angle = RotateZ * 180 / Math.PI;
        }


        /// <summary>
        /// Handles the change of the property CenterX.
        /// </summary>
        private void UpdateCenterX()
        {
            // All three rotations share one centre, so the model turns about a single point.
            this.rotateTransformX.CenterX = CenterX;
            this.rotateTransformY.CenterX = CenterX;
            this.rotateTransformZ.CenterX = CenterX;
            this.scaleTransform.CenterX = CenterX;
        }


        /// <summary>
        /// Handles the change of the property CenterY.
        /// </summary>
        private void UpdateCenterY()
        {
            this.rotateTransformX.CenterY = CenterY;
            this.rotateTransformY.CenterY = CenterY;
            this.rotateTransformZ.CenterY = CenterY;
            this.scaleTransform.CenterY = CenterY;
        }


        /// <summary>
        /// Handles the change of the property CenterZ.
        /// </summary>
        private void UpdateCenterZ()
        {
            this.rotateTransformX.CenterZ = CenterZ;
            this.rotateTransformY.CenterZ = CenterZ;
            this.rotateTransformZ.CenterZ = CenterZ;
            this.scaleTransform.CenterZ = CenterZ;
        }


        /// <summary>
        /// Handles the change of the property OffsetX.
        /// </summary>
        private void UpdateOffsetX()
        {
            this.translateTransform.OffsetX = OffsetX;
        }


        /// <summary>
        /// Handles the change of the property OffsetY.
        /// </summary>
        private void UpdateOffsetY()
        {
            this.translateTransform.OffsetY = OffsetY;
        }


        /// <summary>
        /// Handles the change of the property OffsetZ.
        /// </summary>
        private void UpdateOffsetZ()
        {
            this.translateTransform.OffsetZ = OffsetZ;
        }


        /// <summary>
        /// Handles the change of the property Scale.
        /// </summary>
        private void UpdateScale()
        {
            this.scaleTransform.ScaleX = Scale;
            this.scaleTransform.ScaleY = Scale;
            this.scaleTransform.ScaleZ = Scale;
            // The scale centre is refreshed here as well. A change to CenterX, CenterY or CenterZ
            // updates the three rotations and the scale centre together.
            this.scaleTransform.CenterX = CenterX;
            this.scaleTransform.CenterY = CenterY;
            this.scaleTransform.CenterZ = CenterZ;
        }

        RotateTransform3D rotateTransformX = new RotateTransform3D();
        RotateTransform3D rotateTransformY = new RotateTransform3D();
        RotateTransform3D rotateTransformZ = new RotateTransform3D();
        AxisAngleRotation3D rotationX = new AxisAngleRotation3D();
        AxisAngleRotation3D rotationY = new AxisAngleRotation3D();
        AxisAngleRotation3D rotationZ = new AxisAngleRotation3D();
        TranslateTransform3D translateTransform = new TranslateTransform3D();
        ScaleTransform3D scaleTransform = new ScaleTransform3D();
        Transform3DGroup transformGroup = new Transform3DGroup();

        #endregion

        #region Methods

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Runs for every dependency property on this visual, including inherited ones such as
            // Transform, and not only the ones declared here. Subscribers therefore see those
            // names as well.
            base.OnPropertyChanged(e);

            // Notify any subscribers.
            NotifyPropertyChanged(e.Property.Name);
        }


        /// <summary>
        /// Triggers a notification event for a property change.
        /// </summary>
        /// <param name="propertyName">The name of property with a changed value.</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local before this check would keep a handler removed on
            // another thread from causing a null call. As written, it is read twice.
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #region Private fields

        private PropertyChangedEventHandler propertyChanged;

        #endregion
    }
}
