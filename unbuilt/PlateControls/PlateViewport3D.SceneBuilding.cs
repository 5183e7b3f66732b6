/*
 * Builds the 3D scene for a plate viewport: a grid of positions with lettered and numbered header
 * strips, a coloured base, lights, a transparent backdrop cube, camera settings and animation
 * wiring. ApplyPlateData2 copies settings from a PlateData object into the control's fields and
 * properties. LayoutShapes turns the row and column counts and the header size into plate
 * dimensions, corner points and a rotation centre. ResetCamera, UpdateBasePlate, InitPlateState
 * and the header builders then read those values, so ApplyPlateData2 must run before LayoutShapes,
 * and LayoutShapes before the others. Most setters are wrapped so that BatchMode is false while
 * they run and is restored afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Windows.Markup;
using WPFPlateControl.Control3D;
using WPFPlateControl.Enumerations;
using WPFPlateControl.PlateControlData;


namespace PlateControls
{
   internal partial class PlateViewport3D
   {
      /// <summary>
      /// Set the data from the plate builder to the plate
      /// </summary>
      /// <param name="dataPlate">The plate plate builder data</param>      
      private void ApplyPlateData2(PlateData dataPlate)
      {         
         // The caller's BatchMode is saved here and written back as the last step, so the method
         // leaves that setting as it found it.
         bool previousBatchMode = this.BatchMode;
         this.BatchMode = false;

         this.ClipToBounds = false;

         // The data type is stored first because the branches below and the other scene builders
         // test this.PlateControlDataType rather than the argument.
         this.PlateControlDataType = dataPlate.PlateControlDataType;
         this.rowCount = dataPlate.PositionsDown;
         this.columnCount = dataPlate.PositionsAcross;

         this.plateGrid.Columns = dataPlate.PositionsAcross;
         this.ColumnsCount = this.columnCount;
         this.RowsCount = this.rowCount;

         this.headerSize = 3;

         //--XYList
         if (this.PlateControlDataType == PlateControlDataType.XYList)
         {            
            // The cast requires the data object to be a PlateDataXY whenever its type says XYList,
            // or an InvalidCastException is thrown; the XYZList branch has the same rule for
            // PlateDataXYZ.
            PlateDataXY dataPlateXYList = (PlateDataXY)dataPlate;
            this.PointMode = dataPlateXYList.PointMode;
            this.PointData = dataPlateXYList.PointData;
            this.PointNum = dataPlateXYList.PointNum;
            this.RelativeCharts = dataPlateXYList.RelativeCharts;
         }
         else if (this.PlateControlDataType == PlateControlDataType.XYZList)
         {            
            PlateDataXYZ dataPlateXYZList = (PlateDataXYZ)dataPlate;
            this.PointMode = dataPlateXYZList.PointMode;
            this.PointData = dataPlateXYZList.PointData;
            this.PointNum = dataPlateXYZList.PointNum;
            this.RelativeCharts = dataPlateXYZList.RelativeCharts;
         }

         // These copies run for every data type, including ZScale, which the Textual branch at the
         // end may override.
         this.PosShape = dataPlate.PosShape;
         this.NumericFormat = dataPlate.NumericFormat;
         this.NumericFormatData = dataPlate.NumericFormatData;
         this.PosOuterSize = dataPlate.PosOuterSize;           
         this.FontFamily = dataPlate.FontFamily;
         this.FontSizeTarget = dataPlate.FontSizeTarget;
         this.SelectionMode = dataPlate.SelectionMode;
         this.HeaderColour = dataPlate.HeaderColour;
         this.Outline = dataPlate.Outline;
         this.ZScale = dataPlate.ZScale;         
         this.PosMouseCursor = dataPlate.PosMouseCursor;

         //--Plate colour
         this.plateBase.SurfaceColor = dataPlate.PlateColour;

         //--Numeric
         if (this.PlateControlDataType == PlateControlDataType.Numeric)
            this.RelativeCharts = true;

         // These four values come from the shared formatter object, not from dataPlate;
         // ResetCamera later reads formatter.SegmentCount into ZoomFactor again.
         this.columnOffset = this.formatter.ReportInterval;
         this.moveDuration = this.formatter.AnimationDuration;
         this.ZoomFactor = this.formatter.SegmentCount;
         this.defaultDelay = this.formatter.LengthLimit;

         // Only numeric plates get the hover timer handler and a hover text interval; the handler
         // is attached each time this branch runs.
         if (this.PlateControlDataType == PlateControlDataType.Numeric)
         {
            this.hoverTimer.Tick += new EventHandler(timer_Tick);
            this.HoverTextInterval = this.formatter.FlashPeriod;
         }
         // Textual plates are forced flat: projection and Z scaling are switched off after the
         // general copy, so whatever dataPlate.ZScale held is replaced by false.
         if (this.PlateControlDataType == PlateControlDataType.Textual)
         {
            this.ProjectionMode = false;
            this.ZScale = false;
         }

         this.BatchMode = previousBatchMode;
      }     

      /// <summary>
      /// Init the plate
      /// </summary>
      /// <param name="dataPlate">The plate plate builder data</param>
      private void LayoutShapes(PlateData dataPlate)
      {
         // Reads rowCount, columnCount and headerSize, which ApplyPlateData2 sets, so it must run
         // after that method.
         bool previousBatchMode = this.BatchMode;
         this.BatchMode = false;

         //--Distance between the wells
         this.DistanceShape = 4.02;

         //--Size of the plate
         this.PlateWidth = this.columnCount * this.DistanceShape + this.headerSize;
         // Each side is the grid pitch times the count plus one header strip; for 12 columns and 8
         // rows with headerSize 3 this gives a width of 12*4.02+3 = 51.24 and a length of 8*4.02+3
         // = 35.16.
         this.PlateLength = this.rowCount * this.DistanceShape + this.headerSize;

         //--Size of the well
         switch (dataPlate.PlateControlDataType)
         {
            case PlateControlDataType.Numeric:
               // Numeric circles always use the full size 4 and ignore PosOuterSize; other shapes
               // shrink by that percentage, for example PosOuterSize 20 gives 4*80/100 = 3.2.
               if (this.PosShape == PlateControlPosShape.Circle)
               {
                  this.ControlSize = 4;
               }
               else
                  this.ControlSize = 4.0 * (100 - dataPlate.PosOuterSize) / 100.0;
               break;
            case PlateControlDataType.XYList:
               this.ControlSize = 4.0 * (100 - dataPlate.PosOuterSize) / 100.0;
               break;
            case PlateControlDataType.XYZList:
               // XYZ plates use an even pitch of 4, so both sides are computed again; 12 by 8
               // positions then give 51 by 35.
               this.DistanceShape = 4;
               this.ControlSize = 4.0 * (100 - dataPlate.PosOuterSize) / 100.0;
               this.PlateWidth = this.columnCount * this.DistanceShape + this.headerSize;
               this.PlateLength = this.rowCount * this.DistanceShape + this.headerSize;
               break;
         }

         //--Maximum height of the shapes
         if (this.PlateWidth > this.PlateLength)
            this.MaxShapeHeight = this.PlateWidth;
         else
            this.MaxShapeHeight = this.PlateLength;

         this.DisplayHeaders = dataPlate.DisplayHeaders;

         //--Complete offset of the plate and wells
         this.dragOrigin = new Point3D(this.PlateWidth / 2, 0, this.PlateLength / 2);

         // dragOrigin is the plate centre at Y = 0, for example (25.62, 0, 17.58) for the 51.24 by
         // 35.16 plate. The transform pivots there, and its offsets are zeroed so that
         // ResetCamera's OffsetZ shift starts from zero.
         this.Transform.CenterX = this.dragOrigin.X;
         this.Transform.CenterY = this.dragOrigin.Y;
         this.Transform.CenterZ = this.dragOrigin.Z;
         this.Transform.OffsetX = 0;
         this.Transform.OffsetY = 0;
         this.Transform.OffsetZ = 0;

         // With the centre at (W/2, 0, L/2) these corners come out as (0,0,0), (W,0,L), (0,0,L)
         // and (W,0,L); UpdateBasePlate later sets all four again.
         this.CornerMinXMinZ.X = this.dragOrigin.X - this.PlateWidth / 2;
         this.CornerMinXMinZ.Y = this.dragOrigin.Y;
         this.CornerMinXMinZ.Z = this.dragOrigin.Z - this.PlateLength / 2;

         this.CornerMaxXMinZ.X = this.dragOrigin.X + this.PlateWidth / 2;
         this.CornerMaxXMinZ.Y = this.dragOrigin.Y;
         this.CornerMaxXMinZ.Z = this.dragOrigin.Z + this.PlateLength / 2;

         this.CornerMinXMaxZ.X = this.dragOrigin.X - this.PlateWidth / 2;
         this.CornerMinXMaxZ.Y = this.dragOrigin.Y;
         this.CornerMinXMaxZ.Z = this.dragOrigin.Z + this.PlateLength / 2;

         this.ContactPoint.X = this.dragOrigin.X + this.PlateWidth / 2;
         this.ContactPoint.Y = this.dragOrigin.Y;
         this.ContactPoint.Z = this.dragOrigin.Z + this.PlateLength / 2;

         // From the corners above, edgeVectorZ is (0, 0, -L) and edgeVectorX is (W, 0, 0).
         this.edgeVectorZ = new System.Windows.Media.Media3D.Vector3D(this.CornerMinXMinZ.X - this.CornerMinXMaxZ.X, this.CornerMinXMinZ.Y - this.CornerMinXMaxZ.Y, this.CornerMinXMinZ.Z - this.CornerMinXMaxZ.Z);
         this.edgeVectorX = new System.Windows.Media.Media3D.Vector3D(this.CornerMaxXMinZ.X - this.CornerMinXMaxZ.X, this.CornerMaxXMinZ.Y - this.CornerMinXMaxZ.Y, this.CornerMaxXMinZ.Z - this.CornerMinXMaxZ.Z);
         this.BatchMode = previousBatchMode;
      }

      /// <summary>
      /// Place the camera above the plate so that the whole plate is visible
      /// </summary>
      private void ResetCamera()
      {
         // The view starts tilted 45 degrees about X, with negative Z as screen-up and a 65 degree
         // field of view.
         this.Camera.UpDirection = new Vector3D(0, 0, -1);
         this.AngleYZ = -Math.PI / 4;
         this.AngleXZ = 0;
         this.Camera.FieldOfView = 65;
         this.Transform.RotateX = -Math.PI / 4;
         this.Transform.RotateY = 0;

         this.CameraPosX = this.dragOrigin.X;
         // Half of the field of view in radians: 32.5 degrees is about 0.567, and its tangent is
         // about 0.637.
         double halfFieldOfView = this.Camera.FieldOfView / 2 * Math.PI / 180;
         // The camera height is set so that the longer side fits the view, plus a margin of 4. For
         // a width of 51.24 this is 25.62/0.637+4, about 44.2.
         if (this.PlateWidth > this.PlateLength)
            this.CameraPosY = this.PlateWidth / 2 / Math.Tan(halfFieldOfView) + 4;
         else
            this.CameraPosY = this.PlateLength / 2 / Math.Tan(halfFieldOfView) + 4;
         // AngleYZ is negative, so this adds L/2*0.707; for L = 35.16 the height rises by about
         // 12.4, to about 56.6.
         this.CameraPosY = this.CameraPosY - this.PlateLength / 2 * Math.Sin(this.AngleYZ);

         // In projection mode the camera is raised by the tallest possible shape, which
         // LayoutShapes set to the larger plate side. The plate is also shifted in Z by half that
         // height times cos 45 degrees, added to the current OffsetZ.
         if (this.ProjectionMode)
         {
            this.CameraPosY = this.CameraPosY + this.MaxShapeHeight;
            this.Transform.OffsetZ = this.Transform.OffsetZ + this.MaxShapeHeight / 2 * Math.Cos(this.AngleYZ);
         }

         // The small Z offset means the look direction set below is (0, -CameraPosY, -0.01),
         // almost straight down onto the plate centre.
         this.CameraPosZ = this.dragOrigin.Z + 0.01;
         this.CameraDirectionX = this.PlateWidth / 2 - this.CameraPosX;
         this.CameraDirectionY = this.dragOrigin.Y - this.CameraPosY;
         this.CameraDirectionZ = this.PlateLength / 2 - this.CameraPosZ;

         // ZoomFactor, the camera position and the angle preset are reset so that later navigation
         // starts from the CenterBottom and Down states.
         this.ZoomFactor = this.formatter.SegmentCount;
         this.Cameraposition = Positions.CenterBottom;
         this.AnglePositions = AnglePositions.Down;
      }

      /// <summary>
      /// Names the rotation transform and the camera, then builds the plate and camera storyboards
      /// that target them by those names, and connects their completion handlers.
      /// </summary>
      private void RegisterAnimations()
      {
         // A new NameScope is attached to this control on every call; the FindName checks then
         // keep a name from being registered twice within it.
         NameScope ns = new NameScope();
         NameScope.SetNameScope(this, ns);

         if (this.FindName(Constants.RotationTransform3DName) == null)
            this.RegisterName(Constants.RotationTransform3DName, this.Transform);
         if (this.FindName(Constants.TranslateTransformCameraName) == null)
            this.RegisterName(Constants.TranslateTransformCameraName, this.Camera);

         // Each animation object receives the target and the name registered above, so the names
         // must be registered before the animations are built.
         this.layoutModel = new CardAnimation(this.Transform, Constants.RotationTransform3DName);
         this.cameraAnimation = new CameraMoveStoryboard(this.Camera, Constants.TranslateTransformCameraName);

         // The handlers for plate, camera and shape animations are attached here; renderState has
         // to exist before this method runs.
         this.layoutModel.Completed += new EventHandler(AnimationPlateCompleted);
         this.cameraAnimation.Completed += new EventHandler(AnimationCameraCompleted);
         this.renderState.Completed += new EventHandler(AnimationShapeCompleted);
      }

      /// <summary>
      /// Main Light for the plate and the wells
      /// </summary>
      private ModelVisual3D CreateLights()
      {
         ModelVisual3D visual = new ModelVisual3D();
         AmbientLight ambientLight = new AmbientLight();
         DirectionalLight myDirectionalLightYAxis =
           new DirectionalLight(
            Colors.White, new Vector3D(1, -1, -6.7));
         DirectionalLight myDirectionalLight3 =
           new DirectionalLight(
            Colors.White, new Vector3D(-1, -1, 6.7));
         DirectionalLight myDirectionalLight4 =
           new DirectionalLight(
            Colors.White, new Vector3D(-1, 1, 6.7));
         DirectionalLight myDirectionalLight5 =
           new DirectionalLight(
            Colors.White, new Vector3D(1, 1, -6.7));
         DirectionalLight myDirectionalLight6 =
           new DirectionalLight(
            Colors.White, new Vector3D(0, -1, 0));

         Model3DGroup lights = new Model3DGroup();
         ambientLight.Color = Colors.White;

         // The extra lights depend on the data type: XY plates add the keyLight field, XYZ plates
         // add two lights pointing along +Y.
         if (this.PlateControlDataType == PlateControlDataType.XYList)
         {
            lights.Children.Add(this.keyLight);            
         }
         if (this.PlateControlDataType == PlateControlDataType.XYZList)
         {
            DirectionalLight light2 = new DirectionalLight(Colors.White, new Vector3D(1, 1, 1));
            DirectionalLight light3 = new DirectionalLight(Colors.White, new Vector3D(-1, 1, 1));            
            lights.Children.Add(light2);
            lights.Children.Add(light3);
         }

         // Every data type gets these five lights: two pairs that point in roughly opposite
         // directions, mostly along Z, plus one pointing straight down.
         lights.Children.Add(myDirectionalLightYAxis);
         lights.Children.Add(myDirectionalLight3);
         lights.Children.Add(myDirectionalLight4);
         lights.Children.Add(myDirectionalLight5);
         lights.Children.Add(myDirectionalLight6);

         visual.Content = lights;

         return visual;
      }

      /// <summary>
      /// Create headers for the columns of the plate
      /// </summary>
      private void AddColumnHeaders()
      {
         PlateLabel headerLabel3D;
         Point temp;
         IFormatProvider format = CultureInfo.CurrentCulture;

         // One label per column, with Ids and texts numbered from 1.
         for (int col = 0; col < this.columnCount; col++)
         {
            headerLabel3D = new PlateLabel();
            headerLabel3D.locType = LocationType.ColHeader;
            headerLabel3D.Id = col + 1;
            headerLabel3D.IsNegative = false;
            headerLabel3D.Offset = new Point3D(headerLabel3D.Offset.X, headerLabel3D.Offset.Y, 0.3);
            headerLabel3D.Text = (col + 1).ToString(format);
            headerLabel3D.FontSize = 2;
            headerLabel3D.Depth = 0.1;

            // Two-digit numbers begin nearer the left of their cell. Column 0 starts at 3+0+1.34 =
            // 4.34, and column 9, labelled "10", starts at 3+36.18+1.005 = 40.185.
            if (col < 9)
               temp = new Point(this.headerSize + col * this.DistanceShape + this.DistanceShape / 3, 0);
            else
               temp = new Point(this.headerSize + col * this.DistanceShape + this.DistanceShape / 4, 0);

            headerLabel3D.Origin = temp;   
            
            this.labelVisual.Children.Add(headerLabel3D);         
         }         
      }

      /// <summary>
      /// Create headers for the rows of the plate
      /// </summary>
      private void AddRowHeaders()
      {
         PlateLabel headerLabel3D;
         Point temp;
         // firstLetter '\0' means that no prefix letter is in use yet, so the first 26 rows are
         // single letters A to Z.
         char firstLetter = '\0';
         char lastLetter = 'A';
         string rowLetter = null;

         for (int row = 0; row < this.rowCount; row++)
         {
            headerLabel3D = new PlateLabel();
            headerLabel3D.locType = LocationType.RowHeader;
            headerLabel3D.Id = row + 1;
            headerLabel3D.IsNegative = false;

            headerLabel3D.Offset = new Point3D(headerLabel3D.Offset.X, headerLabel3D.Offset.Y, this.headerSize + row * this.DistanceShape + this.DistanceShape / 4);
            // Rack style always shows the 1-based row number with origin X 1. Otherwise,
            // two-letter labels start at X 0.2 and single letters at 0.5, so wider text starts
            // further left.
            if (firstLetter != '\0'){
                if (this.IsRackStyle){
                    int val = row+1;
                    rowLetter = val.ToString(CultureInfo.InvariantCulture);
                    temp = new Point(1, 0);                    
                }
                else{
                   rowLetter = firstLetter.ToString(CultureInfo.CurrentCulture) + lastLetter.ToString(CultureInfo.CurrentCulture);
                   temp = new Point(0.2, 0);
                }
            }
            else{
                if (this.IsRackStyle){
                   int val = row+1;
                   rowLetter = val.ToString(CultureInfo.InvariantCulture);
                   temp = new Point(1, 0);
                }
                else{
                   rowLetter = lastLetter.ToString(CultureInfo.CurrentCulture);
                   temp = new Point(0.5, 0);
                }
            }

            headerLabel3D.Text = rowLetter.ToString(CultureInfo.CurrentCulture);
            headerLabel3D.FontSize = 1.4;            
            headerLabel3D.Depth = 0.1;                                   
            
            headerLabel3D.Origin = temp;            

            this.labelVisual.Children.Add(headerLabel3D);
            
            // After Z, the prefix starts at A or moves to the next letter and the second letter
            // wraps to A, so row 27 is "AA", row 52 is "AZ" and row 53 is "BA".
            if (lastLetter == 'Z'){
               if (firstLetter == '\0')
                  firstLetter = 'A';
               else
                  firstLetter += (char)0x1;
               lastLetter = 'A';

            }
            else
               lastLetter += (char)0x1;
         }         
      }

      /// <summary>
      /// Init the plate base position and size
      /// </summary>
      private void UpdateBasePlate()
      {         
         // The base starts right after the header strips, 0.01 to the left of them, and covers the
         // grid area only. Its Y from -0.05 and height 0.2 match the header cells.
         this.plateBase.FirstPointX = this.headerSize - 0.01;
         this.plateBase.FirstPointY = -0.05;
         this.plateBase.FirstPointZ = this.headerSize;
         this.plateBase.Height = 0.2;
         this.plateBase.Width = this.PlateWidth - this.headerSize;
         this.plateBase.Length = this.PlateLength - this.headerSize;

         // The corners are reset to the plate's full extent, from the origin to (PlateWidth, 0,
         // PlateLength), headers included.
         this.CornerMinXMaxZ = new Point3D(0, 0, this.PlateLength);
         this.CornerMinXMinZ = new Point3D(0, 0, 0);
         this.CornerMaxXMinZ = new Point3D(this.PlateWidth, 0, 0);
         this.ContactPoint = new Point3D(this.PlateWidth, 0, this.PlateLength);
      }

      /// <summary>
      /// Create the corner cell where the header row and column meet
      /// </summary>
      private void AddCornerCell()
      {  
         // The square at the origin, headerSize on each side, where the row strip and column strip
         // meet; its Id is 0, while header cells count from 1.
         PlateShape plate = new PlateShape();

         plate.Height = 0.2;
         plate.FirstPointX = 0;
         plate.FirstPointY = -0.05;
         plate.FirstPointZ = 0;
         plate.Length = this.headerSize;
         plate.Width = this.headerSize;
         plate.SurfaceColor = this.headerColor;
         plate.LocType = LocationType.RowCol;

         this.plateVisual.Children.Add(plate);

         plate.Id = 0;
      }

      /// <summary>
      /// Create the header cells of the rows and the columns
      /// </summary>
      private void AddAxisCells()
      {
         this.AddCornerCell();
         int rowCount = this.rowCount;
         int colCount = this.columnCount;

         // Row header cells run down the Z axis in the strip from X 0 to headerSize, one pitch
         // long each, starting after the corner.
         for (int i = 0; i < rowCount; i++)
         {
            PlateShape plate = new PlateShape();

            plate.Height = 0.2;
            plate.FirstPointX = 0;
            plate.FirstPointY = -0.05;
            plate.FirstPointZ = this.headerSize + i * this.DistanceShape;
            plate.Length = this.DistanceShape;
            plate.Width = this.headerSize;
            plate.SurfaceColor = this.headerColor;
            plate.Id = (uint)(i + 1);
            plate.LocType = LocationType.RowHeader;

            this.plateVisual.Children.Add(plate);
         }

         // Column header cells run along the X axis in the strip from Z 0 to headerSize, one pitch
         // wide each.
         for (int i = 0; i < colCount; i++)
         {
            PlateShape plate = new PlateShape();

            plate.Height = 0.2;
            plate.FirstPointX = this.headerSize + i * this.DistanceShape;
            plate.FirstPointY = -0.05;
            plate.FirstPointZ = 0;
            plate.Length = this.headerSize;
            plate.Width = this.DistanceShape;
            plate.SurfaceColor = this.headerColor;
            plate.Id = (uint)(i + 1);
            plate.LocType = LocationType.ColHeader;

            this.plateVisual.Children.Add(plate);
         }
      }

      /// <summary>
      /// Store the current size and position of the plate
      /// </summary>
      private void InitPlateState()
      {
         // The state starts at the origin with the dimensions from LayoutShapes, so this must run
         // after it.
         this.plateState.OriginX = 0;
         this.plateState.OriginY = 0;
         this.plateState.OriginZ = 0;
         this.plateState.Width = this.PlateWidth;
         this.plateState.Depth = this.PlateLength;
         this.plateState.HeaderOffset = this.headerSize;
         this.plateState.Height = this.MaxShapeHeight;
         this.plateState.Position = Positions.CenterBottom;
      }

      /// <summary>
      /// Add a large transparent cube around the scene
      /// </summary>
      private void AddBackdrop()
      {
         // A 2000-unit cube centred on the origin (-1000 to 1000 on each axis) encloses the plate
         // and is drawn transparent.
         double size = 2000;

         this.backdrop.FirstPointX = -1000;
         this.backdrop.FirstPointY = -1000;
         this.backdrop.FirstPointZ = -1000;
         this.backdrop.Height = size;
         this.backdrop.Width = size;
         this.backdrop.Length = size;
         this.backdrop.SurfaceColor = Colors.Transparent;

         this.Children.Add(this.backdrop);
      }
   }
}
