/*
 * Defines the shared contract for the plate display controls. It has abstract members for data
 * entry, per-position and per-point styling, loading, saving, view navigation and mouse events,
 * plus dependency properties whose change callbacks hand off to the concrete control. Setting the
 * XML property marks a full redraw and then either stores the XML text or asks the control to
 * reload. Changing the across or down count calls the matching abstract setter after a
 * non-negative check. Helpers at the end turn cursor names and enum values into WPF cursors.
 */
using NormeRex.Desktop.PlateControl.Enumerations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Cursor = NormeRex.Desktop.PlateControl.Enumerations.Cursor;

namespace NormeRex.Desktop.PlateControl.BaseClasses
{
    /// <summary>
    /// This custom control represents the base class for all NormeRex custom plate controls (Simple, XYList, XYZList)
    /// </summary>
    public abstract class BasicPlateControl : UserControl
    {
        /// <summary>
        /// Typed as object so that an XmlDocument or any other value can be assigned; XMLChanged
        /// decides what to do with each.
        /// </summary>
        public static readonly DependencyProperty PlateControlXMLProperty =
            DependencyProperty.Register(
                "PlateControlXML",
                typeof(object),
                typeof(BasicPlateControl),
                new PropertyMetadata(null, XMLChanged)
            );
        
        public abstract Color PlateColour { get; set; }
        public abstract Color HeaderColour { get; set; }
        public abstract Color BackgroundColour { get; set; }

        /// <summary>
        /// Both count properties share one change callback and one validator; the callback tells
        /// them apart by the property that changed.
        /// </summary>
        public static readonly DependencyProperty PositionsAcrossProperty =
            DependencyProperty.Register(
                "PositionsAcross",
                typeof(int),
                typeof(BasicPlateControl),
                new PropertyMetadata(0, PositionsChanged), ValidatePositions
        );

        public static readonly DependencyProperty PositionsDownProperty =
            DependencyProperty.Register(
                "PositionsDown",
                typeof(int),
                typeof(BasicPlateControl),
                new PropertyMetadata(0, PositionsChanged), ValidatePositions
            );

        protected internal bool IsXYList => PlateControlDataType == PlateControlDataType.XYList;

        protected internal bool IsXYZList => PlateControlDataType == PlateControlDataType.XYZList;

        /// <summary>
        /// A new list is built on each read: X and Y for XY lists, X, Y and Z for XYZ lists, and an
        /// empty list for every other data type.
        /// </summary>
        public List<PointDataType> PointDataTypeList
        {
            get
            {
                var pointDataList = new List<PointDataType>();

                if (IsXYList || IsXYZList)
                {
                    pointDataList.Add(PointDataType.X);
                    pointDataList.Add(PointDataType.Y);
                    if (IsXYZList)
                    {
                        pointDataList.Add(PointDataType.Z);
                    }
                }
                return pointDataList;
            }
        }

        public virtual bool ProjectionMode { get; set; }

        public virtual bool CtrlPress { get; set; }

        /// <summary>
        /// Set by XMLChanged and read through RedrawAllRequiredCheck; nothing in this class clears
        /// it.
        /// </summary>
        protected internal bool IsRedrawAllRequired { get; set; }

        public virtual bool PointMode { get; set; }

        public virtual PointDataType PointData { get; set; }

        public virtual uint PointNum { get; set; }

        public virtual bool RelativeCharts { get; set; }

        public virtual PlateControlPosShape PosShape { get; set; }

        public virtual bool DisplayHeaders { get; set; }

        public virtual int PosOuterSize { get; set; }

        public virtual Cursor PosMouseCursor { get; set; }

        public virtual double FontSizeTarget { get; set; }

        /// <summary>
        /// Gives callers outside the control hierarchy read access to the protected redraw flag.
        /// </summary>
        public bool RedrawAllRequiredCheck()
        {
            return IsRedrawAllRequired;
        }

