/*
 * Builds and updates the 3D plate view: RebuildView assembles the scene graph under Transform,
 * AddPlate loads well shapes into `shapes`, and the view-state and projection-animation methods
 * then place the camera or animate those shapes. The per-well and per-point setters write each
 * change into the 2D plate drawing `Plate2D` (used as the plate surface brush) and, for some
 * properties, into `shapes` too. While BatchMode is on, the setters only set IsDirty. In
 * projection mode, every 2D change is followed by RefreshBrush(false) so the 3D surface shows it.
 */
namespace PlateControls
{
    using System;
    using System.Globalization;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;

    internal partial class PlateViewport3D : System.Windows.Controls.Viewport3D, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds renderState's animation list from the current children of `shapes` and starts
        /// it. It does nothing outside projection mode.
        /// </summary>
        private void StartProjectionAnimation()
        {
            if (!ProjectionMode)
            {
                return;
            }

            // An InvalidOperationException from querying or stopping renderState is ignored, so
            // the list is still cleared, rebuilt and begun.
            try
            {
                if (renderState.GetCurrentState(this) == ClockState.Active)
                {
                    renderState.Stop(this);
                }
            }
            catch (InvalidOperationException)
            {
            }

            renderState.Children.Clear();
            // columnOffset is only a default here. Every matching branch below overwrites
            // OneDuration with formatter.Duration, so columnOffset remains only when no child
            // matches.
            renderState.OneDuration = columnOffset;
            for (int i = 0; i < shapes.Children.Count; i++)
            {
                ModelVisual3D visual = (ModelVisual3D)shapes.Children[i];
                string typeName = visual.GetType().Name;
                // The runtime type name is compared with strings looked up in ErrorMessages by
                // number, and the matching branch casts to its type. A child that matches none is
                // skipped and gets no animation.
                if (typeName == ErrorMessages.GetString(1866))
                {
                    PlateMarker3D marker = (PlateMarker3D)visual;
                    // The duration and range properties are assigned before each AddAnimation
                    // call, so each call sees the values set for that child.
                    renderState.OneDuration = formatter.Duration;
                    renderState.DoubleFrom = 0d;
                    // A marker animates from 0 up to Inset times Thickness. For example, an Inset
                    // of 2 and a Thickness of 0.5 gives an end value of 1.
                    renderState.DoubleTo = marker.Inset * marker.Thickness;
                    renderState.AddAnimation(marker);
                }
                else if (typeName == ErrorMessages.GetString(1891))
                {
                    PlateVisual plate = (PlateVisual)visual;
                    renderState.OneDuration = formatter.Duration;
                    renderState.DoubleFrom = 0d;
                    renderState.DoubleTo = 1d;
                    // A plate also rotates from its current AngleY back to 0 while its value runs
                    // from 0 to 1.
                    renderState.AngleYFrom = plate.AngleY;
                    renderState.AngleYTo = 0d;
                    renderState.AddAnimation(plate);
                }
                else if (typeName == ErrorMessages.GetString(1906))
                {
                    PlateShape3D shape = (PlateShape3D)visual;
                    renderState.OneDuration = formatter.Duration;
                    renderState.DoubleFrom = 0d;
                    renderState.DoubleTo = 1d;
                    renderState.AddAnimation(shape);
                }
            }
            renderState.Begin(this, true);
        }

        /// <summary>
        /// Registers every child of `shapes` under the name made from its type name and Id, for
        /// example "PlateVisual7". Only the first child's type picks the branch, so every child
        /// must share that type, or the cast in the loop throws.
        /// </summary>
        private void RegisterChildNames()
        {
            // Id is formatted with the current culture, so the registered names depend on that
            // culture.
            IFormatProvider culture = CultureInfo.CurrentCulture;
            if (shapes.Children.Count <= 0)
            {
                return;
            }

            if (shapes.Children[0] is PlateMarker3D)
            {
                for (int i = 0; i < shapes.Children.Count; i++)
                {
                    PlateMarker3D marker = (PlateMarker3D)shapes.Children[i];
                    string name = marker.GetType().Name + marker.Id.ToString(culture);
                    // The FindName check skips names that are already registered, because
                    // RegisterName rejects a duplicate name. A repeated call therefore leaves
                    // earlier registrations in place.
                    if (this.FindName(name) == null) this.RegisterName(name, marker);
                }
            }
            else if (shapes.Children[0] is PlateVisual)
            {
                for (int i = 0; i < shapes.Children.Count; i++)
                {
                    PlateVisual plate = (PlateVisual)shapes.Children[i];
                    string name = plate.GetType().Name + plate.Id.ToString(culture);
                    if (this.FindName(name) == null) this.RegisterName(name, plate);
                }
            }
            else if (shapes.Children[0] is PlateShape3D)
            {
                for (int i = 0; i < shapes.Children.Count; i++)
                {
                    PlateShape3D shape = (PlateShape3D)shapes.Children[i];
                    string name = shape.GetType().Name + shape.Id.ToString(culture);
                    if (this.FindName(name) == null) this.RegisterName(name, shape);
                }
            }
        }

