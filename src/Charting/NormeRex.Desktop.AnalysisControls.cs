/*
 * Gathers small static helpers that each wrap one language operation: a type-handle lookup, a
 * checked cast or `as` cast, an unbox, an array allocation or length read, or a string or point
 * operation. Callers reach that operation through a single method call. Most classes in the second
 * Charting block hold a single static field of a chart, WPF or data type. Those fields start null
 * and are shared by every caller in the process, so the last value written is what the next reader
 * sees. The file ends with the public enums, delegate types and an interface the analysis controls
 * use for flag sizes, render surfaces, selector borders, tag selection and description modes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;

#pragma warning disable CS1591

namespace Charting
{
    internal sealed class RenderSurfaceEnumHandle
    {
        /// <summary>
        /// Returns the runtime handle for RenderSurfaceEnum. Type.GetTypeFromHandle turns it back
        /// into the Type, and every call yields the same handle.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(global::NormeRex.Desktop.AnalysisControls.RenderSurfaceEnum).TypeHandle;
        }
    }

    internal sealed class AnalysisSeriesCast
    {
        /// <summary>
        /// An `as` cast, so it returns null either when value is null or when it is not an
        /// AnalysisSeries or a type derived from it. It never throws.
        /// </summary>
        internal static AnalysisSeries TryCast(object value)
        {
            return value as AnalysisSeries;
        }
    }

    internal sealed class ChartPointModelCast
    {
        /// <summary>
        /// An explicit cast. A value of another type throws InvalidCastException, while null passes
        /// through and comes back as null.
        /// </summary>
        internal static PointSelectionModifier Cast(object value)
        {
            return (PointSelectionModifier)value;
        }
    }

    internal sealed class CustomMarkerHandle
    {
        /// <summary>
        /// Like the other GetTypeHandle helpers, this needs no instance; the handle identifies the
        /// CustomMarker type itself.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(global::NormeRex.Desktop.AnalysisControls.UserControls.CustomMarker).TypeHandle;
        }
    }

    internal sealed class SeriesFlagMarkerCast
    {
        /// <summary>
        /// Yields null instead of throwing when value is not a SeriesFlagMarker, so callers must
        /// check the result before use.
        /// </summary>
        internal static SeriesFlagMarker TryCast(object value)
        {
            return value as SeriesFlagMarker;
        }
    }

    internal sealed class DoubleUnbox
    {
        internal static double Unbox(object value)
        {
            // Unboxing needs a boxed double exactly. A boxed int or float throws
            // InvalidCastException, and null throws NullReferenceException.
            return (double)value;
        }
    }

    internal sealed class StringConcatenation
    {
        internal static string Concatenate(string left, string right)
        {
            // C# concatenation treats null as empty: Concatenate(null, "x") gives "x", and two
            // nulls give "".
            return left + right;
        }
    }

    internal sealed class DescriptionPanelCast
    {
        internal static global::NormeRex.Desktop.AnalysisControls.UserControls.DescriptionPanel Cast(object value)
        {
            // Throws InvalidCastException when value is not a DescriptionPanel; null comes back as
            // null.
            return (global::NormeRex.Desktop.AnalysisControls.UserControls.DescriptionPanel)value;
        }
    }

    internal sealed class RenderSurfaceBaseCast
    {
        internal static global::SciChart.Drawing.Common.RenderSurfaceBase TryCast(object value)
        {
            // Null on mismatch lets callers test whether an object is a RenderSurfaceBase without
            // a try block.
            return value as global::SciChart.Drawing.Common.RenderSurfaceBase;
        }
    }

    internal sealed class BoolUnbox
    {
        internal static bool Unbox(object value)
        {
            // Null throws NullReferenceException here, since a bool cannot hold null; a boxed
            // non-bool throws InvalidCastException.
            return (bool)value;
        }
    }

    internal sealed class SplineLineSeriesHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // The handle names the SplineLineRenderableSeries type, so it can be compared with the
            // TypeHandle of a series object's GetType().
            return typeof(global::NormeRex.Desktop.AnalysisControls.CustomSplineSeries.SplineLineRenderableSeries).TypeHandle;
        }
    }

    internal sealed class DependencyContainerCast
    {
        internal static global::NormeRex.PlugIns.IDependencyContainer Cast(object value)
        {
            // A cast to an interface succeeds for any object whose class implements
            // IDependencyContainer, whatever its concrete type.
            return (global::NormeRex.PlugIns.IDependencyContainer)value;
        }
    }

    internal sealed class CheckBoxTryCast
    {
        internal static global::System.Windows.Controls.CheckBox TryCast(object value)
        {
            // Returns null for anything that is not a CheckBox. Compare CheckBoxCast below, which
            // throws for the same input.
            return value as global::System.Windows.Controls.CheckBox;
        }
    }

    internal sealed class ToggleButtonCast
    {
        internal static global::System.Windows.Controls.Primitives.ToggleButton Cast(object value)
        {
            // A CheckBox derives from ToggleButton, so this cast also accepts check boxes and
            // radio buttons.
            return (global::System.Windows.Controls.Primitives.ToggleButton)value;
        }
    }

    internal sealed class BoolHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(bool).TypeHandle;
        }
    }

    internal sealed class CheckBoxCast
    {
        internal static global::System.Windows.Controls.CheckBox Cast(object value)
        {
            // The throwing counterpart of CheckBoxTryCast: a non-CheckBox raises
            // InvalidCastException.
            return (global::System.Windows.Controls.CheckBox)value;
        }
    }

    internal sealed class StringHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(string).TypeHandle;
        }
    }

    internal sealed class PointArrayFactory
    {
        internal static global::System.Windows.Point[] CreateArray(int length)
        {
            // Length 0 gives an empty array and a negative length throws OverflowException. Every
            // element starts as (0, 0).
            return new global::System.Windows.Point[length];
        }
    }

    internal sealed class XyDataSeriesTryCast
    {
        internal static global::SciChart.Charting.Model.DataSeries.XyDataSeries<double, double> TryCast(object value)
        {
            // Matches only XyDataSeries with double on both axes; an XyDataSeries<DateTime,
            // double> yields null.
            return value as global::SciChart.Charting.Model.DataSeries.XyDataSeries<double, double>;
        }
    }

    internal sealed class FlagSizeUnbox
    {
        internal static global::NormeRex.Desktop.AnalysisControls.FlagSizeEnum Unbox(object value)
        {
            // Because FlagSizeEnum's underlying type is int, a boxed int also unboxes here. For
            // example, 2 becomes Medium, and 7 is kept as an unnamed value rather than rejected.
            return (global::NormeRex.Desktop.AnalysisControls.FlagSizeEnum)value;
        }
    }

    internal sealed class ChartAnnotationTryCast
    {
        internal static FlagPointMarker TryCast(object value)
        {
            // Returns the value typed as FlagPointMarker, or null when it is any other kind of
            // object.
            return value as FlagPointMarker;
        }
    }

    internal sealed class TagValueEnumerableHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // The handle is for the closed generic interface IEnumerable<TagValue>, which is
            // distinct from the handle of List<TagValue> or of the open IEnumerable<>.
            return typeof(global::System.Collections.Generic.IEnumerable<NormeRex.Desktop.AnalysisControls.Tags.TagValue>).TypeHandle;
        }
    }

    internal sealed class LogarithmicAxisTryCast
    {
        internal static global::SciChart.Charting.Visuals.Axes.LogarithmicAxis.LogarithmicNumericAxis TryCast(object value)
        {
            // Null for a linear or other non-logarithmic axis, which lets callers branch on axis
            // kind.
            return value as global::SciChart.Charting.Visuals.Axes.LogarithmicAxis.LogarithmicNumericAxis;
        }
    }

    internal sealed class PropertyChangedHandlerCast
    {
        internal static global::System.ComponentModel.PropertyChangedEventHandler Cast(object value)
        {
            // A delegate cast requires the exact delegate type; a compatible-looking EventHandler
            // still throws InvalidCastException.
            return (global::System.ComponentModel.PropertyChangedEventHandler)value;
        }
    }

    internal sealed class ChartPointModelHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(PointSelectionModifier).TypeHandle;
        }
    }

    internal sealed class FlagSizeEnumHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(global::NormeRex.Desktop.AnalysisControls.FlagSizeEnum).TypeHandle;
        }
    }

    internal sealed class BaseSeriesTryCast
    {
        internal static global::SciChart.Charting.Visuals.RenderableSeries.BaseRenderableSeries TryCast(object value)
        {
            // Any renderable series derived from BaseRenderableSeries passes, including custom
            // series such as the spline series named above.
            return value as global::SciChart.Charting.Visuals.RenderableSeries.BaseRenderableSeries;
        }
    }

    internal sealed class ChartTypeAxisArrayLength
    {
        internal static nuint GetLength(global::NormeRex.Data.Xml.ChartTypeAxis[] array)
        {
            // Array.Length is never negative, so conversion to nuint keeps the value unchanged. A
            // null array throws NullReferenceException.
            return (nuint)array.Length;
        }
    }

    internal sealed class PointSubtraction
    {
        internal static System.Windows.Vector Subtract(System.Windows.Point left, System.Windows.Point right)
        {
            // Point minus Point gives the Vector between them: (5, 3) - (2, 1) yields (3, 2).
            return left - right;
        }
    }

    internal sealed class ListViewCast
    {
        internal static global::System.Windows.Controls.ListView Cast(object value)
        {
            return (global::System.Windows.Controls.ListView)value;
        }
    }

    internal sealed class DependencyContainerHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(global::NormeRex.PlugIns.IDependencyContainer).TypeHandle;
        }
    }

    internal sealed class BrushCast
    {
        internal static global::System.Windows.Media.Brush Cast(object value)
        {
            return (global::System.Windows.Media.Brush)value;
        }
    }

    internal sealed class ToggleButtonExtenderHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(global::NormeRex.Desktop.AnalysisControls.ToggleButtonExtender).TypeHandle;
        }
    }

    internal sealed class StringTryCast
    {
        internal static string TryCast(object value)
        {
            return value as string;
        }
    }

    internal sealed class DoubleArrayHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(double[]).TypeHandle;
        }
    }

    internal sealed class ObjectArrayFactory
    {
        internal static object[] CreateArray(int length)
        {
            // Elements start as null and must be filled before use.
            return new object[length];
        }
    }

    internal sealed class TagSelectionHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(global::NormeRex.Data.Xml.TagSelection).TypeHandle;
        }
    }

    internal sealed class DoubleArrayFactory
    {
        internal static double[] CreateArray(int length)
        {
            // Elements start at 0.0.
            return new double[length];
        }
    }

    internal sealed class EventHandlerCast
    {
        internal static global::System.EventHandler Cast(object value)
        {
            // Only an EventHandler instance passes; a generic EventHandler<T> throws
            // InvalidCastException.
            return (global::System.EventHandler)value;
        }
    }

    internal sealed class TagValuesSelectionEnumHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(global::NormeRex.Desktop.AnalysisControls.TagValuesSelectionEnum).TypeHandle;
        }
    }

    internal sealed class ListBoxCast
    {
        internal static global::System.Windows.Controls.ListBox Cast(object value)
        {
            return (global::System.Windows.Controls.ListBox)value;
        }
    }

    internal sealed class ButtonCast
    {
        internal static global::System.Windows.Controls.Button Cast(object value)
        {
            return (global::System.Windows.Controls.Button)value;
        }
    }

    internal sealed class ActionCast
    {
        internal static global::System.Action Cast(object value)
        {
            // Only a parameterless Action passes; an Action<T> or other delegate throws
            // InvalidCastException.
            return (global::System.Action)value;
        }
    }

    internal sealed class MarkerHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(global::NormeRex.Data.Xml.Marker).TypeHandle;
        }
    }

    internal sealed class RenderSurfaceEnumUnbox
    {
        internal static global::NormeRex.Desktop.AnalysisControls.RenderSurfaceEnum Unbox(object value)
        {
            // As with FlagSizeUnbox, a boxed int unboxes too: 1 becomes HighQualityRenderSurface.
            return (global::NormeRex.Desktop.AnalysisControls.RenderSurfaceEnum)value;
        }
    }

    internal sealed class DoubleArrayLength
    {
        internal static nuint GetLength(double[] array)
        {
            // Same conversion as the other length helpers. Zero is returned for an empty array.
            return (nuint)array.Length;
        }
    }

    internal sealed class BorderCast
    {
        internal static global::System.Windows.Controls.Border Cast(object value)
        {
            return (global::System.Windows.Controls.Border)value;
        }
    }

    internal sealed class ChartOverlayCast
    {
        internal static ErrorDataSeries Cast(object value)
        {
            // The explicit cast throws InvalidCastException unless value is an ErrorDataSeries or
            // derives from it.
            return (ErrorDataSeries)value;
        }
    }

    internal sealed class NullableDoubleReset
    {
        internal static void Reset(ref System.Nullable<double> value)
        {
            // Sets the caller's variable to null through the ref, so HasValue becomes false and
            // reading Value afterwards throws InvalidOperationException.
            value = default(System.Nullable<double>);
        }
    }

    internal sealed class ColumnDefinitionCast
    {
        internal static global::System.Windows.Controls.ColumnDefinition Cast(object value)
        {
            return (global::System.Windows.Controls.ColumnDefinition)value;
        }
    }

    internal sealed class WorkbookViewCast
    {
        internal static global::SpreadsheetGear.Windows.Controls.WorkbookView Cast(object value)
        {
            // Throws InvalidCastException for any element that is not a WorkbookView.
            return (global::SpreadsheetGear.Windows.Controls.WorkbookView)value;
        }
    }

    internal sealed class AnalysisControlTryCast
    {
        internal static global::NormeRex.Desktop.AnalysisControls.AnalysisControl TryCast(object value)
        {
            // Returns null unless value is an AnalysisControl, so callers can walk objects and
            // stop at the first match.
            return value as global::NormeRex.Desktop.AnalysisControls.AnalysisControl;
        }
    }

    internal sealed class StringCast
    {
        internal static string Cast(object value)
        {
            // Unlike StringTryCast, a non-string throws here; null still comes back as null.
            return (string)value;
        }
    }

    internal sealed class BaseRenderableSeriesHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(global::SciChart.Charting.Visuals.RenderableSeries.BaseRenderableSeries).TypeHandle;
        }
    }

    internal sealed class DoubleHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(double).TypeHandle;
        }
    }

    internal sealed class StringArrayLength
    {
        internal static nuint GetLength(string[] array)
        {
            return (nuint)array.Length;
        }
    }

    internal sealed class TagValuesSelectionEnumUnbox
    {
        /// <summary>
        /// A boxed int unboxes here as well. Under the [Flags] layout, 3 yields both named flags
        /// combined.
        /// </summary>
        internal static global::NormeRex.Desktop.AnalysisControls.TagValuesSelectionEnum Unbox(object value)
        {
            return (global::NormeRex.Desktop.AnalysisControls.TagValuesSelectionEnum)value;
        }
    }

    internal sealed class TagSelectionCast
    {
        internal static global::NormeRex.Data.Xml.TagSelection Unbox(object value)
        {
            // An explicit conversion to TagSelection: a mismatched object throws
            // InvalidCastException.
            return (global::NormeRex.Data.Xml.TagSelection)value;
        }
    }

    internal sealed class ViewboxCast
    {
        internal static global::System.Windows.Controls.Viewbox Cast(object value)
        {
            return (global::System.Windows.Controls.Viewbox)value;
        }
    }

    internal sealed class StringNotEqual
    {
        internal static bool NotEqual(string left, string right)
        {
            // String != compares ordinally and accepts null: NotEqual(null, null) is false, and
            // NotEqual(null, "") is true.
            return left != right;
        }
    }

    internal sealed class TagValueListCast
    {
        internal static System.Collections.Generic.List<NormeRex.Desktop.AnalysisControls.Tags.TagValue> Cast(object value)
        {
            return (System.Collections.Generic.List<NormeRex.Desktop.AnalysisControls.Tags.TagValue>)value;
        }
    }

    internal sealed class StringEqual
    {
        internal static bool Equal(string left, string right)
        {
            // Ordinal and case-sensitive: Equal("a", "A") is false, while Equal(null, null) is
            // true.
            return left == right;
        }
    }

    internal sealed class IntUnbox
    {
        internal static int Unbox(object value)
        {
            // Needs a boxed int exactly; a boxed long or short throws InvalidCastException.
            return (int)value;
        }
    }

    internal sealed class DoubleArrayCast
    {
        internal static double[] Cast(object value)
        {
            // Succeeds for a double[] and throws for other array types such as float[], even when
            // the element values would convert.
            return (double[])value;
        }
    }

}

namespace Charting
{
    /// <summary>
    /// Each holder class exposes one static field. It starts null and is shared across the whole
    /// process, with no locking, so a write from anywhere replaces the value every other reader
    /// sees.
    /// </summary>
    internal sealed class RenderSurfaceHolder
    {
        internal static global::SciChart.Drawing.Common.RenderSurfaceBase Surface;
    }

    internal sealed class ExceptionHolder
    {
        /// <summary>
        /// Holds at most one exception at a time; storing a new one drops the previous.
        /// </summary>
        internal static global::System.Exception Error;
    }

    internal sealed class StringHolder
    {
        internal static string Text;
    }

    internal sealed class ChartAxisTargetHolder
    {
        internal static FlaggedLineRenderableSeries AxisTarget;
    }

    internal sealed class AnalysisSeriesHolder
    {
        internal static AnalysisSeries Series;
    }

    internal sealed class RangeHolder
    {
        internal static global::SciChart.Data.Model.IRange Range;
    }

    internal sealed class DoubleArrayHolder
    {
        internal static double[] Values;
    }

    internal sealed class ObjectHolder
    {
        internal static object Item;
    }

    internal sealed class EventArgsHolder
    {
        internal static global::System.EventArgs Args;
    }

    /// <summary>
    /// Inactive is 0 and Active is 1, so default(ToggleState) and an uninitialised field both read
    /// as Inactive.
    /// </summary>
    internal enum ToggleState
    {
        Inactive,
        Active,
    }

    internal sealed class BrushHolder
    {
        /// <summary>
        /// Shares one Brush reference; changing that brush's properties affects every place that
        /// uses the same instance.
        /// </summary>
        internal static global::System.Windows.Media.Brush Brush;
    }

    internal sealed class CustomSeriesInfoHolder
    {
        internal static global::NormeRex.Desktop.AnalysisControls.UserControls.CustomSeriesInfo SeriesInfo;
    }

    internal sealed class ChartAnnotationHolder
    {
        internal static FlagPointMarker Annotation;
    }

    internal sealed class WorkbookLockerHolder
    {
        internal static global::NormeRex.Common.Desktop.WorkbookLocker Locker;
    }

    internal sealed class SeriesFlagMarkerHolder
    {
        internal static SeriesFlagMarker FlagMarker;
    }

    internal sealed class ActionArrayHolder
    {
        /// <summary>
        /// Stores the array reference itself, so edits made through the field are seen by anyone
        /// else holding that array.
        /// </summary>
        internal static global::System.Action[] Actions;
    }

    internal sealed class ChartNavigatorHolder
    {
        internal static ErrorBarSeries Navigator;
    }

    internal sealed class DispatcherHolder
    {
        internal static global::System.Windows.Threading.Dispatcher Dispatcher;
    }

    internal sealed class TagValueHolder
    {
        internal static global::NormeRex.Desktop.AnalysisControls.Tags.TagValue Tag;
    }

    internal sealed class ActionHolder
    {
        internal static global::System.Action Action;
    }

    internal sealed class BaseSeriesHolder
    {
        internal static global::SciChart.Charting.Visuals.RenderableSeries.BaseRenderableSeries RenderableSeries;
    }

    internal sealed class PointInfoEnumerableHolder
    {
        internal static global::System.Collections.Generic.IEnumerable<DataPoint> Points;
    }

    internal sealed class SelectorHostHolder
    {
        internal static SelectorHost Host;
    }

    internal sealed class FrameworkElementHolder
    {
        internal static global::System.Windows.FrameworkElement Element;
    }

    /// <summary>
    /// A chart series that can be flagged. Points are added one at a time with AddPoint, which
    /// takes coordinates plus a flag state, and PointsInfo exposes the point details as a settable
    /// sequence.
    /// </summary>
    internal interface IFlaggableChartSeries : global::NormeRex.PlugIns.AnalysisControl.IFlaggable
    {
        global::System.Collections.Generic.IEnumerable<DataPoint> PointsInfo { get; set; }

        void AddPoint(double x, double y, bool isFlagged);
    }

    internal sealed class TagValueListHolder
    {
        internal static global::System.Collections.Generic.List<NormeRex.Desktop.AnalysisControls.Tags.TagValue> Tags;
    }

    internal sealed class CursorHolder
    {
        internal static global::System.Windows.Input.Cursor Cursor;
    }

    internal sealed class CultureInfoHolder
    {
        internal static global::System.Globalization.CultureInfo Culture;
    }
}


namespace NormeRex.Desktop.AnalysisControls
{
    /// <summary>
    /// Members take 0 to 3 in declared order, from ExtraSmall to Large; FlagSizeUnbox converts
    /// boxed values into this type.
    /// </summary>
    public enum FlagSizeEnum
    {
        ExtraSmall,
        Small,
        Medium,
        Large
    }

    /// <summary>
    /// LowBorder is 0 and HighBorder is 1, naming the two border values of this selector type.
    /// </summary>
    public enum KineticSubsetSelectorType
    {
        LowBorder,
        HighBorder
    }

    /// <summary>
    /// Values 0 to 2 in declared order; RenderSurfaceEnumUnbox converts boxed values to this type.
    /// </summary>
    public enum RenderSurfaceEnum
    {
        HighSpeedRenderSurface,
        HighQualityRenderSurface,
        XamlRenderSurface
    }

    /// <summary>
    /// A [Flags] enum with values 1 and 2 and no zero member. default(TagValuesSelectionEnum) is
    /// therefore 0, which ToString prints as "0", and both flags together make 3.
    /// </summary>
    [Flags]
    public enum TagValuesSelectionEnum
    {
        AllTagsSelected = 1,
        NoAllTagsSelected = 2
    }
}

namespace NormeRex.Desktop.AnalysisControls.CustomEventArgs
{
    /// <summary>
    /// Handler shape for flag-change notifications: the sender plus a ChartFlagChangedEventArgs.
    /// </summary>
    public delegate void PointFlagChangedRoutedEventHandler(object sender, ChartFlagChangedEventArgs e);

    /// <summary>
    /// Same shape for selector moves, carrying a SelectorPositionChangedEventArgs.
    /// </summary>
    public delegate void SelectorPositionChangedRoutedEventHandler(object sender, SelectorPositionChangedEventArgs e);
}

namespace NormeRex.Desktop.AnalysisControls.UserControls
{
    /// <summary>
    /// Common is 0 and TagSelection is 1, so an unset DescriptionMode reads as Common.
    /// </summary>
    public enum DescriptionMode
    {
        Common,
        TagSelection
    }
}