        public abstract string GetPointDataString(uint uPosition);

        public abstract void RecalcFontSize();

        public abstract event EventHandler FontSizeRecalcRequired;

        public abstract bool BatchMode { get; set; }

        public abstract bool IsDirty { get; }

        public abstract double FontSizeActual { get; }

        public abstract int PositionsDown { get; set; }

        public abstract int PositionsAcross { get; set; }

        public abstract void Redraw();

        //Loading and saving
        public abstract void Load(string strFilename);

        public abstract void Save(string strFilename);

        public abstract void SaveAsImage(string strFilename);

        //Plate edit methods
        public abstract void RemoveAllPoints();

        public abstract void SetPointNumeric(uint uPosition, double dData);

        public abstract void SetPointString(uint uPosition, string sData);

        public abstract void AddPointXY(uint uPosition, double dX, double dY);

        public abstract void SetPointXYZ(uint uPosition, uint uX, uint uY, double dZ);

        public virtual PlateControlDataType PlateControlDataType { get; set; }

        public virtual int XYZMaxX { get; set; }

        public virtual int XYZMaxY { get; set; }

        public virtual NumericFormat NumericFormat { get; set; }

        public virtual int NumericFormatData { get; set; }

        public virtual FontFamily FontFamily { get; set; }

        public virtual Color DataColour { get; set; }

        //Plate position style
        public abstract Color GetOuterColour(uint uPosition);
        public abstract Color GetInnerColour(uint uPosition);
        public abstract Color GetPosDataColour(uint uPosition);
        public abstract string GetPosHoverText(uint uPosition);
        public abstract bool GetPosIsCrossed(uint uPosition);
        public abstract bool GetPosIsFlagged(uint uPosition);
        public abstract bool GetPosIsHighlighted(uint uPosition);
        public abstract bool GetPosIsSelected(uint uPosition);
        public abstract bool GetPosIsFlashing(uint uPosition);

        //Point style
        public abstract bool GetPointIsCrossed(uint uPosition, int num);

        public abstract bool GetPointIsFlagged(uint uPosition, int num);

        public abstract bool GetPointIsHighlighted(uint uPosition, int num);

        public abstract bool GetPointIsSelected(uint uPosition, int num);

        //Plate position style setting
        public abstract void SetOuterColour(uint uPosition, Color newOuterColour);
        public abstract void SetInnerColour(uint uPosition, Color newInnerColour);
        public abstract void SetPosDataColour(uint uPosition, Color newPosDataColour);
        public abstract void SetPosHoverText(uint uPosition, string newHoverText);
        public abstract void SetPosIsCrossed(uint uPosition, bool isCrossed);
        public abstract void SetPosIsFlagged(uint uPosition, bool isFlagged);
        public abstract void SetPosIsHighlighted(uint uPosition, bool isHighlighted);
        public abstract void SetPosIsSelected(uint uPosition, bool isSelected);
        public abstract void SetPosIsFlashing(uint uPosition, bool isFlashing);

        //Point style setting
        public abstract void SetPointIsCrossed(uint uPosition, int num, bool isCrossed);

        public abstract void SetPointIsFlagged(uint uPosition, int num, bool isFlagged);

        public abstract void SetPointIsHighlighted(uint uPosition, int num, bool isHighlighted);

        public abstract void SetPointIsSelected(uint uPosition, int num, bool isSelected);

        public virtual SelectingMode SelectionMode { get; set; }

        /// <summary>
        /// A plain virtual property, separate from PlateControlXMLProperty; XMLChanged writes an
        /// XmlDocument's markup text here.
        /// </summary>
        public virtual string PlateControlXML { get; set; }

        protected static void XMLChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Get the instance that triggered this
            var instance = (BasicPlateControl)obj;
            // The flag is set before either branch runs, so any new value, including null, marks
            // the whole plate for redrawing.
            instance.IsRedrawAllRequired = true;