        /// <summary>
        /// Registers a single child by the same naming rule as RegisterChildNames. The guard tests
        /// the count of `shapes`, not the child, and a child whose type name matches no branch is
        /// ignored.
        /// </summary>
        private void RegisterChildName(object child)
        {
            IFormatProvider culture = CultureInfo.CurrentCulture;
            if (shapes.Children.Count <= 0)
            {
                return;
            }

            string typeName = child.GetType().Name;
            string name;
            if (typeName == ErrorMessages.GetString(1866))
            {
                PlateMarker3D marker = (PlateMarker3D)child;
                name = marker.GetType().Name + marker.Id.ToString(culture);
                if (this.FindName(name) == null) this.RegisterName(name, marker);
            }
            else if (typeName == ErrorMessages.GetString(1891))
            {
                PlateVisual plate = (PlateVisual)child;
                name = plate.GetType().Name + plate.Id.ToString(culture);
                if (this.FindName(name) == null) this.RegisterName(name, plate);
            }
            else if (typeName == ErrorMessages.GetString(1906))
            {
                PlateShape3D shape = (PlateShape3D)child;
                name = shape.GetType().Name + shape.Id.ToString(culture);
                if (this.FindName(name) == null) this.RegisterName(name, shape);
            }
        }

        /// <summary>
        /// The angle is assigned before SetPlateData, so that call already sees the current
        /// AngleXZ.
        /// </summary>
        private void ApplyPlateData(WPFPlateControl.PlateControlData.PlateData plateData)
        {
            shapes.AngleXZ = AngleXZ;
            shapes.SetPlateData(plateData);
        }

        /// <summary>
        /// Creates the flat plate surface and paints it with the 2D plate drawing. The surface
        /// covers the area past the headers: for example, with PlateWidth 12 and headerSize 1,
        /// Width is 11 and OffsetX is 1 + 11 / 2 = 6.5, the centre of that strip.
        /// </summary>
        private void AddPlateGraphic()
        {
            Workspace = new Plate3DShape();
            Workspace.ShowBackMaterial = false;
            Workspace.OffsetY = 0.15;
            Workspace.OffsetX = headerSize + (PlateWidth - headerSize) / 2d;
            Workspace.OffsetZ = PlateLength;
            Workspace.Height = PlateLength - headerSize;
            Workspace.Width = PlateWidth - headerSize;
            // The surface is rotated -90 degrees about the X axis.
            Workspace.AngleX = -90d;
            Plate2D.DisplayHeaders = false;
            Plate2D.Redraw();
            // The brush is refreshed with true outside projection mode and with false in
            // projection mode.
            if (ProjectionMode) Plate2D.RefreshBrush(false);
            else Plate2D.RefreshBrush(true);
            Workspace.BrushVisual = Plate2D;
            Transform.Children.Add(Workspace);
        }

        /// <summary>
        /// Loads data into `shapes`, adds them to the scene and then registers their names, so the
        /// names exist once the shapes are in the tree.
        /// </summary>
        private void AddPlate(WPFPlateControl.PlateControlData.PlateData plateData)
        {
            ApplyPlateData(plateData);
            Transform.Children.Add(shapes);
            RegisterChildNames();
            // Loading and initial states take priority over the default path. Only when neither
            // flag is set does projection mode animate or non-projection mode move the camera to
            // the overview.
            if (IsLoading) ApplyViewState(ViewState3dLoad);
            else if (IsInitial) ApplyViewState(ViewState3dInit);
            else
            {
                if (ProjectionMode && IsReady) StartProjectionAnimation();
                if (!ProjectionMode) PositionCameraOverview();
            }
            // IsReady becomes true only at the end, so the first AddPlate never starts the
            // projection animation, even in projection mode.
            IsReady = true;
        }

