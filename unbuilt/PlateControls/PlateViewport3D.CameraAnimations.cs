/*
 * Moves a plate view between a raised 3D projection and a flat top-down overview, and aims the
 * camera at the whole plate or at one cell. The animated paths load target values into the shared
 * renderState, layoutModel and cameraAnimation objects, stop any active run, and begin them
 * against this viewport. PositionCameraOverview, FlattenShapes and RaiseShapes set the same
 * properties at once, without animation. ProjectionMode and isRepositioning are the shared flags:
 * the overview paths set isRepositioning, the cell paths clear it, and ApplyProjectionLayout reads
 * it to decide whether to play the intro animation.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace PlateControls
{
	internal partial class PlateViewport3D : Viewport3D, INotifyPropertyChanged {
		/// <summary>
		/// Animates each recognised shape's height, and the generic kind's Y angle, down to zero,
		/// but only in projection mode; otherwise it does nothing. ProjectionMode is cleared first,
		/// so a second call made while the animation runs does nothing.
		/// </summary>
		internal void AnimateShapesToFlat() {
			if (ProjectionMode) {
				ProjectionMode = false;
				// Any active render animation is stopped before its timeline list is cleared and
				// rebuilt.
				try {
					if (this.renderState.GetCurrentState(this) == ClockState.Active)
						this.renderState.Stop(this);
				}
				catch (InvalidOperationException) { }
				if (this.renderState.GetCurrentState(this) == ClockState.Active)
					this.renderState.Stop(this);
				this.renderState.Children.Clear();
				// The render duration comes from columnOffset, the same field that
				// AnimateCameraToOverview turns into milliseconds for the camera move.
				this.renderState.OneDuration = columnOffset;

				ModelVisual3D modelVisual3D;
				PlateMarker3D shape3DCylinder;
				PlateVisual shape3DGenericCylinder;
				PlateShape3D shape3DRectangularCuboid;

				for (int index=0; index < this.shapes.Children.Count; index++) {
					modelVisual3D = (ModelVisual3D)this.shapes.Children[index];

					// Dispatch is on the exact runtime type name. Only these three names match; a
					// child of any other type, including a subclass with a different name, gets no
					// timeline.
					if (modelVisual3D.GetType().Name == "Shape3DCylinder") {
						shape3DCylinder = (PlateMarker3D)modelVisual3D;
						// DoubleFrom and DoubleTo are shared fields. They are reassigned for each
						// shape just before AddTimelines, so each shape starts from its own
						// current height, stack factor or angle.
						this.renderState.DoubleFrom = shape3DCylinder.Height;
						this.renderState.DoubleTo = 0;
						this.renderState.AddTimelines(shape3DCylinder);
					} else if (modelVisual3D.GetType().Name == "Shape3DGenericCylinder") {
						shape3DGenericCylinder = (PlateVisual)modelVisual3D;
						this.renderState.DoubleFrom = shape3DGenericCylinder.Height2;
						this.renderState.DoubleTo = 0;
						this.renderState.AngleYFrom = shape3DGenericCylinder.AngleY;
						this.renderState.AngleYTo = 0;
						this.renderState.AddTimelines(shape3DGenericCylinder);
					} else if (modelVisual3D.GetType().Name == "Shape3DRectangularCuboid") {
						shape3DRectangularCuboid = (PlateShape3D)modelVisual3D;
						this.renderState.DoubleFrom = shape3DRectangularCuboid.StackFactor;
						this.renderState.DoubleTo = 0;
						this.renderState.AddTimelines(shape3DRectangularCuboid);
					}
				}

				this.plateState.IsHidden = true;
				// HoldEnd keeps the shapes at zero after the animation completes instead of
				// letting them revert to their previous values.
				this.renderState.FillBehavior = FillBehavior.HoldEnd;
				this.renderState.Begin(this, true);
				// After the animation starts, the shape collection is passed with the camera
				// position and the current transform to NearestVisualSorter.ReorderByDistance.
				NearestVisualSorter.ReorderByDistance(this.Camera.Position, this.shapes.Children, this.Transform.Transform);
			}
		}
		/// <summary>
		/// Enters projection mode only when the view is not already in it: it sorts the shapes,
		/// hides the flat 2D plate, resets the render timelines and refreshes the animations. The
		/// intro plays only if an overview call left isRepositioning set; the flag is then cleared,
		/// so the intro plays once per overview.
		/// </summary>
		internal void ApplyProjectionLayout() {
			if (!this.ProjectionMode) {
				NearestVisualSorter.ReorderByDistance(this.Camera.Position, this.shapes.Children, this.Transform.Transform);
				this.Plate2D.SetVisible(false);
				this.renderState.Children.Clear();
				this.renderState.OneDuration = columnOffset;
				this.ProjectionMode = true;
				if (this.isRepositioning)
					this.PlayIntroAnimation();
				this.isRepositioning = false;
				this.RefreshAnimations();
				// For XYList and XYZList data the plate state is unhidden only when RelativeCharts
				// is on; for every other data type it is always unhidden.
				if (this.ProjectionMode) {
					if (this.PlateControlDataType == WPFPlateControl.Enumerations.PlateControlDataType.XYList || this.PlateControlDataType == WPFPlateControl.Enumerations.PlateControlDataType.XYZList) {
						if (this.RelativeCharts)
							this.plateState.IsHidden = false;
					}
					else
						this.plateState.IsHidden = false;
				}
			}
		}
		/// <summary>
		/// Flattens the shapes, then animates the layout transform back to no rotation or offset
		/// and moves the camera above the plate's centre. Both animations share one duration of
		/// columnOffset milliseconds. isRepositioning is set so that the next ApplyProjectionLayout
		/// plays the intro.
		/// </summary>
		internal void AnimateCameraToOverview() {
			this.AnimateShapesToFlat();
			try {
				if (this.cameraAnimation.GetCurrentState(this) == ClockState.Active) {
					this.cameraAnimation.Stop(this);
				}
				if (this.layoutModel.GetCurrentState(this) == ClockState.Active)
					this.layoutModel.Stop(this);
			}
			catch (InvalidOperationException) { }

			this.isRepositioning = true;
			this.layoutModel.Duration = new Duration(TimeSpan.FromMilliseconds((double)this.columnOffset));
			this.cameraAnimation.Duration = this.layoutModel.Duration;
			this.layoutModel.RotateXTo = 0;
			this.layoutModel.OffsetXTo = 0;

			double distanceCamera;
			// The camera height is the distance at which half the longer plate side fills half the
			// field of view, plus 2; without headers, the header band is subtracted first. A 12 by
			// 8 plate with headers and a 45 degree field of view gives 6 / tan(22.5°) ≈ 14.49, so
			// 16.49.
			if (this.PlateWidth > this.PlateLength)
				if(this.DisplayHeaders)
					distanceCamera = (this.PlateWidth / 2.0) / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 2.0;
				else
					distanceCamera = ((this.PlateWidth - this.headerSize) / 2.0) / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 2.0;
			else
				if(this.DisplayHeaders)
					distanceCamera = (this.PlateLength / 2.0) / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 2.0;
				else
					distanceCamera = ((this.PlateLength - this.headerSize) / 2.0) / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 2.0;

			// The estimate is raised in steps of 0.5 until CanFitInView accepts it.
			while (!this.CanFitInView(distanceCamera))
				distanceCamera += 0.5;

			// With headers the camera is centred over the whole plate. Without headers it is
			// centred over the area past the header band: headerSize plus half of the remaining
			// width and length.
			if (DisplayHeaders)
				this.cameraAnimation.PositionCameraTo = new Point3D(this.PlateWidth / 2.0, distanceCamera, this.PlateLength / 2.0 + 0.01);
			else
				this.cameraAnimation.PositionCameraTo = new Point3D(this.headerSize + (this.PlateWidth - this.headerSize) / 2.0, distanceCamera, this.headerSize + (this.PlateLength - this.headerSize) / 2.0 + 0.01);

			// The look direction points down, with a -0.01 z component that matches the 0.01 z
			// shift of the position, so the view is never exactly vertical.
			this.cameraAnimation.DirectionCameraTo = new Vector3D(0, -distanceCamera, -0.01);
			this.layoutModel.OffsetZTo = 0;
			this.layoutModel.BuildAnimations();
			this.cameraAnimation.SetAnimationValues();

			// Here the layout animation begins before the camera animation. Both begin on this
			// element, the same object that is passed to GetCurrentState and Stop above.
			this.layoutModel.Begin(this, true);
			this.cameraAnimation.Begin(this, true);
		}
		/// <summary>
		/// Targets the same view as AnimateCameraToOverview but applies it at once: FlattenShapes
		/// zeroes the shapes, and the transform and camera are set directly rather than animated.
		/// </summary>
		internal void PositionCameraOverview() {
			this.FlattenShapes();
			this.Plate2D.SetVisible(true);
			this.plateState.IsHidden = true;
			this.isRepositioning = true;
			this.Transform.RotateX = 0;
			this.Transform.OffsetX = 0;
			this.Transform.OffsetZ = 0;
			double distanceCamera;

			if (this.PlateWidth > this.PlateLength)
				if(this.DisplayHeaders)
					distanceCamera = (this.PlateWidth / 2.0) / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 2.0;
				else
					distanceCamera = ((this.PlateWidth - this.headerSize) / 2.0) / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 2.0;
			else
				if(this.DisplayHeaders)
					distanceCamera = (this.PlateLength / 2.0) / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 2.0;
				else
					distanceCamera = ((this.PlateLength - this.headerSize) / 2.0) / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 2.0;

			while (!this.CanFitInView(distanceCamera))
				distanceCamera += 0.5;

			if (DisplayHeaders)
				this.Camera.Position = new Point3D(this.PlateWidth / 2.0, distanceCamera, this.PlateLength / 2.0 + 0.01);
			else
				this.Camera.Position = new Point3D(this.headerSize + (this.PlateWidth - this.headerSize) / 2.0, distanceCamera, this.headerSize + (this.PlateLength - this.headerSize) / 2.0 + 0.01);
			// LookDirection gives only a direction, so its length of 10 sets no distance; it
			// points almost straight down.
			this.Camera.LookDirection = new Vector3D(0, -10, -0.01);
		}
		/// <summary>
		/// Zooms toward one cell. The camera height is chosen so that a width of distanceShape
		/// fills the field of view, and the layout X and Z offsets are animated to the cell centre
		/// from GetShapeCenter. Index 0 animates to no offset; any other index outside 1 to
		/// columnCount × rowCount starts no animation.
		/// </summary>
		internal void AnimateCameraToCell(int cellIndex) {
			this.isRepositioning = false;
			this.AnimateShapesToFlat();

			double distanceCamera, distanceShape;
			Point3D transformCCoordinate;

			try {
				if (this.cameraAnimation.GetCurrentState(this) == ClockState.Active)
					this.cameraAnimation.Stop(this);
				if (this.layoutModel.GetCurrentState(this) == ClockState.Active)
					this.layoutModel.Stop(this);
			}
			catch (InvalidOperationException) { }

			transformCCoordinate = this.GetShapeCenter(cellIndex);
			// The view width is DistanceShape scaled by ActualWidth over defaultDelay, and it is
			// the same in both branches. Halving it and dividing by the tangent of half the field
			// of view gives the height at which that width just fits.
			if (this.DisplayHeaders)
				distanceShape = this.DistanceShape * this.ActualWidth / this.defaultDelay;
			else
				distanceShape = this.DistanceShape * this.ActualWidth / this.defaultDelay;
			distanceCamera = distanceShape / 2.0 / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0);
			if (this.DisplayHeaders)
				this.cameraAnimation.PositionCameraTo = new Point3D(this.PlateWidth / 2.0, distanceCamera, this.PlateLength / 2.0 + 0.01);
			else
				this.cameraAnimation.PositionCameraTo = new Point3D(this.PlateWidth / 2.0, distanceCamera, this.PlateLength / 2.0 + 0.01);
			this.cameraAnimation.DirectionCameraTo = new Vector3D(0, -distanceCamera, -0.01);
			this.layoutModel.Duration = new Duration(TimeSpan.FromMilliseconds((double)this.moveDuration));
			this.cameraAnimation.Duration = this.layoutModel.Duration;
			// Unlike the overview path, this one begins the camera animation before the layout
			// animation.
			if (cellIndex <= this.columnCount * this.rowCount && cellIndex > 0) {
				this.layoutModel.RotateXTo = 0;
				this.layoutModel.OffsetXTo = 0 + transformCCoordinate.X;
				this.layoutModel.OffsetZTo = 0 + transformCCoordinate.Z;
				this.layoutModel.BuildAnimations();
				this.cameraAnimation.SetAnimationValues();

				this.cameraAnimation.Begin(this, true);
				this.layoutModel.Begin(this, true);
			}
			else if (cellIndex == 0) {
				this.layoutModel.RotateXTo = 0;
				this.layoutModel.OffsetXTo = 0;
				this.layoutModel.OffsetZTo = 0;
				this.layoutModel.BuildAnimations();
				this.cameraAnimation.SetAnimationValues();

				this.cameraAnimation.Begin(this, true);
				this.layoutModel.Begin(this, true);
			}
		}
		/// <summary>
		/// Works like AnimateCameraToCell but sets the camera differently: its height starts at 1
		/// and rises in steps of 0.1 until CanFitShapeAtDistance accepts it, while the downward
		/// length of the look direction comes from lateralDistance. The bounds check has no lower
		/// limit, so 0 and negative indices also animate.
		/// </summary>
		internal void AnimateCameraSweep(int cellIndex) {
			this.isRepositioning = false;
			this.AnimateShapesToFlat();

			double distanceCamera, lateralDistance;
			Point3D transformCCoordinate;

			try {
				if (this.cameraAnimation.GetCurrentState(this) == ClockState.Active) {
					this.cameraAnimation.Stop(this);
				}

				if (this.layoutModel.GetCurrentState(this) == ClockState.Active)
					this.layoutModel.Stop(this);
			}
			catch (InvalidOperationException) { }

			transformCCoordinate = this.GetShapeCenter(cellIndex);

			distanceCamera = 1;
			if (this.PlateWidth > this.PlateLength)
				lateralDistance = this.PlateWidth / 2.0 / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 4.0;
			else
				lateralDistance = this.PlateLength / 2.0 / Math.Tan(this.Camera.FieldOfView / 2.0 * Math.PI / 180.0) + 4.0;
			// The plate-fit distance (half the longer side over the tangent of half the field of
			// view, plus 4) is reduced by half the plate length times sin(AngleYZ), with AngleYZ
			// used as radians.
			lateralDistance = lateralDistance - (this.PlateLength / 2.0 * Math.Sin(this.AngleYZ));

			while (!this.CanFitShapeAtDistance(distanceCamera))
				distanceCamera += 0.1;

			this.cameraAnimation.PositionCameraTo = new Point3D(this.PlateWidth / 2.0, distanceCamera, this.PlateLength / 2.0 + 0.01);
			this.cameraAnimation.DirectionCameraTo = new Vector3D(0, -lateralDistance, -0.01);
			if (cellIndex <= this.columnCount * this.rowCount) {
				this.layoutModel.Duration = new Duration(TimeSpan.FromMilliseconds((double)this.moveDuration));
				this.cameraAnimation.Duration = this.layoutModel.Duration;
				this.layoutModel.RotateXTo = 0;
				this.layoutModel.OffsetXTo = 0 + transformCCoordinate.X;
				this.layoutModel.OffsetZTo = 0 + transformCCoordinate.Z;
				this.layoutModel.BuildAnimations();
				// Here the layout animation begins before cameraAnimation.SetAnimationValues is
				// called.
				this.layoutModel.Begin(this, true);
				this.cameraAnimation.SetAnimationValues();

				this.cameraAnimation.Begin(this, true);
			}
		}
		/// <summary>
		/// Non-animated counterpart of AnimateShapesToFlat. It leaves projection mode, resets the
		/// camera, shows the 2D plate and hides the plate state, then zeroes each recognised shape
		/// directly. Unlike the animated path, it runs whatever the value of ProjectionMode.
		/// </summary>
		private void FlattenShapes() {
			this.ProjectionMode = false;
			this.ResetCameraPosition();
			this.plateState.IsHidden = true;
			this.Plate2D.SetVisible(true);

			ModelVisual3D planeShape;
			PlateMarker3D shape3DCylinder;
			PlateVisual shape3DGenericCylinder;
			PlateShape3D shape3DRectangularCuboid;

			for (int index=0; index < this.shapes.Children.Count; index++) {
				planeShape = (ModelVisual3D)this.shapes.Children[index];

				if (planeShape.GetType().Name == "Shape3DCylinder") {
					shape3DCylinder = (PlateMarker3D)planeShape;
					shape3DCylinder.Height = 0;
				} else if (planeShape.GetType().Name == "Shape3DGenericCylinder") {
					shape3DGenericCylinder = (PlateVisual)planeShape;
					shape3DGenericCylinder.Height2 = 0;
					shape3DGenericCylinder.AngleY = 0;
				} else if (planeShape.GetType().Name == "Shape3DRectangularCuboid") {
					shape3DRectangularCuboid = (PlateShape3D)planeShape;
					shape3DRectangularCuboid.StackFactor = 0;
				}
			}
		}
		/// <summary>
		/// Inverse of FlattenShapes: enters projection mode and sets each recognised shape to full
		/// height 1.0 at once.
		/// </summary>
		private void RaiseShapes() {
			this.ProjectionMode = true;
			this.plateState.IsHidden = false;
			this.Plate2D.SetVisible(false);

			ModelVisual3D planeShape;
			PlateMarker3D shape3DCylinder;
			PlateVisual shape3DGenericCylinder;
			PlateShape3D shape3DRectangularCuboid;

			for (int index=0; index < this.shapes.Children.Count; index++) {
				planeShape = (ModelVisual3D)this.shapes.Children[index];

				if (planeShape.GetType().Name == "Shape3DCylinder") {
					shape3DCylinder = (PlateMarker3D)planeShape;
					shape3DCylinder.Height = 1.0;
				} else if (planeShape.GetType().Name == "Shape3DGenericCylinder") {
					shape3DGenericCylinder = (PlateVisual)planeShape;
					shape3DGenericCylinder.Height2 = 1.0;
					// RotateY is in radians; it is converted to degrees and negated, so a rotation
					// of π/6 gives AngleY = -30.
					shape3DGenericCylinder.AngleY = -this.Transform.RotateY / Math.PI * 180.0;
				} else if (planeShape.GetType().Name == "Shape3DRectangularCuboid") {
					shape3DRectangularCuboid = (PlateShape3D)planeShape;
					shape3DRectangularCuboid.StackFactor = 1.0;
				}
			}
		}
		/// <summary>
		/// Maps a 1-based, row-major cell index to the centre offset used by the cell animations,
		/// with Y set to half of MaxShapeHeight. columnCount must be nonzero, because DivRem throws
		/// DivideByZeroException otherwise.
		/// </summary>
		private Point3D GetShapeCenter(int shapeIndex) {
			int rowNumber, columnNumber;
			double columnValue = 0;
			double rowValue = 0;
			int qi;

			// A zero remainder means the last column of a row: with 12 columns, index 13 gives
			// column 1, row 2, and index 24 gives column 12, row 2. rowNumber first holds the
			// remainder and is then overwritten with the row.
			qi = Math.DivRem(shapeIndex, this.columnCount, out rowNumber);
			if (rowNumber == 0)
				columnNumber = this.columnCount;
			else 
				columnNumber = rowNumber;
			if (rowNumber == 0)
				rowNumber = shapeIndex / this.columnCount;
			else 
				rowNumber = shapeIndex / this.columnCount + 1;

			// As the base offset, even counts use half a spacing and odd counts a full spacing,
			// each less half the header size.
			if (Math.IEEERemainder((double)this.columnCount, 2) == 0)
				columnValue = this.shapes.DistanceShape / 2 - this.headerSize / 2;
			else
				columnValue = this.shapes.DistanceShape - this.headerSize / 2;
			if (Math.IEEERemainder((double)this.rowCount, 2) == 0)
				rowValue = this.shapes.DistanceShape / 2 - this.headerSize / 2;
			else
				rowValue = this.shapes.DistanceShape - this.headerSize / 2;
			// columnCount / 2 is integer division. With 12 columns, spacing 1 and headerSize 0.5,
			// column 1 gives (6 - 1) × 1 + 0.5 - 0.25 = 5.25, and column 12 gives -5.75.
			double eje = (this.columnCount / 2 - columnNumber) * this.shapes.DistanceShape + columnValue;
			double ej = (this.rowCount / 2 - rowNumber) * this.shapes.DistanceShape + rowValue;
			return new Point3D(eje, this.MaxShapeHeight / 2, ej);
		}
	}

}