            // An XmlDocument is flattened to its markup string. Any other value, including null
            // when the property is cleared, calls Reload instead, which does nothing unless a
            // subclass overrides it.
            if (args.NewValue is XmlDocument)
            {
                instance.PlateControlXML = ((XmlDocument)args.NewValue).InnerXml;
            }
            else
            {
                instance.Reload();
            }
        }

        protected static void PositionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Get the instance that triggered this
            var instance = (BasicPlateControl)obj;

            // Any other property reaching this callback is ignored.
            if (args.Property == PositionsAcrossProperty)
            {
                instance.setPositionsAcross();
            }
            else if (args.Property == PositionsDownProperty)
            {
                instance.setPositionsDown();
            }
        }

        private static bool ValidatePositions(object value)
        {
            
            // WPF runs this before storing a value; returning false for a negative count makes the
            // assignment throw an ArgumentException and keeps the old value.
            return (int)value >= 0;
        }

        public abstract void ViewZoomIn();
        
        public abstract void ViewZoomOut();
        
        public abstract void ViewTopWhole();
        
        public abstract void ViewZoomToDefault(uint uPosition);
        
        public abstract void ViewShiftToPosition(uint uPosition);

        public abstract event LocationType.LocationMouseOverEventHandler LocationMouseOver; 

        public abstract event LocationType.LocationMouseButtonEventHandler LocationMouseButtonDown; 

        public abstract event LocationType.LocationMouseButtonEventHandler LocationMouseButtonUp;

        public abstract event LocationType.LocationMouseButtonEventHandler LocationMouseButtonDoubleClick;

        public abstract event LocationType.LocationMouseButtonEventHandler LocationMouseButtonClick;

        public abstract void RemoveAttributes();

        public abstract bool IsRackStyle { get; set; }

        //BASE METHODS

        protected virtual void Reload()
        {
        }

        /// <summary>
        /// Called from PositionsChanged only after the new count has passed ValidatePositions.
        /// </summary>
        protected abstract void setPositionsAcross();
        protected abstract void setPositionsDown();

        #region Helpers

        /// <summary>
        /// Eraser and Stylus are built from embedded cursor bytes, and each call creates a new
        /// cursor object. Every other value is converted by its enum name through CursorConverter,
        /// for example Hand becomes the standard hand cursor, so each remaining enum name must be
        /// one the converter recognises.
        /// </summary>
        protected static System.Windows.Input.Cursor getPosMouseCursor(Cursor value)
        {
            System.Windows.Input.Cursor curs; 
            if (value == Enumerations.Cursor.Eraser)
            {

                using (var stream = new MemoryStream(PlateResources.eraser))
                {
                    curs = new System.Windows.Input.Cursor(stream);
                }
            }
            else if (value == Enumerations.Cursor.Stylus)
            {

                using (var stream = new MemoryStream(PlateResources.stylus))
                {
                    curs = new System.Windows.Input.Cursor(stream);
                }
            }
            else
            {
                var iConv = new CursorConverter();
                
                curs = (System.Windows.Input.Cursor)iConv.ConvertFrom(value.ToString());
                
            }

            return curs;
        }

        protected static Cursor getCursorFromString(string baseCursorStr)
        {
            // Matching is exact and case sensitive, so "hand", an unknown name, or null all give
            // Arrow.
            switch (baseCursorStr)
            {
                case "Eraser": return Enumerations.Cursor.Eraser;
                case "Hand": return Enumerations.Cursor.Hand;
                case "IBeam": return Enumerations.Cursor.IBeam;
                case "SizeNS": return Enumerations.Cursor.SizeNS;
                case "SizeWE": return Enumerations.Cursor.SizeWE;
                case "Stylus": return Enumerations.Cursor.Stylus;
                case "Wait": return Enumerations.Cursor.Wait;
                default: return Enumerations.Cursor.Arrow;

            }
        }
        #endregion
    }
}