        private void ApplyViewState(WPFPlateControl.Enumerations.ViewState3d viewState)
        {
            // Textual data always gets the overview camera, whatever viewState is passed.
            // ViewState3d values that have no case here do nothing.
            if (PlateControlDataType == WPFPlateControl.Enumerations.PlateControlDataType.Textual) PositionCameraOverview();
            else
            {
                switch (viewState)
                {
                    case WPFPlateControl.Enumerations.ViewState3d.ViewTopWhole:
                        PositionCameraOverview();
                        break;
                    case WPFPlateControl.Enumerations.ViewState3d.ViewObliqueProjectionOff:
                        FlattenShapes();
                        break;
                    case WPFPlateControl.Enumerations.ViewState3d.ViewObliqueProjectionAnimation:
                        if (ProjectionMode && IsReady) StartProjectionAnimation();
                        break;
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds the whole scene. The order of the Add calls fixes the order of
        /// Transform's children: plate state, backdrop, base, surface, plate visuals, optional
        /// headers, labels, grid and, last, the lights.
        /// </summary>
        private void RebuildView()
        {
            Transform.Children.Clear();
            Children.Clear();
            labelVisual.Children.Clear();
            plateVisual.Children.Clear();
            UpdateBasePlate();
            StartPosition = new Point3D(headerSize, 0d, headerSize);
            Transform.Children.Add(plateState);
            AddBackdrop();
            Transform.Children.Add(plateBase);
            AddPlateGraphic();
            Transform.Children.Add(plateVisual);
            if (DisplayHeaders)
            {
                AddAxisCells();
                AddColumnHeaders();
                AddRowHeaders();
            }
            Transform.Children.Add(labelVisual);
            InitPlateState();
            // List data types stay in 3D only when both RelativeCharts and ProjectionMode are set,
            // while other types stay in 3D whenever ProjectionMode is set. IsFlat is only ever set
            // to true here and is never reset to false.
            if (PlateControlDataType == WPFPlateControl.Enumerations.PlateControlDataType.XYZList || PlateControlDataType == WPFPlateControl.Enumerations.PlateControlDataType.XYList)
            {
                if (!(RelativeCharts && ProjectionMode)) plateState.IsFlat = true;
            }
            else
            {
                if (!ProjectionMode) plateState.IsFlat = true;
            }
            Transform.Children.Add(plateGrid);
            // Transform is attached to the viewport before the lights are appended to it.
            Children.Add(Transform);
            Transform.Children.Add(CreateLights());
        }

        private void SetHeaderText(uint index)
        {
            plateGrid.SetHeaderText(index);
        }

        private void SetHeaderText(uint index, double value, string text)
        {
            plateGrid.SetHeaderText(index, value, text);
        }

        /// <summary>
        /// The int position is cast to uint, so a negative position wraps to a large value. In
        /// batch mode the colour is not stored here, and only IsDirty is set.
        /// </summary>
        public void SetWellOuterColour(int position, Color colour)
        {
            if (!BatchMode)
            {
                Plate2D.SetOuterColour((uint)position, colour);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
            }
            else IsDirty = true;
        }

        public void SetWellInnerColour(int position, Color colour)
        {
            if (!BatchMode)
            {
                Plate2D.SetInnerColour((uint)position, colour);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
                // The inner colour goes to both the 2D drawing and the 3D shapes, while the outer
                // colour only goes to the 2D drawing.
                shapes.SetWellInnerColour((uint)position, colour);
            }
            else IsDirty = true;
        }

        public void SetWellPositionColour(int position, Color colour)
        {
            if (!BatchMode)
            {
                // Transparent resets the well to Plate2D.DataColour instead of storing a
                // transparent colour.
                if (colour != Colors.Transparent) Plate2D.SetPosDataColour((uint)position, colour);
                else Plate2D.SetPosDataColour((uint)position, Plate2D.DataColour);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
            }
            else IsDirty = true;
        }

        public void SetWellHoverText(int position, string text)
        {
            if (!BatchMode)
            {
                Plate2D.SetPosHoverText((uint)position, text);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
                // The hover text also goes to `shapes`, which receive the int position without the
                // uint cast.
                shapes.SetWellHoverText(position, text);
            }
            else IsDirty = true;
        }

        public void SetWellCrossed(int position, bool isCrossed)
        {
            if (!BatchMode)
            {
                Plate2D.SetPosIsCrossed((uint)position, isCrossed);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
            }
            else IsDirty = true;
        }

        public void SetWellFlagged(int position, bool isFlagged)
        {
            if (!BatchMode)
            {
                Plate2D.SetPosIsFlagged((uint)position, isFlagged);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
            }
            else IsDirty = true;
        }

        public void SetWellHighlighted(int position, bool isHighlighted)
        {
            if (!BatchMode)
            {
                Plate2D.SetPosIsHighlighted((uint)position, isHighlighted);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
            }
            else IsDirty = true;
        }

        public void SetWellSelected(int position, bool isSelected)
        {
            if (!BatchMode)
            {
                Plate2D.SetPosIsSelected((uint)position, isSelected);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
            }
            else IsDirty = true;
        }

        /// <summary>
        /// The flag is set and redrawn while Plate2D.BatchMode is on, and then batch mode is
        /// switched off and the font size is recalculated. The 3D shapes are updated before the
        /// surface brush is refreshed.
        /// </summary>
        public void SetWellFlashing(int position, bool isFlashing)
        {
            if (!BatchMode)
            {
                Plate2D.BatchMode = true;
                Plate2D.SetPosIsFlashing((uint)position, isFlashing);
                Plate2D.Redraw();
                Plate2D.BatchMode = false;
                Plate2D.RecalcFontSize();
                shapes.SetWellFlashing(position, isFlashing);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
            }
            else IsDirty = true;
        }

        /// <summary>
        /// The point setters update both the 2D drawing and the 3D shapes for one point within a
        /// well.
        /// </summary>
        public void SetPointCrossed(int position, int point, bool isCrossed)
        {
            if (!BatchMode)
            {
                Plate2D.SetPointIsCrossed((uint)position, point, isCrossed);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
                shapes.SetPointCrossed(position, point, isCrossed);
            }
            else IsDirty = true;
        }

        public void SetPointFlagged(int position, int point, bool isFlagged)
        {
            if (!BatchMode)
            {
                Plate2D.SetPointIsFlagged((uint)position, point, isFlagged);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
                shapes.SetPointFlagged(position, point, isFlagged);
            }
            else IsDirty = true;
        }

        public void SetPointHighlighted(int position, int point, bool isHighlighted)
        {
            if (!BatchMode)
            {
                Plate2D.SetPointIsHighlighted((uint)position, point, isHighlighted);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
                shapes.SetPointHighlighted(position, point, isHighlighted);
            }
            else IsDirty = true;
        }

        public void SetPointSelected(int position, int point, bool isSelected)
        {
            if (!BatchMode)
            {
                Plate2D.SetPointIsSelected((uint)position, point, isSelected);
                if (ProjectionMode) Plate2D.RefreshBrush(false);
                shapes.SetPointSelected(position, point, isSelected);
            }
            else IsDirty = true;
        }

        /// <summary>
        /// Mirrors the X and Z of ComputeCameraPosition through the origin and puts Y at 0. For
        /// example, with PlateWidth 12 and PlateLength 8 the result is (-60, 0, -40).
        /// </summary>
        internal Point3D GetCameraPosition()
        {
            return new Point3D
            {
                X = -1d * PlateWidth * 5d,
                Y = 0d,
                Z = -1d * PlateLength * 5d
            };
        }

        internal Point3D ComputeCameraPosition()
        {
            Point3D position;
            position = new Point3D();
            position.X = PlateWidth * 5d;
            // Y is the height at which half the larger side fills half the field of view, scaled
            // by 3 plus 5 times the smaller-to-larger side ratio. For example, with width 12,
            // length 8 and a 45 degree FieldOfView: 6 / tan(22.5°) ≈ 14.49, the ratio is 8 / 12 ≈
            // 0.667, and Y ≈ 14.49 × 6.33 ≈ 91.8.
            position.Y = Math.Max(PlateWidth, PlateLength) / 2d / Math.Tan(Camera.FieldOfView / 2d * Math.PI / 180d) * (3d + 5d * Math.Min(PlateWidth / PlateLength, PlateLength / PlateWidth));
            // If width and length are both 0, the ratios are 0/0, which gives NaN. double.Equals
            // treats NaN as equal to NaN, unlike ==, so this test catches that case and puts Y at
            // 0.
            if (position.Y.Equals(double.NaN)) position.Y = 0d;
            position.Z = PlateLength * 5d;
            return position;
        }

        /// <summary>
        /// The bounds are a fixed cube from -100 to 100 on each axis, independent of the plate
        /// size.
        /// </summary>
        internal Vector3D GetMinBounds()
        {
            return new Vector3D(-100d, -100d, -100d);
        }

        internal Vector3D GetMaxBounds()
        {
            return new Vector3D(100d, 100d, 100d);
        }

        /// <summary>
        /// In batch mode the visibility flag is not stored, and only IsDirty is set.
        /// </summary>
        private void SetHeadersVisible(bool visible)
        {
            if (!BatchMode)
            {
                headersVisible = visible;
                plateState.HeadersVisible = visible;
                if (visible)
                {
                    // Showing adds column headers, then row headers, then axis cells, which is a
                    // different order from RebuildView.
                    AddColumnHeaders();
                    AddRowHeaders();
                    AddAxisCells();
                }
                else
                {
                    // Hiding clears all of labelVisual and plateVisual, including anything else
                    // placed in them.
                    labelVisual.Children.Clear();
                    plateVisual.Children.Clear();
                }
            }
            else IsDirty = true;
        }
    }
}
