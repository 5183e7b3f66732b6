/*
 * Keeps a 3D plate view in step with its 2D counterpart, `Plate2D`, and with a collection of 3D
 * well shapes, `shapes`, whenever a display setting or a well value changes. It also drives camera
 * zoom and the intro animation. Most setters and data methods follow one pattern: outside
 * `BatchMode` they push the value to `Plate2D` and then to `shapes`, re-derive the plate offsets
 * from `MaxValue`/`MinValue`, and rescale `Plate2D` in projection mode. Inside `BatchMode` they
 * only set `IsDirty`. Zooming moves only the camera's Y coordinate through `cameraAnimation`, kept
 * between zero and `ComputeCameraPosition().Y`. `PlayIntroAnimation` and `ResetCameraPosition`
 * derive the same camera distance from the plate size and field of view.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using WPFPlateControl.Enumerations;

namespace PlateControls
{
    internal partial class PlateViewport3D : Viewport3D, INotifyPropertyChanged
    {
        #region PrivateHelperMethods

        /// <summary>
        /// Derives `ControlSize` from the data type, the position shape and `PosOuterSize`. A
        /// numeric plate with circles gets a fixed 4. Every other handled case shrinks 4 by the
        /// outer-size percentage, so `PosOuterSize` 25 gives 4 * 75 / 100 = 3. Data types not
        /// listed leave `ControlSize` unchanged.
        /// </summary>
        private void UpdateControlSize()
        {
            switch (this.PlateControlDataType)
            {
                case PlateControlDataType.Numeric:
                    if (this.PosShape == PlateControlPosShape.Circle)
                        this.ControlSize = 4d;
                    else
                        this.ControlSize = 4d * (100 - this.PosOuterSize) / 100d; break;

                case PlateControlDataType.XYList:
                    this.ControlSize = 4d * (100 - this.PosOuterSize) / 100d; break;

                // For XYZ lists, `DistanceShape` is also pinned to 4 alongside the shrunken
                // control size.
                case PlateControlDataType.XYZList:
                    this.DistanceShape = 4d;
                    this.ControlSize = 4d * (100 - this.PosOuterSize) / 100d;
                    break;
            }
        }
        //----------configure Plate Control---------------
        private void SetPosShape(PlateControlPosShape value)
        {
            // In batch mode the new shape is not applied to either view; only the dirty flag
            // records that an update is pending.
            if (!this.BatchMode)
            {
                this.Plate2D.PosShape = value;
                this.Plate2D.UpdateLayout();
                this.Plate2D.RecalcFontSize();
                this.shapes.PlateShape = value;
                // The XY scale is only readjusted in projection mode, after the new shape has been
                // laid out and its font size recomputed.
                if (this.ProjectionMode) this.Plate2D.AdjustScaleValueXY(false);
                // Runs last because `ControlSize` depends on whether the shape is a circle.
                this.UpdateControlSize();
            }
            else
                this.IsDirty = true;
        }

        /// <summary>
        /// Point mode changes layout and scaling on both views. The 2D plate is laid out and
        /// redrawn first; the 3D shapes then switch uniform scaling, and the offsets are re-derived
        /// before the projection animation starts.
        /// </summary>
        private void SetPointMode(bool value)
        {
            if (!this.BatchMode)
            {
                this.Plate2D.PointMode = value;
                this.Plate2D.UpdateLayout();
                this.Plate2D.RecalcFontSize();
                this.Plate2D.Redraw();

                this.shapes.UseUniformScale = value;
                // The Y offset is set from `MaxValue` and the X offset from `MinValue`, so both
                // follow the current data range after the scale change.
                this.SetPlateOffsetY(this.MaxValue);
                this.SetPlateOffsetX(this.MinValue);
                this.StartProjectionAnimation();
                if (this.ProjectionMode) this.Plate2D.AdjustScaleValueXY(false);
            }
            else
                this.IsDirty = true;
        }

        /// <summary>
        /// Unlike the other setters, this one marks the control dirty in both branches, so even an
        /// immediate update leaves `IsDirty` set.
        /// </summary>
        private void SetPointData(PointDataType value)
        {
            if (!this.BatchMode)
            {
                this.Plate2D.PointData = value;
                if (this.ProjectionMode) this.Plate2D.AdjustScaleValueXY(false);
                this.shapes.DataType = value;
                this.SetPlateOffsetY(this.MaxValue);
                this.SetPlateOffsetX(this.MinValue);
                this.IsDirty = true;
            }
            else
                this.IsDirty = true;
        }

        /// <summary>
        /// Selects which data point is shown.
        /// </summary>
        private void SetPointNum(uint value)
        {
            if (!this.BatchMode)
            {
                // `Plate2D` takes a one-based point number while `shapes` takes the raw index, so
                // an index of 0 becomes `PointNum` 1 on the 2D side and `DataIndex` 0 in 3D.
                this.Plate2D.PointNum = value + 1;
                this.Plate2D.RecalcFontSize();
                this.shapes.DataIndex = value;
                this.StartProjectionAnimation();
                if (this.ProjectionMode) this.Plate2D.AdjustScaleValueXY(false);

                this.IsDirty = true;
            }
            else
                this.IsDirty = true;
        }

        /// <summary>
        /// Switches between relative and absolute chart scaling.
        /// </summary>
        private void SetRelativeCharts(bool value)
        {
            if (!this.BatchMode)
            {
                this.Plate2D.RelativeCharts = value;
                if (this.ProjectionMode)
                {
                    this.Plate2D.AdjustScaleValueXY(false);
                }
                
                // XY and XYZ lists always use a relative gradient in 3D, whatever the value
                // passed, and refresh the angle and camera.
                if (this.IsXYList || this.IsXYZList)
                {
                    this.shapes.UseRelativeGradient = true;
                    this.SetPlateOffsetY(this.MaxValue);
                    this.SetPlateOffsetX(this.MinValue);
                    this.UpdateAnglePosition();
                    this.UpdateCameraPosition();
                }
                else
                {
                    // For other data types in projection mode, the plate state is absolute exactly
                    // when relative charts are turned off. Only the relative case also refreshes
                    // the angle and camera.
                    if (this.ProjectionMode)
                    {
                        if (!value)
                        {
                            this.plateState.IsAbsolute = true;
                        }
                        else
                        {
                            this.plateState.IsAbsolute = false;
                            this.UpdateAnglePosition();
                            this.UpdateCameraPosition();
                        }
                    }
                    this.shapes.UseRelativeGradient = value;
                    this.SetPlateOffsetY(this.MaxValue);
                    this.SetPlateOffsetX(this.MinValue);
                    this.StartProjectionAnimation();
                }
                // The 2D charts are redrawn here only when the 2D view is showing rather than the
                // projection.
                if (!this.ProjectionMode)
                    this.Plate2D.DrawCharts();
            }
            else
            {
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Outer size feeds `UpdateControlSize`, so the 2D plate gets the value before the control
        /// size is recomputed.
        /// </summary>
        private void SetPosOuterSize(int value)
        {
            if (!this.BatchMode)
            {
                this.Plate2D.PosOuterSize = value;
                this.UpdateControlSize();
            }
            else
                this.IsDirty = true;
        }

        #endregion PrivateHelperMethods

        #region PrivateDataMethods
        /// <summary>
        /// Rebuilds the plate labels and cells from scratch: both visual containers are emptied
        /// before column headers, row headers and axis cells are added again.
        /// </summary>
        private void ResetPlate()
        {
            if (!this.BatchMode)
            {
                this.labelVisual.Children.Clear();
                this.plateVisual.Children.Clear();
                this.AddColumnHeaders();
                this.AddRowHeaders();
                this.AddAxisCells();
            }
            else
                this.IsDirty = true;
        }
        /// <summary>
        /// The index is one-based and must lie in 1..`Height`*`Width`, so an 8 by 12 plate accepts
        /// 1 to 96. The check runs before the batch test, so a bad index throws even in batch mode.
        /// </summary>
        internal void SetNumericPoint(uint index, double value)
        {
            if (index < 1 || index > this.Height * this.Width) throw new ArgumentOutOfRangeException(ErrorMessages.GetString(1923));
            if (!this.BatchMode)
            {
                this.Plate2D.SetPointNumeric(index, value);
                // Outside projection mode the 2D charts are redrawn; in projection mode only the
                // XY scale is readjusted.
                if (!this.ProjectionMode) this.Plate2D.DrawCharts();
                if (this.ProjectionMode) this.Plate2D.AdjustScaleValueXY(false);
                this.shapes.SetNumericPoint(index, value);
                this.SetPlateOffsetY(this.MaxValue);
                this.SetPlateOffsetX(this.MinValue);
            }
            else
                this.IsDirty = true;
        }

        /// <summary>
        /// Same one-based range check as the other point setters.
        /// </summary>
        internal void AddPointXY(uint index, double X_value, double Y_value)
        {
            bool flag1;
            if (index < 1 || index > this.Height * this.Width) throw new ArgumentOutOfRangeException(ErrorMessages.GetString(1923));
            if (!this.BatchMode)
            {
                this.Plate2D.AddPointXY(index, X_value, Y_value);
                if (this.ProjectionMode) this.Plate2D.AdjustScaleValueXY(false);
                this.Plate2D.RecalcFontSize();
                this.Plate2D.DrawCharts();
                this.shapes.AddPointXY(index, X_value, Y_value);
                this.SetPlateOffsetY(this.MaxValue);
                this.SetPlateOffsetX(this.MinValue);
                // After the new point is added, the 3D children are reordered by their distance
                // from the camera position under the current transform.
                NearestVisualSorter.ReorderByDistance(this.Camera.Position, this.shapes.Children, this.Transform.Transform);
                if (!this.ProjectionMode) this.Plate2D.DrawCharts();
            }
            else
            {
                // In batch mode the point is still stored in `Plate2D`, with its own batch flag
                // forced on and then restored to its previous value. The 3D shapes are not
                // updated, so only `IsDirty` records that they lag behind.
                flag1 = this.Plate2D.BatchMode;
                this.Plate2D.BatchMode = true;
                this.Plate2D.AddPointXY(index, X_value, Y_value);
                if (this.ProjectionMode) this.Plate2D.AdjustScaleValueXY(false);
                this.Plate2D.BatchMode = flag1;

                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Stores one XYZ value at a row and column of a well. The 2D view gets it before the 3D
        /// shapes, then the offsets are re-derived.
        /// </summary>
        internal void SetPointXYZ(uint index, uint row, uint col, double value)
        {
            if (index < 1 || index > this.Height * this.Width) throw new ArgumentOutOfRangeException(ErrorMessages.GetString(1923));
            if (!this.BatchMode)
            {
                this.Plate2D.SetPointXYZ(index, row, col, value);
                this.Plate2D.RecalcFontSize();
                if (this.ProjectionMode) this.Plate2D.AdjustScaleValueXY(false);
                this.shapes.SetPointXYZ(index, row, col, value);
                this.SetPlateOffsetY(this.MaxValue);
                this.SetPlateOffsetX(this.MinValue);
            }
            else
                this.IsDirty = true;
        }

        /// <summary>
        /// Only the 2D plate holds string values. No index check is made here, and the XY scale is
        /// adjusted with `true` regardless of projection mode.
        /// </summary>
        internal void SetPointString(uint index, string value)
        {
            if (!this.BatchMode)
            {
                this.Plate2D.SetPointString(index, value);
                this.Plate2D.RecalcFontSize();
                this.Plate2D.AdjustScaleValueXY(true);
            }
            else
                this.IsDirty = true;
        }
        #endregion PrivateDataMethods

        #region Events
        /// <summary>
        /// The step starts at `ZoomFactor`/10, and the checks compare against `zoomFactorValue`/10.
        /// A full step is taken only when both `Zoom` and any pending animation target stay at or
        /// above one step after it. Otherwise the step is cut to land exactly on 0: with a step of
        /// 1 and `Zoom` 1.5, delta becomes 1.5 and the target Y becomes 0.
        /// </summary>
        internal void ZoomOut()
        {
            double delta = (this.ZoomFactor / 10d);

            bool bEvaluate;
            if ((Zoom - zoomFactorValue / 10d) >= zoomFactorValue / 10d)
            {
                // When `Zoom` has room, the pending target may still be near the floor. A target
                // of 0.6 with step 1 sets delta to 0.6 so the target reaches 0 rather than going
                // negative.
                if ((cameraAnimation.PositionCameraTo.Y - zoomFactorValue / 10d) < zoomFactorValue / 10d && (cameraAnimation.PositionCameraTo.Y > 0))
                {
                    delta = cameraAnimation.PositionCameraTo.Y;
                    bEvaluate = true;
                }
                else if ((cameraAnimation.PositionCameraTo.Y - zoomFactorValue / 10d) >= zoomFactorValue / 10d)
                    bEvaluate = true;
                else
                    bEvaluate = false;
            }
            else
            {
                if ((Zoom - zoomFactorValue / 10d) < zoomFactorValue / 10d && Zoom > 0)
                {
                    delta = Zoom;
                    bEvaluate = true;
                }
                else
                    bEvaluate = false;
            }

            // A pending target already at or below zero blocks any further zoom out, whichever
            // branch set the flag.
            if (cameraAnimation.PositionCameraTo.Y <= 0)
                bEvaluate = false;

            if (bEvaluate)
            {
                // valid operation here
                this.ClearOriginalCameraPosition();
                // While an animation is running, the new target builds on the pending target's Y
                // rather than on `Zoom`, so repeated calls accumulate. X, Z and the look direction
                // are taken from the current camera.
                if (isAnimating)
                {
                    cameraAnimation.Stop(this);
                    cameraAnimation.PositionCameraTo = new Point3D(Camera.Position.X, cameraAnimation.PositionCameraTo.Y - delta, Camera.Position.Z);
                    cameraAnimation.DirectionCameraTo = new Vector3D(Camera.LookDirection.X, Camera.LookDirection.Y, Camera.LookDirection.Z);
                }
                else
                {
                    cameraAnimation.PositionCameraTo = new Point3D(Camera.Position.X, Zoom - delta, Camera.Position.Z);
                    cameraAnimation.DirectionCameraTo = new Vector3D(Camera.LookDirection.X, Camera.LookDirection.Y, Camera.LookDirection.Z);
                }

                // Every zoom restarts the camera storyboard with `moveDuration` and marks the view
                // as animating.
                cameraAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(moveDuration));
                cameraAnimation.BeginStoryboard();
                cameraAnimation.Begin(this, true);
                isAnimating = true;
            }
        }

        /// <summary>
        /// Mirror of `ZoomOut` with `ComputeCameraPosition().Y` as the ceiling. Near the ceiling
        /// the step is cut to reach it exactly: with ceiling 20, step 1 and a pending target of
        /// 19.4, delta becomes 0.6 and the target lands on 20.
        /// </summary>
        internal void ZoomIn()
        {
            double delta = (this.ZoomFactor / 10d);
            bool bEvaluate;

            if ((Zoom + zoomFactorValue / 10d) < ComputeCameraPosition().Y)
            {
                if ((cameraAnimation.PositionCameraTo.Y + zoomFactorValue / 10d) > ComputeCameraPosition().Y && cameraAnimation.PositionCameraTo.Y < ComputeCameraPosition().Y)
                {
                    delta = ComputeCameraPosition().Y - cameraAnimation.PositionCameraTo.Y;
                    bEvaluate = true;
                }
                else if ((cameraAnimation.PositionCameraTo.Y + zoomFactorValue / 10d) <= ComputeCameraPosition().Y)
                    bEvaluate = true;
                else
                    bEvaluate = false;
            }
            else
            {
                if ((Zoom + zoomFactorValue / 10d) > ComputeCameraPosition().Y && Zoom < ComputeCameraPosition().Y)
                {
                    delta = ComputeCameraPosition().Y - Zoom;
                    bEvaluate = true;
                }
                else
                    bEvaluate = false;
            }

            // A pending target at or above the ceiling blocks any further zoom in.
            if (cameraAnimation.PositionCameraTo.Y >= ComputeCameraPosition().Y)
                bEvaluate = false;

            if (bEvaluate)
            {
                // valid operation here
                this.ClearOriginalCameraPosition();
                if (isAnimating)
                {
                    cameraAnimation.Stop(this);
                    cameraAnimation.PositionCameraTo = new Point3D(Camera.Position.X, cameraAnimation.PositionCameraTo.Y + delta, Camera.Position.Z);
                    cameraAnimation.DirectionCameraTo = new Vector3D(Camera.LookDirection.X, Camera.LookDirection.Y, Camera.LookDirection.Z);
                }
                else
                {
                    cameraAnimation.PositionCameraTo = new Point3D(Camera.Position.X, Zoom + delta, Camera.Position.Z);
                    cameraAnimation.DirectionCameraTo = new Vector3D(Camera.LookDirection.X, Camera.LookDirection.Y, Camera.LookDirection.Z);
                }
                cameraAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(moveDuration));
                cameraAnimation.BeginStoryboard();
                cameraAnimation.Begin(this, true);
                isAnimating = true;
            }
        }

        /// <summary>
        /// Rebuilds the projection animation from the current 3D children; outside projection mode
        /// nothing happens.
        /// </summary>
        private void RefreshAnimations()
        {
            int i;
            ModelVisual3D _ModelVisual3D;

            if (this.ProjectionMode)
            {
                // A running animation is stopped first. `InvalidOperationException` from the state
                // query or the stop is swallowed, so the rebuild goes ahead.
                try
                {
                    if (ClockState.Active == renderState.GetCurrentState(this))
                        renderState.Stop(this);
                }
                catch (InvalidOperationException) { }

                renderState.Children.Clear();
                // The duration is first set to `columnOffset`, but each matched child overwrites
                // it with `formatter.StepDuration` before its step is appended.
                renderState.OneDuration = columnOffset;

                for (i = 0; i < shapes.Children.Count; i++)
                {
                    _ModelVisual3D = (ModelVisual3D)shapes.Children[i];
                    // Children are matched by runtime type name against message-table strings. Any
                    // child that matches none of the three names gets no animation step.
                    if (_ModelVisual3D.GetType().Name == ErrorMessages.GetString(1866))
                    {
                        PlateMarker3D _ControlModel = (PlateMarker3D)_ModelVisual3D;
                        renderState.OneDuration = formatter.StepDuration;
                        // Marker heights animate from their current height to `Inset` times
                        // `Thickness`.
                        renderState.DoubleFrom = _ControlModel.Height;
                        renderState.DoubleTo = _ControlModel.Inset * _ControlModel.Thickness;
                        renderState.AppendAnimationStep(_ControlModel);
                    }
                    else if (_ModelVisual3D.GetType().Name == ErrorMessages.GetString(1891))
                    {
                        PlateVisual TB3D = (PlateVisual)_ModelVisual3D;
                        renderState.OneDuration = formatter.StepDuration;
                        renderState.DoubleFrom = TB3D.Height2;
                        renderState.DoubleTo = 1;
                        renderState.AngleYFrom = 0;
                        // Visuals scale from `Height2` to 1 while rotating about Y from 0 to the
                        // plate's Y rotation, converted from radians to degrees and negated.
                        renderState.AngleYTo = -this.Transform.RotateY / Math.PI * 180;
                        renderState.AppendAnimationStep(TB3D);
                    }
                    else if (_ModelVisual3D.GetType().Name == ErrorMessages.GetString(1906))
                    {
                        PlateShape3D RE3D = (PlateShape3D)_ModelVisual3D;
                        renderState.OneDuration = formatter.StepDuration;
                        // Shapes animate their stack factor back to 1.
                        renderState.DoubleFrom = RE3D.StackFactor;
                        renderState.DoubleTo = 1;
                        renderState.AppendAnimationStep(RE3D);
                    }
                }

                renderState.Begin(this, true);
            }
        }

        /// <summary>
        /// Animates the plate from a -45 degree tilt to flat while the camera moves to a point
        /// above the plate centre.
        /// </summary>
        internal void PlayIntroAnimation()
        {
            this.ApplyProjectionLayout();
            layoutModel.Duration = new Duration(TimeSpan.FromMilliseconds(columnOffset));
            cameraAnimation.Duration = layoutModel.Duration;
            layoutModel.FromPhi = -Math.PI / 4;
            layoutModel.ToPhi = 0.0;
            double maxD;
            // The distance puts half the larger plate dimension at the edge of half the field of
            // view, plus 2. For width 12, length 8 and a 45 degree field of view: 6 / tan(22.5°) ≈
            // 14.49, plus 2 gives 16.49.
            if (PlateWidth > PlateLength)
                maxD = PlateWidth / 2 / Math.Tan(Camera.FieldOfView / 2 * Math.PI / 180) + 2;
            else 
                maxD = PlateLength / 2 / Math.Tan(Camera.FieldOfView / 2 * Math.PI / 180) + 2;

            // Subtracting the sine of -45 degrees adds about 0.707 times half the length. In the
            // example that is 4 * 0.707 ≈ 2.83, giving about 19.32.
            maxD -= (PlateLength / 2) * Math.Sin(-Math.PI / 4);
            // In projection mode the distance also grows by the tallest shape, and the layout
            // starts shifted by half that height times cos 45°.
            if (this.ProjectionMode)
            {
                maxD += MaxShapeHeight;
                layoutModel.FromTransY = MaxShapeHeight / 2 * Math.Cos(-Math.PI / 4);
            }
            else
                layoutModel.FromTransY = 0;
            // The small 0.01 offset in Z and in the look direction keeps the camera from looking
            // straight down the Y axis.
            cameraAnimation.PositionCameraTo = new Point3D(PlateWidth / 2, maxD, PlateLength / 2 + 0.01);
            cameraAnimation.DirectionCameraTo = new Vector3D(0, -maxD, -0.01);

            layoutModel.BeginStoryboard();
            cameraAnimation.BeginStoryboard();
            layoutModel.Begin(this, true);
            cameraAnimation.Begin(this, true);

            // The camera's original position is recorded with the same duration as the intro
            // animation.
            this.CreateOriginalCameraPosition(cameraAnimation.Duration, 0);
            // In projection mode, list data switches to relative state only when relative charts
            // are on; other data types always do.
            if (this.ProjectionMode)
            {
                if (this.PlateControlDataType == PlateControlDataType.XYList ||
                    this.PlateControlDataType == PlateControlDataType.XYZList)
                {
                    if (this.RelativeCharts)
                        this.plateState.IsAbsolute = false;
                }
                else
                    this.plateState.IsAbsolute = false;
            }
        }

        /// <summary>
        /// Applies the same camera distance as the intro animation, but immediately and without
        /// animation. The plate is tilted to -45 degrees with X offset cleared, and the Z offset
        /// matches the intro's starting translation.
        /// </summary>
        private void ResetCameraPosition()
        {
            this.Transform.RotateX = -Math.PI / 4;
            this.Transform.OffsetX = 0.0;
            double maxD;
            if (PlateWidth > PlateLength)
                maxD = PlateWidth / 2 / Math.Tan(Camera.FieldOfView / 2 * Math.PI / 180) + 2;
            else 
                maxD = PlateLength / 2 / Math.Tan(Camera.FieldOfView / 2 * Math.PI / 180) + 2;

            maxD -= (PlateLength / 2) * Math.Sin(-Math.PI / 4);
            if (this.ProjectionMode)
            {
                maxD += MaxShapeHeight;
                this.Transform.OffsetZ = MaxShapeHeight / 2 * Math.Cos(-Math.PI / 4);
            }
            else
            {
                this.Transform.OffsetZ = 0;
            }

            this.Camera.Position = new Point3D(PlateWidth / 2, maxD, PlateLength / 2 + 0.01);
            this.Camera.LookDirection = new Vector3D(0.0, -maxD, -0.01);
        }
        #endregion Events
    }
}
