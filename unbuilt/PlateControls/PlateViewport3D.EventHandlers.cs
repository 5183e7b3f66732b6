/*
 * Turns mouse, keyboard and property-change events on the 3D plate viewport into camera rotation,
 * panning, zoom, plate mouse events and hover tooltips. Mouse moves go through OnMouseMove, which
 * limits hover hit tests with dragWatch, then ContinueHitTest, which picks activeModel and starts
 * the hover timer. timer_Tick later shows or hides that model's tooltip, using dragState,
 * isShapeDragging and showPlateFrame. Camera drags write angles and offsets into Transform.
 * PlateControlBox3D_PropertyChanged reads those values back into AngleXZ, AngleYZ and dragOrigin,
 * then updates the camera, the key light and the order of shapes by distance.
 */
namespace PlateControls
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using System.Windows.Threading;

    using WPFPlateControl.Control3D;
    using WPFPlateControl.Enumerations;
    using WPFPlateControl.MouseEvents;

    using Point = System.Windows.Point;

    #endregion

    /// <summary>
    ///     Main class that is visual model for whole 3d representation of the plate control.
    /// </summary>
    internal partial class PlateViewport3D : Viewport3D, INotifyPropertyChanged
    {
        /// <summary>
        ///     Hit test method to identify any shape under mouse cursor
        /// </summary>
        private void ContinueHitTest()
        {
            // Starting dragWatch here lets OnMouseMove measure the 50 ms gap from this test to the
            // next one.
            dragWatch.Start();

            // The hover test uses the position stored by the mouse handlers, not the current event
            // position.
            HitTestResult result = VisualTreeHelper.HitTest(this, lastMousePosition);

            if (result == null)
            {
                // When nothing is hit, activeModel and any tooltip on it are left as they are.
                return;
            }

            if (result.VisualHit is PlateMarker3D)
            {
                if (result.VisualHit != activeModel)
                {
                    PlateMarker3D marker = (PlateMarker3D)result.VisualHit;

                    // A marker and a numeric shape that share an Id count as one item, so moving
                    // between them keeps the current tooltip and does not restart the hover timer.
                    if (activeModel is NumericShape3D)
                    {
                        NumericShape3D numericShape = (NumericShape3D)activeModel;

                        if (marker.Id != numericShape.Id)
                        {
                            numericShape.ShowTooltip = false;
                            activeModel = (ModelVisualBase)result.VisualHit;
                            StartHoverTimer();
                        }
                    }
                    else
                    {
                        // In this file activeModel is only given a marker, a numeric shape or
                        // null, so anything that is not a numeric shape is treated as a marker
                        // here.
                        if (activeModel != null)
                        {
                            ((PlateMarker3D)activeModel).ShowTooltip = false;
                        }

                        activeModel = (ModelVisualBase)result.VisualHit;
                        StartHoverTimer();
                    }
                }
            }
            else if (result.VisualHit is NumericShape3D)
            {
                if (result.VisualHit != activeModel)
                {
                    NumericShape3D numericShape = (NumericShape3D)result.VisualHit;

                    if (activeModel is PlateMarker3D)
                    {
                        PlateMarker3D marker = (PlateMarker3D)activeModel;

                        if (marker.Id != numericShape.Id)
                        {
                            marker.ShowTooltip = false;
                            activeModel = (ModelVisualBase)result.VisualHit;
                            StartHoverTimer();
                        }
                    }
                    else
                    {
                        if (activeModel != null)
                        {
                            ((NumericShape3D)activeModel).ShowTooltip = false;
                        }

                        activeModel = (ModelVisualBase)result.VisualHit;
                        StartHoverTimer();
                    }

                    // A numeric-shape hover that switches models reaches StartHoverTimer twice,
                    // once in its branch and once here.
                    StartHoverTimer();
                }
            }
            else
            {
                // Any other visual under the cursor hides the current tooltip and clears
                // activeModel, so the next hover starts fresh.
                if (activeModel != null)
                {
                    if (activeModel is PlateMarker3D)
                    {
                        ((PlateMarker3D)activeModel).ShowTooltip = false;
                    }
                    else if (activeModel is NumericShape3D)
                    {
                        ((NumericShape3D)activeModel).ShowTooltip = false;
                    }

                    activeModel = null;
                }
            }
        }

        /// <summary>
        /// Hit test callback
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <returns>
        /// The System.Windows.Media.HitTestResultBehavior.
        /// </returns>
        private HitTestResultBehavior MyHitTestResult(HitTestResult result)
        {
            // Did we hit a plate shape?
            if (result.VisualHit is PlateShape)
            {
                // A plate shape ends the walk only while a drag is in progress; the shape is kept
                // in hitTarget, and clearing isDragging stops a second target from being recorded.
                if (isDragging)
                {
                    hitTarget = result.VisualHit;
                    isDragging = false;

                    // Exit call back. No need to do more hit testing since we found what we want.
                    return HitTestResultBehavior.Stop;
                }
            }
            else if (result.VisualHit is PlateShape3D)
            {
                // Set flag to false so that we don't do any more hit testing.
                isDragging = false;

                // return stop
                return HitTestResultBehavior.Stop;
            }

            // Visuals of any other type let hit testing move on to the next visual behind them.
            return HitTestResultBehavior.Continue;
        }

        #region General events, independent from derived types

        /// <summary>
        /// Event listener on every new shape that added to viewport3d children collection
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void PlateControlBox_NewShapeAppeared(object sender, EventArgs e)
        {
            // The sender must be a Shape3D; any other sender makes this cast throw.
            uint id = ((Shape3D)sender).Id;

            // Names are registered for every data type except Textual.
            if (PlateControlDataType != PlateControlDataType.Textual)
            {
                RegisterChildName(sender);
            }

            PlateMarker3D markerModel = sender as PlateMarker3D;

            if (markerModel != null)
            {
                // Markers and other shapes both end in SetHeaderText(id); the marker branch only
                // returns earlier.
                SetHeaderText(id);
                return;
            }

            SetHeaderText(id);
        }

        /// <summary>
        /// The value of particular shape has changed
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void PlateControlBox_ChangeShapeValue(object sender, PlateValueEventArgs e)
        {
            // Passes the event's id, value and hover text on to the header text.
            SetHeaderText(e.Id, e.Value, e.HoverText);
        }

        /// <summary>
        /// Timer that refresh material of pointed control for some period and redraw it again
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // dragState counts down by one on each tick, and the tooltip is hidden when it reaches
            // exactly zero.
            dragState--;

            // When a shape drag is pending and the mouse has not left, one tick shows the tooltip
            // and clears the flag, so later ticks fall through to the hide-and-stop branch.
            if (isShapeDragging && !showPlateFrame)
            {
                if (activeModel != null)
                {
                    if (activeModel is PlateMarker3D)
                    {
                        ((PlateMarker3D)activeModel).ShowTooltip = true;
                    }
                    else if (activeModel is NumericShape3D)
                    {
                        ((NumericShape3D)activeModel).ShowTooltip = true;
                    }
                }

                isShapeDragging = false;
            }
            else if (dragState == 0 || showPlateFrame)
            {
                // After the mouse leaves (showPlateFrame) or the countdown ends, the tooltip is
                // hidden.
                if (activeModel != null)
                {
                    if (activeModel is PlateMarker3D)
                    {
                        ((PlateMarker3D)activeModel).ShowTooltip = false;
                    }
                    else if (activeModel is NumericShape3D)
                    {
                        ((NumericShape3D)activeModel).ShowTooltip = false;
                    }
                }

                // We've refreshed the layout, stop the timer.
                hoverTimer.Stop();
                // Resetting dragWatch sets its elapsed time to zero, which OnMouseMove accepts, so
                // the next mouse move runs a hover test at once.
                dragWatch.Reset();
            }
        }

        #endregion

        #region  PropertyChanged
        protected void OnPropertyChanged(string name)
        {

            // The handler is copied to a local first, so it cannot become null between the check
            // and the call.
            PropertyChangedEventHandler handler = propertyChangedHandler;

            if (handler != null)
            {

                handler(this, new PropertyChangedEventArgs(name));

            }

        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Changing the data type raises change notices for the properties that depend on it,
            // so bindings to them read the values again.
            if (e.Property.Name == "PlateControlDataType")
            {
                this.OnPropertyChanged("BufferSize");
                this.OnPropertyChanged("DataType");
                this.OnPropertyChanged("DataList");
                this.OnPropertyChanged("NumericDataLabelList");
                this.OnPropertyChanged("NumericDataLabelTextAlias");
                this.OnPropertyChanged("NumericDataMaximum");
            }
        }

        #endregion

        /// <summary>
        /// Property changed for external control for example for animation features purposes.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void PlateControlBox3D_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ZoomDistance and OffsetY have no case in the switch but still lead to the camera
            // update and reordering below.
            if (e.PropertyName == "RotateX" || e.PropertyName == "RotateY" || e.PropertyName == "OffsetX" || e.PropertyName == "OffsetZ" || e.PropertyName == "ZoomDistance" || e.PropertyName == "OffsetY")
            {
                switch (e.PropertyName)
                {
                    case "RotateX":
                        {
                            // Transform.RotateX turns about the horizontal axis, so it feeds the
                            // vertical-plane angle AngleYZ; RotateY feeds AngleXZ.
                            AngleYZ = Transform.RotateX;
                        }
                        break;
                    case "RotateY":
                        {
                            AngleXZ = Transform.RotateY;
                        }
                        break;
                    case "OffsetX":
                        {
                            // The orbit point is the plate centre plus the offset: with PlateWidth
                            // 120 and OffsetX 5, dragOrigin.X is 65.
                            dragOrigin.X = PlateWidth / 2 + Transform.OffsetX;
                        }
                        break;
                    case "OffsetZ":
                        {
                            dragOrigin.Z = PlateLength / 2 + Transform.OffsetZ;
                        }
                        break;
                }

                UpdateAnglePosition();

                UpdateCameraPosition();

                if (PlateControlDataType == PlateControlDataType.XYList)
                {
                    foreach (PlateVisual element in shapes.Children)
                    {
                        // A zero-length animation sets each XYList element's AngleY at once to the
                        // camera angle in degrees with its sign flipped: an AngleXZ of π/2 gives
                        // -90.
                        element.BeginAnimation(
                            Plate3DShape.AngleYProperty,
                            new DoubleAnimation(element.AngleY, -AngleXZ / Math.PI * 180, TimeSpan.Zero));
                    }

                    // Rotation about the Y axis by AngleXZ, with dragOrigin as its translation
                    // row.
                    Matrix3D matrix3D = new Matrix3D(
                        Math.Cos(AngleXZ),
                        0,
                        Math.Sin(AngleXZ),
                        0,
                        0,
                        1,
                        0,
                        0,
                        -Math.Sin(AngleXZ),
                        0,
                        Math.Cos(AngleXZ),
                        0,
                        dragOrigin.X,
                        0,
                        dragOrigin.Z,
                        1);
                    // Multiplying a Vector3D ignores the translation row, so the light direction
                    // is (0,0,-1) turned about Y: (sin AngleXZ, 0, -cos AngleXZ), which is
                    // (0,0,-1) when AngleXZ is 0.
                    keyLight.Direction = Vector3D.Multiply(new Vector3D(0, 0, -1), matrix3D);
                }

                // Orders the children of shapes by their distance from the camera position after
                // the transform is applied, because the camera has just moved.
                NearestVisualSorter.ReorderByDistance(Camera.Position, shapes.Children, Transform.Transform);
            }
        }

        private void plateControl2D_FontSizeRecalcRequired(object sender, EventArgs e)
        {
            // The font size is recalculated before Redraw, so the redraw uses the new size.
            Plate2D.RecalcFontSize();
            Plate2D.Redraw();
        }

        private void PlateControlBox3D_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first size change away from a zero width or height clears IsInitial.
            if ((e.HeightChanged && e.PreviousSize.Height == 0) || (e.WidthChanged && e.PreviousSize.Width == 0))
            {
                this.IsInitial = false;
            }
        }

        #region Mouse events 

        private void PlateControlBox3D_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any button press starts camera movement; MouseMove only acts on drags while this is
            // set, and MouseUp clears it.
            this.isCameraMoving = true;
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                this.isMouseCaptured = true;
                this.Cursor = System.Windows.Input.Cursors.Hand;
            }

            Point mousePosition = e.GetPosition((UIElement)sender);

            HitTestResult result = VisualTreeHelper.HitTest(this, mousePosition);

            if (result != null)
            {
                // The hit-test result goes to OnPlateMouseDown only when something was hit and
                // LocationMouseDown has subscribers.
                if (LocationMouseDown != null)
                {
                    OnPlateMouseDown(result, e.ChangedButton);
                }
            }

            // Pressing a different button restarts double-click timing, so a left press followed
            // by a right press is never a double click.
            if (this.lastButton != e.ChangedButton)
            {
                this.lastButton = e.ChangedButton;
                this.lastRenderTicks = 0;
            }

            if (this.lastRenderTicks == 0)
            {
                this.lastRenderTicks = DateTime.Now.Ticks;
            }
            else
            {
                // SystemInformation.DoubleClickTime is given in milliseconds and is turned into
                // 100 ns ticks: 500 ms gives 5,000,000 ticks.
                double doubleClickTimeThreshold = TimeSpan.FromMilliseconds(SystemInformation.DoubleClickTime).Ticks;

                if (DateTime.Now.Ticks - this.lastRenderTicks <= doubleClickTimeThreshold)
                {
                    // Two quick right presses return the camera to the overview.
                    if (e.ChangedButton == MouseButton.Right && this.pressedButton == MouseButton.Right)
                    {
                        this.AnimateCameraToOverview();
                    }

                    if (LocationDoubleClicked != null && this.pressedButton == e.ChangedButton)
                    {
                        // result can be null here, because this call is not guarded by the hit
                        // check above.
                        this.OnPlateMouseClick(result, e.ChangedButton);
                    }
                }

                // The timestamp is updated even after a double click, so a third quick press
                // counts as another double click.
                this.lastRenderTicks = DateTime.Now.Ticks;
            }

            this.pressedButton = e.ChangedButton;
        }

        private void PlateControlBox3D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Focus lets the viewport receive the key events that reset the camera, zoom and track
            // Ctrl.
            this.Focus();

            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                this.Cursor = System.Windows.Input.Cursors.Hand;
            }

            // Sets where a drag starts, so the first MouseMove delta is measured from the press
            // point.
            this.lastMousePosition = new Point(e.GetPosition(this).X, e.GetPosition(this).Y);
        }

        private void PlateControlBox3D_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var currentPosition = new Point(e.GetPosition(this).X, e.GetPosition(this).Y);
            // The hover hit test runs before the sender check, so it is rate-limited even for
            // senders that return early.
            OnMouseMove();
            if (!(sender is PlateViewport3D))
            {
                // Returning here also skips the update of lastMousePosition at the end.
                return;
            }

            HitTestResult result = VisualTreeHelper.HitTest(this, currentPosition);
            if (result != null)
            {
                OnPlateMouseMove(result);
            }

            if (this.isCameraMoving)
            {
                // With left and right held together, a downward drag zooms in; an upward drag, or
                // no vertical movement, zooms out.
                if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Pressed)
                {
                    if (currentPosition.Y > this.lastMousePosition.Y)
                    {
                        this.ZoomIn();
                    }
                    else
                    {
                        this.ZoomOut();
                    }
                }
                else if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // rotate on horizontal plane
                    if (currentPosition.X != this.lastMousePosition.X)
                    {
                        this.isRepositioning = false;

                        // Horizontal rotation scales with distance, 0.005 rad per pixel: a
                        // 20-pixel move turns the view by 0.1 rad.
                        this.AngleXZ = this.AngleXZ + (0.005 * (currentPosition.X - this.lastMousePosition.X));
                        // The new angle goes into Transform.RotateY, which
                        // PlateControlBox3D_PropertyChanged reads back into AngleXZ.
                        this.Transform.RotateY = this.AngleXZ;
                    }

                    // rotate on vertical plane
                    if (currentPosition.Y > this.lastMousePosition.Y)
                    {
                        // Vertical rotation moves a fixed 0.01 rad per event whatever the pixel
                        // distance; dragging down lowers AngleYZ.
                        this.AngleYZ = this.AngleYZ - 0.01;
                        this.Transform.RotateX = this.AngleYZ;
                    }
                    else if (currentPosition.Y < this.lastMousePosition.Y)
                    {
                        this.AngleYZ = this.AngleYZ + 0.01;
                        this.Transform.RotateX = this.AngleYZ;
                    }
                }
                

                // pan
                if (e.MiddleButton == MouseButtonState.Pressed && this.CtrlPress)
                {
                    // Middle button with Ctrl held zooms instead of panning, by the same up/down
                    // rule as the two-button drag.
                    if (currentPosition.Y > this.lastMousePosition.Y)
                    {
                        this.ZoomIn();
                    }
                    else
                    {
                        this.ZoomOut();
                    }
                }
                else if (e.MiddleButton == MouseButtonState.Pressed)
                {
                    if (currentPosition.X != this.lastMousePosition.X)
                    {
                        this.isRepositioning = false;
                        // Panning moves 0.15 units per pixel: a 10-pixel move to the right adds
                        // 1.5 to OffsetX.
                        this.Transform.OffsetX += 0.15 * (currentPosition.X - this.lastMousePosition.X);
                    }

                    if (currentPosition.Y != this.lastMousePosition.Y)
                    {
                        this.isRepositioning = false;
                        // Vertical mouse movement pans along Z, the plate's depth axis, not along
                        // Y.
                        this.Transform.OffsetZ += 0.15 * (currentPosition.Y - this.lastMousePosition.Y);
                    }
                }
            }

            // Storing the position last means every delta above is measured from the previous
            // mouse event.
            this.lastMousePosition = currentPosition;
        }

        private void PlateControlBox3D_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Turning the wheel away from the user (positive delta) zooms out; a zero delta
            // changes nothing but still reorders the shapes.
            if (e.Delta > 0)
            {
                this.ZoomOut();
            }
            else
            {
                if (e.Delta < 0)
                {
                    this.ZoomIn();
                }
            }

            // Reordering here matches the reordering done after transform changes, because zoom
            // moves the camera.
            NearestVisualSorter.ReorderByDistance(Camera.Position, shapes.Children, Transform.Transform);
        }

        private void PlateControlBox3D_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing any button ends camera movement, so later mouse moves no longer rotate,
            // pan or zoom.
            this.isCameraMoving = false;
            if (e.MiddleButton == MouseButtonState.Released)
            {
                this.isMouseCaptured = false;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }

            var mousePosition = e.GetPosition((UIElement)sender);

            HitTestResult result = VisualTreeHelper.HitTest(this, mousePosition);

            // OnPlateMouseUp is raised only when something is under the cursor and LocationMouseUp
            // has subscribers.
            if (result != null && LocationMouseUp != null)
            {
                this.OnPlateMouseUp(result, e.ChangedButton);
            }
        }

        private void PlateControlBox3D_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The next timer_Tick sees this flag, hides the tooltip and stops the hover timer.
            this.showPlateFrame = true;
        }

        #endregion

        #region Keyboard events 

        private void PlateControlBox3D_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Zooming on key release gives one step per release; a held key does not repeat.
            switch (e.Key)
            {
                case Key.Prior:
                    {
                        this.ZoomOut();
                    }

                    break;
                case Key.Next:
                    {
                        this.ZoomIn();
                    }

                    break;
                case Key.LeftCtrl:
                    {
                        // CtrlPress is cleared when either Ctrl key is released, even if the other
                        // Ctrl key is still held.
                        this.CtrlPress = false;
                    }

                    break;
                case Key.RightCtrl:
                    {
                        this.CtrlPress = false;
                    }

                    break;
            }
        }

        private void PlateControlBox3D_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.R)
            {
                // The R key returns the camera to the overview, the same as a right-button double
                // click.
                this.AnimateCameraToOverview();
            }

            switch (e.Key)
            {
                case Key.LeftCtrl:
                    {
                        // CtrlPress switches a middle-button drag from panning to zooming.
                        this.CtrlPress = true;
                    }

                    break;
                case Key.RightCtrl:
                    {
                        this.CtrlPress = true;
                    }

                    break;
            }
        }
        #endregion

        private void AutomateRotation(Duration animationDuration, double angleTargetXZ)
        {
            // Only XYList elements turn to face the camera; other data types are left as they are.
            if (PlateControlDataType == PlateControlDataType.XYList)
            {
                foreach (PlateVisual element in shapes.Children)
                {
                    var currentElement = element;
                    // Each element's AngleY is animated to the target angle in degrees with its
                    // sign flipped, the same conversion the property-change handler uses, over the
                    // given duration.
                    var doubleAnimation = new DoubleAnimation(currentElement.AngleY, -angleTargetXZ / Math.PI * 180, animationDuration);
                    currentElement.BeginAnimation(Plate3DShape.AngleYProperty, doubleAnimation);
                }
            }
        }

        internal void RecalcFontSize()
        {
            // Unlike plateControl2D_FontSizeRecalcRequired, this does not redraw afterwards.
            Plate2D.RecalcFontSize();
        }

        private void OnMouseMove()
        {
            // Allows at most about one hover test every 50 ms; an elapsed time of zero means the
            // watch was reset or never started, so the test runs.
            if (dragWatch.ElapsedMilliseconds > 50 || dragWatch.ElapsedMilliseconds == 0)
            {
                if (PlateControlDataType == PlateControlDataType.Numeric)
                {
                    // Resetting before ContinueHitTest, which starts the watch again, makes the
                    // next 50 ms window begin at this test.
                    dragWatch.Reset();
                    ContinueHitTest();
                }
            }
        }
    }

}
