/*
 * Wraps a three-dimensional plate view as a WPF control by keeping two objects in step: a
 * PlateData model holding the plate's settings and per-position values, and a PlateControlBox3D
 * view placed in MainGrid that renders them. Most setters check their argument, write it to
 * plateData first and then push the stored value to plateView, so the model holds what Save and
 * PlateControlXML read back. While BatchMode is on, changes that would rebuild the view set
 * IsRedrawAllRequired instead. The data type (Numeric, Textual, XYList, XYZList) decides which
 * PlateData subclass is live and which members may be called, and most per-position methods check
 * positions against 1 to PositionsDown times PositionsAcross. Property notifications and mouse
 * events from the view are relayed to users of this control.
 */
using System;
using System.Windows;
using NormeRex.Desktop.PlateControl.Control3D;
using NormeRex.Desktop.PlateControl.BaseClasses;
using NormeRex.Desktop.PlateControl.LocationType;
using NormeRex.Desktop.PlateControl.Base;
using System.ComponentModel;
using System.Windows.Controls;
using NormeRex.Desktop.PlateControl.PlateControlData;
using NormeRex.Desktop.PlateControl.Enumerations;
using NormeRex.Desktop.PlateControl.NumericFormats;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;

using System.IO;
namespace NormeRex.Desktop.PlateControl
{
    /// <summary>
    /// Interaction logic for PlateControl3D.xaml
    /// </summary>
    public sealed partial class PlateControl3D : BasicPlateControl, INotifyPropertyChanged

    {

        /// <summary>
        /// The model behind the control: a PlateDataNumeric for Numeric and Textual types, a
        /// PlateDataXY for XYList and a PlateDataXYZ for XYZList. Many members cast it to one of
        /// these after checking the type, so replacing it must keep the instance class matching
        /// PlateControlDataType.
        /// </summary>
        private PlateData plateData;
        /// <summary>
        /// The single rendering child of MainGrid; it gets every accepted change after plateData is
        /// updated, and it alone holds camera, projection and view-state settings.
        /// </summary>
        private PlateControlBox3D plateView;
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Starts with an empty numeric model and a fresh view, so a new control behaves as the
        /// Numeric type until PlateControlDataType is set.
        /// </summary>
        public PlateControl3D()
        {
            this.InitializeComponent();
            this.plateData = new PlateDataNumeric();
            this.plateView = new PlateControlBox3D();

            // MainGrid is cleared first so that the view becomes its only child, which SaveAsImage
            // and the SizeChanged handler rely on when they size and render the grid.
            this.MainGrid.Children.Clear();
            this.MainGrid.Children.Add(plateView);

            // Subscribing here relays every PropertyChanged raised by the view through this
            // control's own PropertyChanged event, with this control as sender.
            this.plateView.PropertyChanged += new PropertyChangedEventHandler(plateControl_PropertyChanged);
            // IsInitial is set only after the view is in the grid and the handler is attached.
            plateView.IsInitial = true;
        }


        /// <summary>
        /// Same set-up as the parameterless constructor, then loads the given string through Load
        /// before the relay handler is attached, so view notifications raised during that load are
        /// not re-raised by this control.
        /// </summary>
        public PlateControl3D(string xmlValue)
        {
            this.InitializeComponent();
            this.plateData = new PlateDataNumeric();
            this.plateView = new PlateControlBox3D();

            this.MainGrid.Children.Clear();
            this.MainGrid.Children.Add(plateView);

            // Load replaces plateData, so the numeric model created above is discarded when
            // loading succeeds.
            this.Load(xmlValue);

            this.plateView.PropertyChanged += new PropertyChangedEventHandler(plateControl_PropertyChanged);
            plateView.IsInitial = true;
        }



