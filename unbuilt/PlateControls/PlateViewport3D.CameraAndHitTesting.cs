/*
 * Keeps the 3D plate view's camera, transform and shape state in step with animations, and turns
 * mouse hits into plate locations for the control's location events. When an animation completes,
 * its handler copies the animation's target values into the live transform or camera properties.
 * UpdateShapeAnimation then refreshes each shape, and in projection mode it rebuilds the corner
 * vectors and reclassifies the camera into Positions and AnglePositions values. The CanFit methods
 * compare projected extents against the control's actual size. Each mouse handler passes its hit
 * result through GetLocationFromHit, which also sets the cursor, and raises its event only when a
 * handler is attached.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using WPFPlateControl.Text3D;
using Enumerations = WPFPlateControl.Enumerations;

namespace PlateControls {
internal partial class PlateViewport3D:Viewport3D,INotifyPropertyChanged {
/// <summary>
/// In projection mode, each child of shapes is matched by its runtime type name against a string
/// looked up by index, and its size or angle values are recomputed. Children are then reordered by
/// distance from the camera, and the camera and angle classifications are refreshed. Outside
/// projection mode only the 2D plate is refreshed.
/// </summary>
private void UpdateShapeAnimation() {
int index;
ModelVisual3D visual;
PlateMarker3D marker;
PlateVisual plateVisual;
PlateShape3D shape;
bool skip=!ProjectionMode;
if(!skip) {
for(index=0;index<shapes.Children.Count;index++) {
visual=(ModelVisual3D)shapes.Children[index];
skip=!(visual.GetType().Name==ErrorMessages.GetString(1866));
if(!skip) {
marker=(PlateMarker3D)visual;
marker.Height=marker.Inset*marker.Thickness;
}else {
skip=!(visual.GetType().Name==ErrorMessages.GetString(1891));
if(!skip) {
plateVisual=(PlateVisual)visual;
plateVisual.Height=plateVisual.ElevationFactor*plateVisual.SlopeFactor;
// Converts RotateY from radians to degrees with the sign flipped, so a RotateY of π/2 gives an
// AngleY of -90.
plateVisual.AngleY=-Transform.RotateY/3.141592653589793*180d;
plateVisual.AngleX=0d;
plateVisual.Height2=1d;
}else {
skip=!(visual.GetType().Name==ErrorMessages.GetString(1906));
if(!skip) {
shape=(PlateShape3D)visual;
shape.StackFactor=1d;
}
}
}
}
renderState.Stop(this);
// Reordering uses the current camera position and transform, so it runs after the per-shape values
// have been set.
NearestVisualSorter.ReorderByDistance(Camera.Position,shapes.Children,Transform.Transform);
}else {
Plate2D.Refresh(true);
renderState.FillBehavior=FillBehavior.Stop;
}
skip=!ProjectionMode;
if(!skip) {
UpdateCameraPosition();
UpdateAnglePosition();
}
}
private void AnimationPlateCompleted(object sender,EventArgs e) {
// Copies the layout targets into the live transform, zeroes the Y and Z rotations and keeps
// AngleXZ and AngleYZ consistent with them before the layout animation is stopped.
Transform.OffsetX=layoutModel.TargetOffsetX;
Transform.OffsetY=layoutModel.TargetOffsetY;
Transform.OffsetZ=layoutModel.TargetOffsetZ;
Transform.RotateX=layoutModel.TargetRotateX;
Transform.RotateY=0d;
Transform.RotateZ=0d;
AngleXZ=0d;
AngleYZ=layoutModel.TargetRotateX;
layoutModel.Stop(this);
// Resets the drag pivot to the plate centre on the floor plane, so a 12 by 8 plate gives (6, 0,
// 4).
dragOrigin=new Point3D(PlateWidth/2d,0d,PlateLength/2d);
}
private void AnimationCameraCompleted(object sender,EventArgs e) {
CameraPosX=cameraAnimation.PositionCameraTo.X;
CameraPosY=cameraAnimation.PositionCameraTo.Y;
CameraPosZ=cameraAnimation.PositionCameraTo.Z;
CameraDirectionX=cameraAnimation.DirectionCameraTo.X;
// A target direction with Y equal to zero is stored as -1, so the camera keeps a downward Y
// component; (0, 0, 1) becomes X 0, Y -1, Z 1.
if(cameraAnimation.DirectionCameraTo.Y==0d) {
CameraDirectionY=-1d;
}else {
CameraDirectionY=cameraAnimation.DirectionCameraTo.Y;
}
CameraDirectionZ=cameraAnimation.DirectionCameraTo.Z;
cameraAnimation.Stop(this);
// isAnimating is cleared only after every camera property has been written and the animation has
// been stopped.
isAnimating=false;
}
private void AnimationShapeCompleted(object sender,EventArgs e) {
UpdateShapeAnimation();
}
/// <summary>
/// The first product is the visible width of the view at the given distance: 2·d·tan(FOV/2). With
/// FOV 90 and d 10 this is 20. On an 800×600 control a plate length of 15 maps to 800/20·15 = 600,
/// which does not exceed 600, so that axis fits. Both axes must pass. When DisplayHeaders is false,
/// headerSize is subtracted from both plate dimensions.
/// </summary>
private bool CanFitInView(double distance) {
double first, second;
bool check=!DisplayHeaders;
if(!check) {
first=2d*distance*Math.Tan(Camera.FieldOfView/2d*3.141592653589793/180d);
second=this.ActualWidth/first*PlateLength;
check=!(second>ActualHeight);
if(!check)return false;
second=2d*distance*Math.Tan(Camera.FieldOfView/2d*3.141592653589793/180d);
first=ActualHeight/second*PlateWidth;
check=!(first>ActualWidth);
if(!check)return false;
}else {
first=2d*distance*Math.Tan(Camera.FieldOfView/2d*3.141592653589793/180d);
second=ActualWidth/first*(PlateLength-headerSize);
check=!(second>ActualHeight);
if(!check)return false;
second=2d*distance*Math.Tan(Camera.FieldOfView/2d*3.141592653589793/180d);
first=ActualHeight/second*(PlateWidth-headerSize);
check=!(first>ActualWidth);
if(!check)return false;
}
return true;
}
/// <summary>
/// Runs the same two-axis test as CanFitInView, using DistanceShape plus a 0.1 margin as the extent
/// on both axes.
/// </summary>
private bool CanFitShapeAtDistance(double distance) {
double first=2d*distance*Math.Tan(Camera.FieldOfView/2d*3.141592653589793/180d);
double second=ActualWidth/first*(DistanceShape+0.1);
bool check=!(second>ActualHeight);
if(!check)return false;
second=2d*distance*Math.Tan(Camera.FieldOfView/2d*3.141592653589793/180d);
first=ActualHeight/second*(DistanceShape+0.1);
check=!(first>ActualWidth);
if(!check)return false;
return true;
}
/// <summary>
/// Only the camera's Y changes, and X and Z are kept. With an 800×600 control, a plate length of 12
/// and a 90° field of view, the height becomes 800·12/(2·600·1) = 8.
/// </summary>
internal void AdjustCameraHeight() {
if(!ProjectionMode) {
// Camera height at which the plate length fills the field of view scaled by the control's aspect
// ratio; an ActualHeight of zero gives an infinite height.
double cameraY=ActualWidth*PlateLength/(2d*ActualHeight*Math.Tan(Camera.FieldOfView/2d*3.141592653589793/180d));
Camera.Position=new Point3D(Camera.Position.X,cameraY,Camera.Position.Z);
}
}
private void SetPlateOffsetX(double value) {
plateState.OffsetX=value;
}
private void SetPlateOffsetY(double value) {
plateState.OffsetY=value;
}
/// <summary>
/// Rotates edgeVectorZ and edgeVectorX about Y by AngleXZ and then about X by AngleYZ. Vector
/// transforms ignore the matrices' translation rows. The four vectors built afterwards run from the
/// camera to the corners dragOrigin ± ½(panDirection ± upVector).
/// </summary>
private void ComputeCameraVectors() {
viewMatrix=new Matrix3D(1d,0d,0d,0d,0d,Math.Cos(AngleYZ),Math.Sin(AngleYZ),0d,0d,-Math.Sin(AngleYZ),Math.Cos(AngleYZ),0d,dragOrigin.X,0d,dragOrigin.Z,1d);
projectionMatrix=new Matrix3D(Math.Cos(AngleXZ),0d,-Math.Sin(AngleXZ),0d,0d,1d,0d,0d,Math.Sin(AngleXZ),0d,Math.Cos(AngleXZ),0d,dragOrigin.X,0d,dragOrigin.Z,1d);
panDirection=Vector3D.Multiply(edgeVectorZ,projectionMatrix);
panDirection=Vector3D.Multiply(panDirection,viewMatrix);
upVector=Vector3D.Multiply(edgeVectorX,projectionMatrix);
upVector=Vector3D.Multiply(upVector,viewMatrix);
Vector3D offset=Vector3D.Subtract(panDirection,upVector);
offset=Vector3D.Multiply(0.5,offset);
Point3D point=Vector3D.Add(offset,dragOrigin);
forwardVector=new Vector3D(point.X-CameraPosX,point.Y-CameraPosY,point.Z-CameraPosZ);
offset=Vector3D.Add(panDirection,upVector);
offset.Negate();
offset=Vector3D.Multiply(0.5,offset);
point=Vector3D.Add(offset,dragOrigin);
offsetVector=new Vector3D(point.X-CameraPosX,point.Y-CameraPosY,point.Z-CameraPosZ);
offset=Vector3D.Add(panDirection,upVector);
offset=Vector3D.Multiply(0.5,offset);
point=Vector3D.Add(offset,dragOrigin);
lightDirection=new Vector3D(point.X-CameraPosX,point.Y-CameraPosY,point.Z-CameraPosZ);
offset=Vector3D.Subtract(panDirection,upVector);
offset.Negate();
offset=Vector3D.Multiply(0.5,offset);
point=Vector3D.Add(offset,dragOrigin);
zoomVector=new Vector3D(point.X-CameraPosX,point.Y-CameraPosY,point.Z-CameraPosZ);
}
/// <summary>
/// The camera counts as inside when all four angle tests on the corner vectors agree. Inside,
/// IsCameraAbove is set true unless Cameraposition is None. Outside, IsCameraAbove is set false and
/// one of eight edge positions is chosen.
/// </summary>
private void UpdateCameraPosition() {
ComputeCameraVectors();
bool outside;
if(Vector3D.AngleBetween(panDirection,offsetVector)>90d&&Vector3D.AngleBetween(upVector,forwardVector)>90d&&Vector3D.AngleBetween(panDirection,lightDirection)<90d) {
outside=!(Vector3D.AngleBetween(upVector,zoomVector)<90d);
}else {
outside=true;
}
bool check=outside;
if(!check) {
check=Cameraposition==Enumerations.Positions.None;
if(!check)plateState.IsCameraAbove=true;
}else {
plateState.IsCameraAbove=false;
// An angle under 90° between upVector and offsetVector selects the Left positions. Within them,
// the angles from panDirection to offsetVector and then to forwardVector pick Bottom, Center or
// Top.
check=!(Vector3D.AngleBetween(upVector,offsetVector)<90d);
if(!check) {
check=!(Vector3D.AngleBetween(panDirection,offsetVector)<90d);
if(!check) {
check=Cameraposition==Enumerations.Positions.LeftBottom;
// Cameraposition is written only when it differs, so its setter runs only on a real change.
if(!check)Cameraposition=Enumerations.Positions.LeftBottom;
}else {
check=!(Vector3D.AngleBetween(panDirection,forwardVector)<90d);
if(!check) {
check=Cameraposition==Enumerations.Positions.LeftCenter;
if(!check)Cameraposition=Enumerations.Positions.LeftCenter;
}else {
check=Cameraposition==Enumerations.Positions.LeftTop;
if(!check)Cameraposition=Enumerations.Positions.LeftTop;
}
}
}else {
// With panDirection more than 90° from lightDirection, upVector against lightDirection picks
// CenterTop or RightTop. Otherwise panDirection against zoomVector separates RightCenter from the
// two Bottom positions.
check=!(Vector3D.AngleBetween(panDirection,lightDirection)>90d);
if(!check) {
check=!(Vector3D.AngleBetween(upVector,lightDirection)<90d);
if(!check) {
check=Cameraposition==Enumerations.Positions.CenterTop;
if(!check)Cameraposition=Enumerations.Positions.CenterTop;
}else {
check=Cameraposition==Enumerations.Positions.RightTop;
if(!check)Cameraposition=Enumerations.Positions.RightTop;
}
}else {
check=!(Vector3D.AngleBetween(panDirection,zoomVector)<90d);
if(!check) {
check=!(Vector3D.AngleBetween(upVector,zoomVector)<90d);
if(!check) {
check=Cameraposition==Enumerations.Positions.CenterBottom;
if(!check)Cameraposition=Enumerations.Positions.CenterBottom;
}else {
check=Cameraposition==Enumerations.Positions.RightBottom;
if(!check)Cameraposition=Enumerations.Positions.RightBottom;
}
}else {
check=Cameraposition==Enumerations.Positions.RightCenter;
if(!check)Cameraposition=Enumerations.Positions.RightCenter;
}
}
}
}
}
/// <summary>
/// Sorts AngleXZ, in radians, into four sectors. The open interval (-π/4, π/4) gives Down, values
/// beyond ±3π/4 give Top, and (π/4, 3π/4) gives Left. Everything else gives Right, including
/// exactly π/4, -π/4, 3π/4 and -3π/4. shapes.AngleXZ is updated only when the sector changes.
/// </summary>
private void UpdateAnglePosition() {
bool check=!(AngleXZ>-0.7853981633974483)||!(AngleXZ<0.7853981633974483);
if(!check) {
check=AnglePositions==Enumerations.AnglePositions.Down;
if(!check) {
shapes.AngleXZ=AngleXZ;
AnglePositions=Enumerations.AnglePositions.Down;
}
}else {
check=!(AngleXZ>2.356194490192345)&&!(AngleXZ<-2.356194490192345);
if(!check) {
check=AnglePositions==Enumerations.AnglePositions.Top;
if(!check) {
shapes.AngleXZ=AngleXZ;
AnglePositions=Enumerations.AnglePositions.Top;
}
}else {
check=!(AngleXZ>0.7853981633974483)||!(AngleXZ<2.356194490192345);
if(!check) {
check=AnglePositions==Enumerations.AnglePositions.Left;
if(!check) {
shapes.AngleXZ=AngleXZ;
AnglePositions=Enumerations.AnglePositions.Left;
}
}else {
check=AnglePositions==Enumerations.AnglePositions.Right;
if(!check) {
shapes.AngleXZ=AngleXZ;
AnglePositions=Enumerations.AnglePositions.Right;
}
}
}
}
}
/// <summary>
/// Buttons other than Left, Right and Middle, such as the extended buttons, map to Other.
/// </summary>
private static Enumerations.MouseButton ToPlateMouseButton(MouseButton button) {
switch(button) {
case MouseButton.Left:
return Enumerations.MouseButton.Left;
case MouseButton.Right:
return Enumerations.MouseButton.Right;
case MouseButton.Middle:
return Enumerations.MouseButton.Middle;
default:
return Enumerations.MouseButton.Other;
}
}
/// <summary>
/// Maps the hit visual's type to a location type and id. The cursor changes only while the mouse is
/// not captured, so a captured drag keeps its cursor. Any other hit gives NotOnPlate with id 0.
/// </summary>
private Enumerations.LocationType GetLocationFromHit(HitTestResult hitResult,out int locationId) {
Enumerations.LocationType locationType;
PlateMarker3D marker;
PlateVisual plateVisual;
PlateShape3D shape;
LocatedMarker located;
Plate3DShape plateShape;
bool check=!(hitResult.VisualHit is PlateMarker3D);
if(!check) {
marker=(PlateMarker3D)hitResult.VisualHit;
locationId=(int)marker.Id;
locationType=Enumerations.LocationType.Position;
check=isMouseCaptured;
if(!check)this.Cursor=PosMouseCursor;
}else {
check=!(hitResult.VisualHit is PlateVisual);
if(!check) {
plateVisual=(PlateVisual)hitResult.VisualHit;
locationId=(int)plateVisual.Id;
locationType=Enumerations.LocationType.Position;
check=isMouseCaptured;
if(!check)this.Cursor=PosMouseCursor;
}else {
check=!(hitResult.VisualHit is PlateShape3D);
if(!check) {
shape=(PlateShape3D)hitResult.VisualHit;
locationId=(int)shape.Id;
locationType=Enumerations.LocationType.Position;
check=isMouseCaptured;
if(!check)this.Cursor=PosMouseCursor;
}else {
check=!(hitResult.VisualHit is LocatedMarker);
if(!check) {
located=(LocatedMarker)hitResult.VisualHit;
locationId=(int)located.Id;
locationType=located.LocType;
check=isMouseCaptured;
if(!check)this.Cursor=Cursors.Arrow;
}else {
// For a text hit, a second hit test runs at lastMousePosition through OnHitTestResult and its
// result is read from hitTarget. Only a LocatedMarker there yields a location.
check=!(hitResult.VisualHit is PlanarText||hitResult.VisualHit is RibbonText);
if(!check) {
isDragging=true;
VisualTreeHelper.HitTest(this,null,new HitTestResultCallback(OnHitTestResult),new PointHitTestParameters(lastMousePosition));
while(isDragging&&hitTarget!=null) {
System.Threading.Thread.Sleep(200);
}
check=!(hitTarget is LocatedMarker);
if(!check) {
locationId=(int)((LocatedMarker)hitTarget).Id;
locationType=((LocatedMarker)hitTarget).LocType;
check=isMouseCaptured;
if(!check)this.Cursor=Cursors.Arrow;
}else {
locationId=0;
locationType=Enumerations.LocationType.NotOnPlate;
check=isMouseCaptured;
if(!check)this.Cursor=Cursors.Arrow;
}
// hitTarget is cleared so a later text hit cannot reuse this target.
hitTarget=null;
}else {
check=!(hitResult.VisualHit is Plate3DShape);
if(!check) {
plateShape=(Plate3DShape)hitResult.VisualHit;
locationId=(int)plateShape.Id;
locationType=Enumerations.LocationType.Position;
check=isMouseCaptured;
if(!check)this.Cursor=PosMouseCursor;
}else {
locationId=0;
locationType=Enumerations.LocationType.NotOnPlate;
check=isMouseCaptured;
if(!check)this.Cursor=Cursors.Arrow;
}
}
}
}
}
}
return locationType;
}
private void OnPlateMouseDown(HitTestResult hitResult,MouseButton button) {
int locationId;
Enumerations.LocationType locationType=GetLocationFromHit(hitResult,out locationId);
if(LocationMouseDown!=null)LocationMouseDown(ToPlateMouseButton(button),locationType,locationId);
}
private void OnPlateMouseUp(HitTestResult hitResult,MouseButton button) {
int locationId;
Enumerations.LocationType locationType=GetLocationFromHit(hitResult,out locationId);
if(LocationMouseUp!=null)LocationMouseUp(ToPlateMouseButton(button),locationType,locationId);
}
/// <summary>
/// The hover event fires only when the location type or id changes, or when showPlateFrame forces
/// it. The flag is cleared afterwards, so the forcing works once.
/// </summary>
private void OnPlateMouseMove(HitTestResult hitResult) {
int locationId;
Enumerations.LocationType locationType=GetLocationFromHit(hitResult,out locationId);
bool unchanged=defaultLocation==locationType&&locationId==lastLocationId&&!showPlateFrame;
if(!unchanged) {
defaultLocation=locationType;
lastLocationId=locationId;
unchanged=LocationHovered==null;
if(!unchanged)LocationHovered(locationType,locationId);
unchanged=!showPlateFrame;
if(!unchanged)showPlateFrame=false;
}
}
/// <summary>
/// Raises LocationDoubleClicked with the mapped button, location type and id, if a handler is
/// attached.
/// </summary>
private void OnPlateMouseClick(HitTestResult hitResult,MouseButton button) {
int locationId;
Enumerations.LocationType locationType=GetLocationFromHit(hitResult,out locationId);
if(LocationDoubleClicked!=null)LocationDoubleClicked(ToPlateMouseButton(button),locationType,locationId);
}
/// <summary>
/// The interval is read from HoverTextInterval in milliseconds on every start, so a changed value
/// takes effect the next time the timer starts.
/// </summary>
private void StartHoverTimer() {
isShapeDragging=true;
dragState=5;
hoverTimer.Interval=TimeSpan.FromMilliseconds(HoverTextInterval);
hoverTimer.Start();
}
}
}