        /// <summary>
        /// Projection state is kept only on the view; plateData does not store it.
        /// </summary>
        public override bool ProjectionMode
        {
            get
            {
                return plateView.ProjectionMode;
            }
            set
            {
                plateView.ProjectionMode = value;
            }
        }
        /// <summary>
        /// Dirty state belongs to the view; setters here mark it and Redraw clears it after a full
        /// reload.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                return plateView.IsDirty;
            }
        }
        /// <summary>
        /// The flag is stored in plateData and copied to the view, so Load, which replaces
        /// plateData, also replaces the current batch setting with the loaded one.
        /// </summary>
        public override bool BatchMode
        {
            get
            {
                return this.plateData.BatchMode;
            }
            set
            {
                this.plateData.BatchMode = value;
                this.plateView.BatchMode = this.plateData.BatchMode;
            }
        }
        /// <summary>
        /// The getter serialises the current model; the setter rebuilds plateData from the string
        /// only when a model already exists, and always stores the string in the
        /// PlateControlXMLProperty dependency property.
        /// </summary>
        public override string PlateControlXML
        {
            get
            {
                if (this.plateData != null)
                {
                    return (this.plateData.PlateControlXML);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (this.plateData != null) { this.plateData = PlateData.Load(value); }
                this.SetValue(PlateControlXMLProperty, value);
            }
        }
        /// <summary>
        /// Point mode exists only for the XYList and XYZList types; reading or writing it for
        /// Numeric or Textual data throws InvalidOperationException.
        /// </summary>
        public override bool PointMode
        {
            get
            {
                if (IsXYList)
                {
                    return ((PlateDataXY)this.plateData).PointMode;
                }
                else if (IsXYZList)
                {
                    return ((PlateDataXYZ)this.plateData).PointMode;
                }
                else
                {
                    throw new System.InvalidOperationException();
                }

            }
            set
            {
                if (IsXYList || IsXYZList)
                {
                    if (this.IsXYList) { ((PlateDataXY)this.plateData).PointMode = value; };
                    if (this.IsXYZList) { ((PlateDataXYZ)this.plateData).PointMode = value; };
                    this.plateView.PointMode = value;
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
        /// <summary>
        /// Readable and writable only while PointMode is on; for XYList data the Z component cannot
        /// be chosen, because an XY model has no third value.
        /// </summary>
        public override PointDataType PointData
        {
            get
            {
                if (this.PointMode)
                {
                    if (IsXYList) { return ((PlateDataXY)this.plateData).PointData; }
                    if (IsXYZList) { return ((PlateDataXYZ)this.plateData).PointData; }
                }
                throw new System.InvalidOperationException();


            }
            set
            {
                if (this.PointMode)
                {
                    if (IsXYList)
                    {
                        // An XY model has only X and Y, so asking for Z throws and leaves both
                        // model and view unchanged.
                        if (value != PointDataType.Z)
                        {
                            ((PlateDataXY)this.plateData).PointData = value;
                            this.plateView.PointData = ((PlateDataXY)this.plateData).PointData;
                        }
                        else
                        {
                            throw new System.InvalidOperationException();
                        }
                    }
                    if (IsXYZList)
                    {
                        ((PlateDataXYZ)this.plateData).PointData = value;
                        this.plateView.PointData = ((PlateDataXYZ)this.plateData).PointData;
                    }
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
        /// <summary>
        /// Exposed as 1-based while the model and view store it 0-based: setting PointNum to 3
        /// stores 2 in plateData and the view, and the getter returns 2 + 1 = 3. Outside point mode
        /// the getter returns 0 instead of throwing.
        /// </summary>
        public override uint PointNum
        {
            get
            {
                if (this.PointMode)
                {
                    if (IsXYList)
                    {
                        return (((PlateDataXY)this.plateData).PointNum + 1);
                    }
                    if (IsXYZList)
                    {
                        return (((PlateDataXYZ)this.plateData).PointNum + 1);
                    }
                }
                return (0);
            }
            set
            {
                if (this.PointMode)
                {
                    if (IsXYList || IsXYZList)
                    {
                        // Zero is rejected because the 0-based stored value would be value - 1,
                        // which for a uint would wrap round to its maximum.
                        if (value == 0) { throw new System.ArgumentOutOfRangeException("value"); }
                        if (this.IsXYList) { ((PlateDataXY)this.plateData).PointNum = value - 1; }
                        else if (this.IsXYZList) { ((PlateDataXYZ)this.plateData).PointNum = value - 1; }
                        this.plateView.PointNum = value - 1;
                    }
                    else
                    {
                        throw new System.InvalidOperationException();
                    }
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
        /// <summary>
        /// Only meaningful for list data; for Numeric or Textual types both getter and setter throw
        /// InvalidOperationException.
        /// </summary>
        public override bool RelativeCharts
        {
            get
            {
                if (IsXYList) return ((PlateDataXY)this.plateData).RelativeCharts;
                if (IsXYZList) return ((PlateDataXYZ)this.plateData).RelativeCharts;
                throw new System.InvalidOperationException();
            }
            set
            {
                if (IsXYList || IsXYZList)
                {
                    if (IsXYList) ((PlateDataXY)this.plateData).RelativeCharts = value;
                    if (IsXYZList) ((PlateDataXYZ)this.plateData).RelativeCharts = value;
                    this.plateView.RelativeCharts = value;
                }
                else
                {
                    throw new System.InvalidOperationException();

                }

            }
        }
        /// <summary>
        /// Accepts a percentage from 0 to 100 inclusive; any other value throws and leaves the
        /// model unchanged.
        /// </summary>
        public override int PosOuterSize
        {
            get
            {
                return (this.plateData.PosOuterSize);
            }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    plateData.PosOuterSize = value;
                    // Only marks the view dirty; the new size appears after the next Redraw or
                    // after another change that reloads the view.
                    this.plateView.IsDirty = true;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException("value");
                }
            }
        }
        public override bool DisplayHeaders
        {
            get
            {
                return (this.plateData.DisplayHeaders);
            }
            set
            {
                this.plateData.DisplayHeaders = value;
                this.plateView.DisplayHeaders = this.plateData.DisplayHeaders;
            }
        }
        /// <summary>
        /// Must be greater than zero; zero or a negative size throws ArgumentOutOfRangeException
        /// before anything is stored.
        /// </summary>
        public override double FontSizeTarget
        {
            get
            {
                return (this.plateData.FontSizeTarget);
            }
            set
            {
                if (value > 0)
                {
                    this.plateData.FontSizeTarget = value;
                    this.plateView.FontSizeTarget = this.plateData.FontSizeTarget;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException("value");
                }
            }
        }
        public override double FontSizeActual
        {
            get
            {
                return (this.plateData.FontSizeTarget);
            }
        }




        /// <summary>
        /// Position shapes apply only to Numeric and Textual data; list types throw on write,
        /// though the stored shape can still be read.
        /// </summary>
        public override PlateControlPosShape PosShape
        {
            get
            {
                return (this.plateData.PosShape);
            }
            set
            {
                if (plateData.PlateControlDataType == PlateControlDataType.Numeric ||
                    plateData.PlateControlDataType == PlateControlDataType.Textual)
                {
                    this.plateData.PosShape = value;
                    this.plateView.PosShape = this.plateData.PosShape;
                }
                else
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
        public string HoverText { get; set; }
        /// <summary>
        /// Read-only view of the base flag that batch-mode setters raise when a full redraw has
        /// been put off.
        /// </summary>
        public bool RedrawAllRequiredCheck
        {
            get
            {
                return (this.IsRedrawAllRequired);
            }
        }



        /// <summary>
        /// Default is 1.0; the callback writes the new value through the Opacity property below, so
        /// values set through the dependency property reach the view and pass its 0 to 1 range
        /// check.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty =
           DependencyProperty.Register("Opacity", typeof(double),
               typeof(PlateControl3D),
               new PropertyMetadata(1.0, new PropertyChangedCallback(OpacityChanged)));

        /// <summary>
        /// Hides the inherited Opacity so the control itself is not faded; the value goes to the
        /// view instead and must lie in 0 to 1 inclusive.
        /// </summary>
        public new double Opacity
        {
            get
            {
                return (this.plateView.Opacity);
            }
            set
            {
                if (value >= 0 && value <= 1)
                {
                    this.plateView.Opacity = value;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException("value");
                }
            }
        }
        /// <summary>
        /// Outline and ZScale are written to the model and the view with the same value and have no
        /// range or type checks.
        /// </summary>
        public bool Outline
        {
            get
            {
                return (this.plateData.Outline);
            }
            set
            {
                this.plateData.Outline = value;
                this.plateView.Outline = value;
            }
        }
        public bool ZScale
        {
            get
            {
                return (this.plateData.ZScale);
            }
            set
            {
                this.plateData.ZScale = value;
                this.plateView.ZScale = value;
            }
        }
        /// <summary>
        /// The setter only stores the value in the dependency property; plateData is updated by
        /// setPositionsDown, which reads that stored value, and the getter reads plateData.
        /// </summary>
        public override int PositionsDown
        {
            get { return plateData.PositionsDown; }
            set
            {
                // Storing into the dependency property rather than into plateData keeps all
                // changes to the row count on one path, which ends in setPositionsDown.
                this.SetValue(PositionsDownProperty, value);
            }
        }
        public override int PositionsAcross
        {
            get { return plateData.PositionsAcross; }
            set
            {
                this.SetValue(PositionsAcrossProperty, value);
            }
        }
        /// <summary>
        /// Changing between incompatible types replaces plateData with a new model of the matching
        /// class, carrying over the general parameters and dropping every point; Numeric to
        /// Textual, or no change, only relabels the existing model.
        /// </summary>
        public override PlateControlDataType PlateControlDataType
        {
            get { return plateData.PlateControlDataType; }
            set
            {

                // Compatible means the same type or Numeric to Textual, both of which can keep the
                // PlateDataNumeric instance and its values.
                if (!this.checkDataTypesCompatibility(this.plateData.PlateControlDataType, value))
                {
                    // Points are removed before copying parameters so that the copy holds settings
                    // only, not per-position data tied to the old type.
                    this.plateData.RemoveAllPoints();


                    // The temporary numeric model only holds the parameters while plateData is
                    // being replaced; it is discarded once they are copied into the new model.
                    PlateData plateDataF = new PlateDataNumeric();
                    plateDataF.LoadParameterFromObject(plateData);

                    // A value outside the four listed types leaves the old model in place, which
                    // then still receives the copied parameters and the new type label.
                    if (value == PlateControlDataType.XYList)
                        this.plateData = new PlateDataXY();
                    else if (value == PlateControlDataType.XYZList)
                        this.plateData = new PlateDataXYZ();
                    else if (value == PlateControlDataType.Numeric || value == PlateControlDataType.Textual)
                        this.plateData = new PlateDataNumeric();

                    // Parameters are copied before the type is set, so the type label written next
                    // is not overwritten by the one held in the temporary copy.
                    plateData.LoadParameterFromObject(plateDataF);
                    plateData.PlateControlDataType = value;

                    // Textual data is shown only from the top, and this runs after the model's
                    // type is set to Textual, so the ViewState3d setters' Textual check accepts
                    // ViewTopWhole here.
                    if (value == PlateControlDataType.Textual)
                    {
                        this.ViewState3dInit = ViewState3d.ViewTopWhole;
                        this.ViewState3dLoad = ViewState3d.ViewTopWhole;
                    }

                    // Outside batch mode the view is rebuilt at once from the new model and its
                    // XML; in batch mode only the redraw-needed flag is raised.
                    if (!plateData.BatchMode)
                    {
                        plateView.Load(plateData, this.PlateControlXML);
                    }
                    else
                    {
                        IsRedrawAllRequired = true;
                    }
                }
                else
                {
                    // Compatible change: the model keeps its positions and values, and only its
                    // type label changes, with no view reload here.
                    plateData.PlateControlDataType = value;
                }
            }
        }
        /// <summary>
        /// The X extent of the XYZ grid; reads return 0 for other types, and writes below 1 throw
        /// for every type while other valid writes are ignored unless the type is XYZList.
        /// </summary>
        public override int XYZMaxX
        {
            get
            {
                if (IsXYZList)
                {
                    return ((PlateDataXYZ)plateData).XYZMaxX;
                }
                return 0;
            }
            set
            {

                if (value < 1)
                {
                    throw new System.ArgumentOutOfRangeException("value");
                }
                if (IsXYZList)
                {
                    ((PlateDataXYZ)plateData).XYZMaxX = value;
                    // Outside batch mode the view is marked dirty and Redraw reloads it, since
                    // changing the grid extent affects the whole plate rather than one position.
                    if (!this.BatchMode)
                    {
                        plateView.IsDirty = true;
                        this.Redraw(); ;
                    }
                    else
                    {
                        IsRedrawAllRequired = true;
                    }
                }

            }
        }
        public override int XYZMaxY
        {
            get
            {
                if (IsXYZList)
                {
                    return ((PlateDataXYZ)plateData).XYZMaxY;
                }
                return 0;
            }
            set
            {

                if (value < 1)
                {
                    throw new System.ArgumentOutOfRangeException("value");
                }
                if (IsXYZList)
                {
                    ((PlateDataXYZ)plateData).XYZMaxY = value;
                    if (!this.BatchMode)
                    {
                        plateView.IsDirty = true;
                        this.Redraw(); ;
                    }
                    else
                    {
                        IsRedrawAllRequired = true;
                    }
                }

            }
        }

        /// <summary>
        /// Only Numeric data carries a number format; other types read back Auto and throw on
        /// write.
        /// </summary>
        public override NumericFormat NumericFormat
        {
            get
            {
                if (plateData.PlateControlDataType == PlateControlDataType.Numeric)
                    return (plateData.NumericFormat);
                return (NumericFormat.Auto);
            }

            set
            {
                if (plateData.PlateControlDataType == PlateControlDataType.Numeric)
                {
                    plateData.NumericFormat = value;
                    plateView.NumericFormat = plateData.NumericFormat;
                }
                else
                {
                    throw new System.InvalidOperationException("value");
                }
            }
        }
        /// <summary>
        /// The minimum allowed depends on the current format: FixedWidth and SigFigs need at least
        /// 1, other formats accept 0 upwards. For non-Numeric types NumericFormat reads Auto, so 0
        /// passes the check but the value is then not stored.
        /// </summary>
        public override int NumericFormatData
        {
            get
            {
                if (plateData.PlateControlDataType == PlateControlDataType.Numeric)
                {
                    return plateData.NumericFormatData;
                }
                return 0;
            }
            set
            {
                if (this.NumericFormat == NormeRex.Desktop.PlateControl.Enumerations.NumericFormat.FixedWidth ||
                this.NumericFormat == NormeRex.Desktop.PlateControl.Enumerations.NumericFormat.SigFigs)
                {
                    if (value <= 0)
                        throw new System.ArgumentOutOfRangeException("value");
                }
                else if (value < 0) throw new System.ArgumentOutOfRangeException("value");
                // A value that passed the range check is dropped without an error when the data
                // type is not Numeric.
                if (plateData.PlateControlDataType == PlateControlDataType.Numeric)
                {
                    plateData.NumericFormatData = value;
                    plateView.NumericFormatData = plateData.NumericFormatData;
                }
            }
        }
        public override FontFamily FontFamily
        {
            get
            {
                return (plateData.FontFamily);
            }
            set
            {
                plateData.FontFamily = value;
                this.plateView.FontFamily = this.plateData.FontFamily;
            }
        }



        /// <summary>
        /// Colour, font and selection setters follow the same pattern: store in plateData, then
        /// give the view the value read back from plateData.
        /// </summary>
        public override Color DataColour
        {
            get
            {
                return (this.plateData.DataColour);
            }
            set
            {
                this.plateData.DataColour = value;
                this.plateView.DataColour = this.plateData.DataColour;
            }
        }
        public override SelectingMode SelectionMode
        {
            get
            {
                return (this.plateData.SelectionMode);
            }
            set
            {
                this.plateData.SelectionMode = value;
                this.plateView.SelectionMode = plateData.SelectionMode;
            }
        }
        public override Color HeaderColour
        {
            get
            {
                return (this.plateData.HeaderColour);
            }
            set
            {
                this.plateData.HeaderColour = value; ;
                this.plateView.HeaderColour = value;
            }
        }

        /// <summary>
        /// In batch mode the colour is kept in the model only and the view picks it up on the later
        /// full redraw.
        /// </summary>
        public override Color PlateColour
        {
            get
            {
                return (this.plateData.PlateColour);
            }
            set
            {
                this.plateData.PlateColour = value;
                if (!this.BatchMode)
                {
                    this.plateView.PlateColour = value;
                }
                else
                {
                    IsRedrawAllRequired = true;
                }
            }
        }

        /// <summary>
        /// The background is painted on MainGrid, not passed to the view, so it fills the space the
        /// SizeChanged handler leaves around the view.
        /// </summary>
        public override Color BackgroundColour
        {
            get
            {
                return (this.plateData.BackgroundColour);
            }
            set
            {
                this.plateData.BackgroundColour = value;


                if (!this.BatchMode)
                {
                    this.MainGrid.Background = new SolidColorBrush(value);
                }
                else
                {
                    IsRedrawAllRequired = true;
                }
            }
        }

        /// <summary>
        /// Camera position and direction are held only by the view; the Get*Camera* methods below
        /// report the limits the view places on them.
        /// </summary>
        public double CameraPosX
        {
            get
            {
                return (this.plateView.CameraPosX);
            }
            set
            {
                this.plateView.CameraPosX = value;
            }
        }
        public double CameraPosY
        {
            get
            {
                return (this.plateView.CameraPosY);
            }
            set
            {
                this.plateView.CameraPosY = value;
            }
        }
        public double CameraPosZ
        {
            get
            {
                return (this.plateView.CameraPosZ);
            }
            set
            {
                this.plateView.CameraPosZ = value;
            }
        }
        public double CameraDirectionX
        {
            get
            {
                return (this.plateView.CameraDirectionX);
            }
            set
            {
                this.plateView.CameraDirectionX = value;
            }
        }
        public double CameraDirectionY
        {
            get
            {
                return (this.plateView.CameraDirectionY);
            }
            set
            {
                this.plateView.CameraDirectionY = value;
            }
        }
        public double CameraDirectionZ
        {
            get
            {
                return (this.plateView.CameraDirectionZ);
            }
            set
            {
                this.plateView.CameraDirectionZ = value;
            }
        }


        /// <summary>
        /// Stores both the converted cursor for the view and the cursor's name as text; the getter
        /// rebuilds the enumeration value from that text.
        /// </summary>
        public override NormeRex.Desktop.PlateControl.Enumerations.Cursor PosMouseCursor
        {
            get
            {
                return getCursorFromString(this.plateData.PosMouseCursorStr);
            }
            set
            {
                // The converted cursor is stored before the name, and the view gets the converted
                // form from plateData rather than the enumeration value.
                plateData.PosMouseCursor = getPosMouseCursor(value);
                plateData.PosMouseCursorStr = value.ToString();
                this.plateView.PosMouseCursor = plateData.PosMouseCursor;
            }
        }


        /// <summary>
        /// Rack style, like the camera settings, is held only by the view and is not written to
        /// plateData.
        /// </summary>
        public override bool IsRackStyle
        {
            get { return plateView.IsRackStyle; }
            set { plateView.IsRackStyle = value; }
        }
        /// <summary>
        /// For Textual data only ViewTopWhole is accepted; any other view state throws
        /// InvalidOperationException without changing the view.
        /// </summary>
        public ViewState3d ViewState3dInit
        {
            get
            {
                return this.plateView.ViewState3dInit;
            }
            set
            {
                if (this.PlateControlDataType == PlateControlDataType.Textual)
                {
                    if (value != ViewState3d.ViewTopWhole) throw new System.InvalidOperationException();
                    plateView.ViewState3dInit = value;
                }
                else
                {
                    plateView.ViewState3dInit = value;
                }
            }
        }
        public ViewState3d ViewState3dLoad
        {
            get { return this.plateView.ViewState3dLoad; }
            set
            {
                if (this.PlateControlDataType == PlateControlDataType.Textual)
                {
                    if (value != ViewState3d.ViewTopWhole) throw new System.InvalidOperationException();
                    this.plateView.ViewState3dLoad = value;
                }
                else
                {
                    this.plateView.ViewState3dLoad = value;
                }
            }
        }

        #region Methods



        /// <summary>
        /// Returns true only when the model can keep its current PlateData instance: same type, or
        /// Numeric becoming Textual. Textual back to Numeric counts as incompatible and clears all
        /// points.
        /// </summary>
        private bool checkDataTypesCompatibility(PlateControlDataType baseType, PlateControlDataType newType)
        {
            if (baseType == newType) return true;
            if (baseType == PlateControlDataType.Numeric && newType == PlateControlDataType.Textual)
                return true;
            return false;
        }
        /// <summary>
        /// Reloads the view from the whole model only when something marked it dirty, then clears
        /// the flag, so repeated calls with no change do no work.
        /// </summary>
        public override void Redraw()
        {
            if (this.IsDirty)
            {
                this.plateView.Load(plateData, PlateControlXML);
                this.plateView.IsDirty = false;
            }
        }
        /// <summary>
        /// Unlike Redraw this reloads whether or not the view is dirty, but does nothing in batch
        /// mode.
        /// </summary>
        protected override void Reload()
        {
            if (!this.BatchMode)
            {
                plateView.Load(plateData, PlateControlXML);
            }
        }



        /// <summary>
        /// Replaces the whole model from the given string and rebuilds the view from it, with the
        /// view's IsLoading flag set only for the duration of that rebuild.
        /// </summary>
        public override void Load(string strFilename)
        {
            this.plateData = PlateData.Load(strFilename);
            // Going through the BackgroundColour property repaints MainGrid, and because BatchMode
            // now reads the newly loaded model, a model loaded in batch mode only raises the
            // redraw flag.
            this.BackgroundColour = plateData.BackgroundColour;
            plateView.IsLoading = true;
            plateView.Load(this.plateData, strFilename);
            plateView.IsLoading = false;

        }
        /// <summary>
        /// Saves the model, not the view, so camera and other view-only settings are not written by
        /// this call.
        /// </summary>
        public override void Save(string strFilename)
        {
            plateData.Save(strFilename);
        }
        /// <summary>
        /// Renders MainGrid as it is currently laid out into a PNG at 96 DPI, sized from its actual
        /// width and height in device-independent units.
        /// </summary>
        public override void SaveAsImage(string strFilename)
        {
            // The casts drop fractional sizes, so a grid 400.7 units wide gives a 400-pixel-wide
            // image.
            int width = (int)this.MainGrid.ActualWidth;
            int height = (int)this.MainGrid.ActualHeight;

            RenderTargetBitmap renderBitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            renderBitmap.Render(this.MainGrid);
            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Frames.Add(BitmapFrame.Create(renderBitmap));
            // FileMode.Create overwrites an existing file; the using block closes the stream even
            // if encoding fails.
            using (Stream fileStream = new FileStream(strFilename, FileMode.Create, FileAccess.Write))
            {
                pngImage.Save(fileStream);
            }


        }

        /// <summary>
        /// Text can be set only on Textual data, at a position from 1 to PositionsDown times
        /// PositionsAcross; an 8 by 12 plate accepts 1 to 96.
        /// </summary>
        public override void SetPointString(uint uPosition, string sData)
        {
            // The uint position is compared with the int product by widening both to long, so no
            // overflow or sign wrap happens in the comparison.
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            if (this.plateData.PlateControlDataType == PlateControlDataType.Textual)
            {
                this.plateData.SetPointString(uPosition, sData);

                this.plateView.SetPointString(uPosition, sData);
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        /// <summary>
        /// Adds one X,Y point at a position of an XYList plate, first to the model and then to the
        /// view; any other type throws.
        /// </summary>
        public override void AddPointXY(uint uPosition, double dX, double dY)
        {
            if (this.PlateControlDataType == PlateControlDataType.XYList)
            {
                if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
                {
                    throw new System.ArgumentOutOfRangeException("uPosition");
                }
                else
                {
                    plateData.AddPointXY(uPosition, dX, dY);
                    plateView.AddPointXY(uPosition, dX, dY);
                }

            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        /// <summary>
        /// For an XYZList plate, uX must lie in 1 to XYZMaxX and uY in 1 to XYZMaxY; with XYZMaxX
        /// of 10, uX of 10 is accepted and 11 throws for uX.
        /// </summary>
        public override void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ)
        {
            if (this.PlateControlDataType == PlateControlDataType.XYZList)
            {
                if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
                {
                    throw new System.ArgumentOutOfRangeException("uPosition");
                }
                // uX is unsigned, so the <= 0 test matches only zero.
                if ((uX <= 0) || (uX > ((PlateDataXYZ)plateData).XYZMaxX))
                {
                    throw new System.ArgumentOutOfRangeException("uX");
                }
                if ((uY <= 0) || (uY > ((PlateDataXYZ)plateData).XYZMaxY))
                {
                    throw new System.ArgumentOutOfRangeException("uY");
                }
                plateData.SetPointXYZ(uPosition, uX, uY, dZ);
                plateView.SetPointXYZ(uPosition, uX, uY, dZ);

            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }
        /// <summary>
        /// Clears every point from the model, then either reloads the view now or, in batch mode,
        /// leaves that for a later full redraw.
        /// </summary>
        public override void RemoveAllPoints()
        {
            this.plateData.RemoveAllPoints();

            if (!this.BatchMode)
            {
                this.plateView.IsDirty = true;
                // Clearing isFirstAnimated before the reload makes the view treat the next draw as
                // not yet animated.
                this.plateView.isFirstAnimated = false;
                this.Redraw(); ;
            }
            else
            {
                IsRedrawAllRequired = true;
            }
        }
        /// <summary>
        /// Numeric values are accepted only for the Numeric type; the position is checked before
        /// the model and view are changed, so a rejected call leaves both untouched.
        /// </summary>
        public override void SetPointNumeric(uint uPosition, double dData)
        {
            if (this.plateData.PlateControlDataType == PlateControlDataType.Numeric)
            {
                if ((uPosition < 1) || (((uPosition) > this.PositionsDown * this.PositionsAcross)))
                { throw new System.ArgumentOutOfRangeException("uPosition"); }

                plateData.SetPointNumeric(uPosition, dData);
                plateView.SetPointNumeric(uPosition, dData);
            }
            else
            {
                throw new System.InvalidOperationException();
            }
        }



        /// <summary>
        /// Zoom and projection commands pass straight to the view; only the Textual type is refused
        /// by the oblique and projection commands further down.
        /// </summary>
        public override void ViewZoomIn()
        {
            this.plateView.ViewZoomIn();
        }
        public override void ViewZoomOut()
        {
            this.plateView.ViewZoomOut();
        }
        public override void ViewTopWhole()
        {
            this.plateView.ViewTopWhole();
        }
        /// <summary>
        /// Only the upper bound is checked here, so position 0 is passed on to the view.
        /// </summary>
        public override void ViewZoomToDefault(uint uPosition)
        {
            if (uPosition > this.PositionsDown * this.PositionsAcross)
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            this.plateView.ViewZoomToDefault((int)uPosition);
        }
        /// <summary>
        /// Positions must lie from 1 to PositionsDown times PositionsAcross; the value is cast to
        /// int because the view addresses positions as int.
        /// </summary>
        public override void ViewShiftToPosition(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            this.plateView.ViewShiftToPosition((int)uPosition);
        }
        /// <summary>
        /// Textual plates stay in the top view, so oblique and projection changes throw for that
        /// type.
        /// </summary>
        public void ViewOblique()
        {
            if (this.PlateControlDataType != PlateControlDataType.Textual)
            {
                this.plateView.ViewOblique();
            }
            else
            {
                throw new System.InvalidOperationException("This method can not be applied to textual type.");
            }
        }
        public void ViewProjectionOff()
        {
            if (this.PlateControlDataType != PlateControlDataType.Textual)
            {
                this.plateView.ViewProjectionOff();
            }
            else
            {
                throw new System.InvalidOperationException("This method can not be applied to textual type.");
            }
        }
        public void ViewProjectionOn()
        {
            if (this.PlateControlDataType != PlateControlDataType.Textual)
            {
                this.plateView.ViewProjectionOn();
            }
            else
            {
                throw new System.InvalidOperationException("This method can not be applied to textual type.");
            }
        }


        /// <summary>
        /// The per-position getters read from the model only, after the same 1 to PositionsDown
        /// times PositionsAcross range check.
        /// </summary>
        public override Color GetOuterColour(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                return (plateData.GetOuterColour(uPosition));
            }
        }
        public override Color GetInnerColour(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                return (plateData.GetInnerColour(uPosition));
            }
        }
        public override Color GetPosDataColour(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                return (plateData.GetPosDataColour(uPosition));
            }
        }
        public override string GetPosHoverText(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                if (this.IsXYList)
                {
                    return this.plateData.GetPosHoverText(uPosition);
                }
                else if (this.IsXYZList)
                {
                    return this.plateData.GetPosHoverText(uPosition);
                }
                else
                {
                    return this.plateData.GetPosHoverText(uPosition);
                }
            }
        }
        public override bool GetPosIsCrossed(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                return (plateData.GetPosIsCrossed(uPosition));
            }
        }
        public override bool GetPosIsFlagged(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                return (plateData.GetPosIsFlagged(uPosition));
            }
        }
        public override bool GetPosIsHighlighted(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                return (plateData.GetPosIsHighlighted(uPosition));
            }
        }
        public override bool GetPosIsSelected(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                return (plateData.GetPosIsSelected(uPosition));
            }
        }
        public override bool GetPosIsFlashing(uint uPosition)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                return (plateData.GetPosIsFlashing(uPosition));
            }
        }
        /// <summary>
        /// Per-point queries apply only to XYList and XYZList data; they check the list type, then
        /// that the position exists, then that it holds point num.
        /// </summary>
        public override bool GetPointIsCrossed(uint uPosition, int num)
        {
            if (!IsXYList && !IsXYZList)
                throw new System.ArgumentOutOfRangeException("uPosition");

            // Runs before checkNumIsCorrect because the point check looks the position up and
            // reads its points.
            checkPositionIsCorrect(uPosition);
            checkNumIsCorrect(uPosition, num);
            if (this.IsXYList || this.IsXYZList)
            {
                return (plateData.GetPointIsCrossed(uPosition, num));
            }
            return (false);
        }
        public override bool GetPointIsFlagged(uint uPosition, int num)
        {
            if (!IsXYList && !IsXYZList)
                throw new System.ArgumentOutOfRangeException("uPosition");

            checkPositionIsCorrect(uPosition);
            checkNumIsCorrect(uPosition, num);
            if (this.IsXYList || this.IsXYZList)
            {
                return (plateData.GetPointIsFlagged(uPosition, num));
            }
            return (false);
        }
        public override bool GetPointIsHighlighted(uint uPosition, int num)
        {
            if (!IsXYList && !IsXYZList)
                throw new System.ArgumentOutOfRangeException("uPosition");
            checkPositionIsCorrect(uPosition);
            checkNumIsCorrect(uPosition, num);

            if (this.IsXYList || this.IsXYZList)
            {
                return (plateData.GetPointIsHighlighted(uPosition, num));
            }
            return (false);
        }
        public override bool GetPointIsSelected(uint uPosition, int num)
        {
            if (!IsXYList && !IsXYZList)
                throw new System.ArgumentOutOfRangeException("uPosition");
            checkPositionIsCorrect(uPosition);
            checkNumIsCorrect(uPosition, num);

            if (this.IsXYList || this.IsXYZList)
            {
                return (plateData.GetPointIsSelected(uPosition, num));
            }
            return (false);
        }

        /// <summary>
        /// Reports the limits the view applies to camera position and direction, taken from the
        /// view rather than from plateData.
        /// </summary>
        public Point3D GetMinCameraPosition()
        {
            return this.plateView.GetMinCameraPosition();

        }
        public Point3D GetMaxCameraPosition()
        {
            return this.plateView.GetMaxCameraPosition();
        }
        public Vector3D GetMinCameraDirection()
        {
            return this.plateView.GetMinCameraDirection();
        }
        public Vector3D GetMaxCameraDirection()
        {
            return this.plateView.GetMaxCameraDirection();
        }




        /// <summary>
        /// Dependency property callback: forwards the new Opacity value to the view through the
        /// hiding property, whose setter checks the range.
        /// </summary>
        private static void OpacityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var ctrl = (PlateControl3D)obj;
            ctrl.Opacity = (double)args.NewValue;
        }



        /// <summary>
        /// Per-position setters follow one order: check the range, update the model with the uint
        /// position, then update the view with the position cast to int.
        /// </summary>
        public override void SetOuterColour(uint uPosition, Color newOuterColour)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                plateData.SetOuterColour(uPosition, newOuterColour);
                plateView.SetOuterColour((int)uPosition, newOuterColour);
            }
        }
        public override void SetInnerColour(uint uPosition, Color newInnerColour)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                plateData.SetInnerColour(uPosition, newInnerColour);
                plateView.SetInnerColour((int)uPosition, newInnerColour);
            }
        }
        public override void SetPosDataColour(uint uPosition, Color newPosDataColour)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                plateData.SetPosDataColour(uPosition, newPosDataColour);
                plateView.SetPosDataColour((int)uPosition, newPosDataColour);
            }
        }
        public override void SetPosHoverText(uint uPosition, string newHoverText)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                plateData.SetPosHoverText(uPosition, newHoverText);
                plateView.SetPosHoverText((int)uPosition, newHoverText);
            }
        }
        public override void SetPosIsCrossed(uint uPosition, bool isCrossed)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                plateData.SetPosIsCrossed(uPosition, isCrossed);
                plateView.SetPosIsCrossed((int)uPosition, isCrossed);
            }
        }
        public override void SetPosIsFlagged(uint uPosition, bool isFlagged)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                plateData.SetPosIsFlagged(uPosition, isFlagged);
                plateView.SetPosIsFlagged((int)uPosition, isFlagged);
            }
        }
        public override void SetPosIsHighlighted(uint uPosition, bool isHighlighted)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                plateData.SetPosIsHighlighted(uPosition, isHighlighted);
                plateView.SetPosIsHighlighted((int)uPosition, isHighlighted);
            }
        }

        public override void SetPosIsSelected(uint uPosition, bool isSelected)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                plateData.SetPosIsSelected(uPosition, isSelected);
                plateView.SetPosIsSelected((int)uPosition, isSelected);
            }
        }
        public override void SetPosIsFlashing(uint uPosition, bool isFlashing)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                plateData.SetPosIsFlashing(uPosition, isFlashing);
                plateView.SetPosIsFlashing((int)uPosition, isFlashing);
            }
        }
        /// <summary>
        /// After the range check, checkPositionIsCorrect and checkNumIsCorrect run for every data
        /// type, but the flag is stored only for list types; for Numeric data the call passes the
        /// checks and changes nothing.
        /// </summary>
        public override void SetPointIsCrossed(uint uPosition, int num, bool isCrossed)
        {

            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                checkPositionIsCorrect(uPosition);
                checkNumIsCorrect(uPosition, num);

                // Only list types have individual points, so other types get no model or view
                // change.
                if (this.IsXYList || this.IsXYZList)
                {
                    plateData.SetPointIsCrossed(uPosition, num, isCrossed);
                    plateView.SetPointIsCrossed((int)uPosition, num, isCrossed);
                }
            }
        }
        public override void SetPointIsFlagged(uint uPosition, int num, bool isFlagged)
        {

            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                checkPositionIsCorrect(uPosition);
                checkNumIsCorrect(uPosition, num);

                if (this.IsXYList || this.IsXYZList)
                {
                    plateData.SetPointIsFlagged(uPosition, num, isFlagged);
                    plateView.SetPointIsFlagged((int)uPosition, num, isFlagged);
                }
            }
        }
        public override void SetPointIsHighlighted(uint uPosition, int num, bool isHighlighted)
        {

            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                checkPositionIsCorrect(uPosition);
                checkNumIsCorrect(uPosition, num);

                if (this.IsXYList || this.IsXYZList)
                {
                    plateData.SetPointIsHighlighted(uPosition, num, isHighlighted);
                    plateView.SetPointIsHighlighted((int)uPosition, num, isHighlighted);
                }
            }
        }
        public override void SetPointIsSelected(uint uPosition, int num, bool isSelected)
        {
            if ((uPosition < 1) || (uPosition > this.PositionsDown * this.PositionsAcross))
            {
                throw new System.ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                checkPositionIsCorrect(uPosition);
                checkNumIsCorrect(uPosition, num);

                if (this.IsXYList || this.IsXYZList)
                {
                    plateData.SetPointIsSelected(uPosition, num, isSelected);
                    plateView.SetPointIsSelected((int)uPosition, num, isSelected);
                }
            }
        }

        /// <summary>
        /// Point numbers start at 1; for XYList and XYZList data the position must already contain
        /// point num, and Numeric or Textual data passes after the lower-bound check.
        /// </summary>
        private void checkNumIsCorrect(uint uPosition, int num)
        {
            if (num < 1)
                throw new System.ArgumentOutOfRangeException("num");

            // Textual has no case and Numeric an empty one, so both skip the containment check.
            switch (plateData.PlateControlDataType)
            {
                case PlateControlDataType.Numeric:
                    break;
                case PlateControlDataType.XYList:
                    if (!((PlateDataXY)this.plateData).GetPosition(uPosition).ContainsPoint(num))
                        throw new System.ArgumentOutOfRangeException("num");
                    break;
                case PlateControlDataType.XYZList:
                    if (!((PlateDataXYZ)this.plateData).GetPosition(uPosition).ContainsPoint(num))
                        throw new System.ArgumentOutOfRangeException("num");
                    break;
            }
        }
        /// <summary>
        /// Throws when the model has no entry for the position, using the model class that matches
        /// the current type.
        /// </summary>
        private void checkPositionIsCorrect(uint uPosition)
        {
            switch (plateData.PlateControlDataType)
            {
                // The default branch covers Numeric and Textual, both held in a PlateDataNumeric.
                default:
                    if (((PlateDataNumeric)this.plateData).GetPosition(uPosition) == null)
                        throw new System.ArgumentOutOfRangeException("uPosition");
                    break;
                case PlateControlDataType.XYList:
                    if (((PlateDataXY)this.plateData).GetPosition(uPosition) == null)
                        throw new System.ArgumentOutOfRangeException("uPosition");
                    break;
                case PlateControlDataType.XYZList:
                    if (((PlateDataXYZ)this.plateData).GetPosition(uPosition) == null)
                        throw new System.ArgumentOutOfRangeException("uPosition");
                    break;
            }
        }
        #endregion



        /// <summary>
        /// Re-raises the view's change under the same property name, so bindings on this control
        /// see changes made inside the view.
        /// </summary>
        private void plateControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }


        /// <summary>
        /// Copies the across count from its dependency property into the model, then redraws now
        /// or, in batch mode, raises the redraw flag.
        /// </summary>
        protected override void setPositionsAcross()
        {
            plateData.PositionsAcross = (int)GetValue(PositionsAcrossProperty);
            if (!this.BatchMode)
            {
                plateView.IsDirty = true;
                Redraw();
            }
            else
            {
                IsRedrawAllRequired = true;
            }
        }
        /// <summary>
        /// Same as setPositionsAcross for the row count; the PositionsDown getter reads the model,
        /// so it shows the new value only after this has run.
        /// </summary>
        protected override void setPositionsDown()
        {
            plateData.PositionsDown = (int)GetValue(PositionsDownProperty);
            if (!this.BatchMode)
            {
                plateView.IsDirty = true;
                Redraw();
            }
            else
            {
                IsRedrawAllRequired = true;
            }
        }

        /// <summary>
        /// The mouse events are stored on static members of PlateControlBox3D, so handlers are held
        /// by that type rather than by this control's own view instance.
        /// </summary>
        public override event LocationMouseOverEventHandler LocationMouseOver
        {
            add { PlateControlBox3D._mouseOver += value; }
            remove { PlateControlBox3D._mouseOver -= value; }

        }
        public override event LocationMouseButtonEventHandler LocationMouseButtonDown
        {
            add { PlateControlBox3D._mouseButtonDown += value; }
            remove { PlateControlBox3D._mouseButtonDown -= value; }

        }
        public override event LocationMouseButtonEventHandler LocationMouseButtonUp
        {
            add { PlateControlBox3D._mouseButtonUp += value; }
            remove { PlateControlBox3D._mouseButtonUp -= value; }
        }
        public override event LocationMouseButtonEventHandler LocationMouseButtonDoubleClick
        {
            add { PlateControlBox3D._mouseButtonDoubleClick += value; }
            remove
            {
                PlateControlBox3D._mouseButtonDoubleClick -= value;
            }

        }
        public override event LocationMouseButtonEventHandler LocationMouseButtonClick
        {
            add { PlateControlBox3D._mouseButtonClick += value; }
            remove { PlateControlBox3D._mouseButtonClick -= value; }

        }
        /// <summary>
        /// Removes attributes from the model, then redraws the whole view or, in batch mode, raises
        /// the redraw flag.
        /// </summary>
        public override void RemoveAttributes()
        {
            this.plateData.RemoveAttributes();

            if (!this.BatchMode)
            {
                this.plateView.IsDirty = true;
                this.Redraw(); ;
            }
            else
            {
                IsRedrawAllRequired = true;
            }
        }

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            var args = new PropertyChangedEventArgs(name);
            var handler = this.PropertyChanged;
            if (handler != null) handler(this, args);
        }



        /// <summary>
        /// Keeps a wide plate in proportion: when the plate has at least as many columns as rows
        /// and the new height is too small for the full width, the view's width is cut to match the
        /// height.
        /// </summary>
        private void BasicPlateControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.PositionsAcross >= this.PositionsDown)
            {
                // Example: 12 across, 8 down, new size 1200 by 600. The width would need 1200 / 12
                // * 8 = 800 units of height; 600 is less, so the width becomes 600 / 8 * 12 = 900.
                if (e.NewSize.Height < e.NewSize.Width / this.PositionsAcross * this.PositionsDown)
                {
                    plateView.Height = this.ActualHeight;
                    plateView.Width = e.NewSize.Height / this.PositionsDown * this.PositionsAcross;
                }
                else
                {
                    plateView.Height = this.ActualHeight;
                    plateView.Width = this.ActualWidth;
                }
            }
            else
            {
                // Plates with more rows than columns fill the whole control, and when the view is
                // in its top-whole state its camera is recomputed for the new size.
                plateView.Height = this.ActualHeight;
                plateView.Width = this.ActualWidth;
                if (plateView.IsTopWhole)
                {
                    plateView.ChangeCamera();
                }

            }


        }
        /// <summary>
        /// Returns the display text of a Numeric or Textual position; list types, position 0 and
        /// positions beyond the plate throw, and a position with no entry gives an empty string.
        /// </summary>
        public override string GetPointDataString(uint uPosition)
        {
            if (uPosition == 0 || uPosition > this.PositionsDown * this.PositionsAcross || this.IsXYList || this.IsXYZList)
            {
                throw new ArgumentOutOfRangeException("uPosition");
            }
            else
            {
                // The list-type tests here repeat the guard above, so at this point only
                // PositionIsNotNull decides between returning a value and returning "".
                if (!this.IsXYList && !this.IsXYZList && plateData.PositionIsNotNull(uPosition))
                {
                    if (plateData.PlateControlDataType == PlateControlDataType.Numeric)
                    {
                        string stringValue = ((PlateDataNumeric)plateData).GetPosition(uPosition).Value;

                        // Numeric values are formatted with the current NumericFormat and
                        // NumericFormatData; an empty or null stored value is returned as is.
                        if (!string.IsNullOrEmpty(stringValue))
                        {
                            return NumericalFormatting.FormatStringValue(stringValue,
                                 plateData.NumericFormatData,
                                 plateData.NumericFormat);
                        }
                    }
                    // Reached for Textual data, and for Numeric data whose stored value is empty
                    // or null, returning the raw stored string.
                    return ((PlateDataNumeric)plateData).GetPosition(uPosition).Value;
                }
                return "";
            }
        }
        /// <summary>
        /// Font recalculation is done by the view; subscribers to FontSizeRecalcRequired are
        /// attached directly to the view's event of the same name.
        /// </summary>
        public override void RecalcFontSize()
        {
            this.plateView.RecalcFontSize();
        }

        public override event EventHandler FontSizeRecalcRequired
        {
            add
            {
                this.plateView.FontSizeRecalcRequired += value;
            }
            remove
            {
                this.plateView.FontSizeRecalcRequired -= value;
            }
        }
    }
}
