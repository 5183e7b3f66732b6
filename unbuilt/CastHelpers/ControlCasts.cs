/*
 * Wraps single type operations in static methods of small sealed classes: as-casts, explicit casts
 * and unboxing, type-handle lookups, array lengths and array creation, string joining and
 * comparison, and nullable resets. Alongside them sit static holder fields, a described enum and a
 * string-mapping interface. None of the helpers calls another, so no order of calls is needed, and
 * no class keeps instance state. The only shared state is the static holder fields, which every
 * caller reads and writes alike. The as-based helpers return null on a type mismatch, while the
 * explicit casts throw InvalidCastException.
 */
namespace CastHelpers
{
    using System;
    
    
    internal sealed class RibbonButtonCast
    {
        
        /// <summary>
        /// Returns null both for a null value and for any object that is not a RibbonButton, so
        /// callers must test the result; no exception is thrown.
        /// </summary>
        internal static Syncfusion.Windows.Tools.Controls.RibbonButton AsRibbonButton(object value)
        {
            return value as Syncfusion.Windows.Tools.Controls.RibbonButton;
        }
    }
    
    internal sealed class ColumnDefinitionCast
    {
        
        internal static System.Windows.Controls.ColumnDefinition AsColumnDefinition(object value)
        {
            return value as System.Windows.Controls.ColumnDefinition;
        }
    }
    
    internal sealed class DataGridCellCast
    {
        
        /// <summary>
        /// Yields null when value is some other element, for example the row or a content element,
        /// rather than the cell itself.
        /// </summary>
        internal static System.Windows.Controls.DataGridCell AsDataGridCell(object value)
        {
            return value as System.Windows.Controls.DataGridCell;
        }
    }
    
    internal sealed class SelectionEventHandlerCast
    {
        
        /// <summary>
        /// A direct delegate cast: null passes through as null, but a delegate of any other type
        /// throws InvalidCastException even when its signature matches; a plain EventHandler does
        /// not convert to EventHandler&lt;ItemsChangedEventArgs&gt;.
        /// </summary>
        internal static System.EventHandler<ItemsChangedEventArgs> ToSelectionEventHandler(object value)
        {
            return ((System.EventHandler<ItemsChangedEventArgs>)(value));
        }
    }
    
    internal sealed class ItemsChoiceTypeArrayCast
    {
        
        /// <summary>
        /// Length is never negative, so ToUInt32 cannot overflow and a 3-element array gives 3. A
        /// null array throws NullReferenceException when Length is read.
        /// </summary>
        internal static nuint GetLength(NormeRex.Data.Xml.ItemsChoiceType[] value)
        {
            return ((nuint)(System.Convert.ToUInt32(value.Length)));
        }
    }
    
    internal sealed class TextBlockCast
    {
        
        internal static System.Windows.Controls.TextBlock AsTextBlock(object value)
        {
            return value as System.Windows.Controls.TextBlock;
        }
    }
    
    internal sealed class NullableIntReset
    {
        
        /// <summary>
        /// Because value is passed by ref, the caller's own variable is cleared: a field holding 5
        /// has HasValue false afterwards.
        /// </summary>
        internal static void Reset(ref System.Nullable<int> value)
        {
            value = default(System.Nullable<int>);
        }
    }
    
    internal sealed class CollectionChangedHandlerCast
    {
        
        internal static System.Collections.Specialized.NotifyCollectionChangedEventHandler ToCollectionChangedHandler(object value)
        {
            // Only a delegate whose type is exactly NotifyCollectionChangedEventHandler passes;
            // null stays null.
            return ((System.Collections.Specialized.NotifyCollectionChangedEventHandler)(value));
        }
    }
    
    internal sealed class CfTypeHandleProvider
    {
        
        /// <summary>
        /// The handle is of SampleViewModel, fixed at compile time; Type.GetTypeFromHandle turns it
        /// back into a Type.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(SampleViewModel).TypeHandle;
        }
    }
    
    internal sealed class DockPanelCast
    {
        
        internal static System.Windows.Controls.DockPanel AsDockPanel(object value)
        {
            return value as System.Windows.Controls.DockPanel;
        }
    }
    
    internal sealed class ImageCast
    {
        
        internal static System.Windows.Controls.Image AsImage(object value)
        {
            return value as System.Windows.Controls.Image;
        }
    }
    
    internal sealed class IntArrayCast
    {
        
        internal static nuint GetLength(int[] value)
        {
            // Same conversion as the other GetLength helpers; an empty array gives 0.
            return ((nuint)(System.Convert.ToUInt32(value.Length)));
        }
    }
    
    internal sealed class ItemTypeHandleProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // The handle is of SampleTypeViewModel, whatever the class name suggests.
            return typeof(SampleTypeViewModel).TypeHandle;
        }
    }
    
    internal sealed class StringArrayFactory
    {
        
        internal static string[] CreateArray(int length)
        {
            // Every element starts as null and length 0 gives an empty array. A negative length
            // throws OverflowException.
            return new string[length];
        }
    }
    
    internal sealed class PreviewToggledHandlerTypeProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // Gives the handle of the PreviewToggledRoutedEventHandler delegate declared in the
            // ControlEventArgs namespace.
            return typeof(NormeRex.Desktop.RackLayoutEditor.Control.ControlEventArgs.PreviewToggledRoutedEventHandler).TypeHandle;
        }
    }
    
    internal sealed class DataGridCast
    {
        
        internal static System.Windows.Controls.DataGrid ToDataGrid(object value)
        {
            // An explicit cast, unlike DataGridAsCast: a non-DataGrid object throws
            // InvalidCastException instead of yielding null.
            return ((System.Windows.Controls.DataGrid)(value));
        }
    }
    
    internal sealed class UIElementCast
    {
        
        internal static System.Windows.UIElement AsUIElement(object value)
        {
            return value as System.Windows.UIElement;
        }
    }
    
    internal sealed class PopupCast
    {
        
        internal static System.Windows.Controls.Primitives.Popup AsPopup(object value)
        {
            // Popup lives in System.Windows.Controls.Primitives, so a ContextMenu or ToolTip
            // object gives null here.
            return value as System.Windows.Controls.Primitives.Popup;
        }
    }
    
    internal sealed class EventHandlerCast
    {
        
        internal static System.EventHandler<UndoRedoStateEventArgs> ToEventHandler(object value)
        {
            // The name is general, but only EventHandler<UndoRedoStateEventArgs> is accepted; any
            // other handler type throws.
            return ((System.EventHandler<UndoRedoStateEventArgs>)(value));
        }
    }
    
    internal sealed class DescriptionAttributeArrayCast
    {
        
        internal static nuint GetLength(System.ComponentModel.DescriptionAttribute[] value)
        {
            // Converts Length the same way as the other GetLength helpers; e.g. two attributes
            // give 2.
            return ((nuint)(System.Convert.ToUInt32(value.Length)));
        }
    }
    
    internal sealed class ItemCast
    {
        
        internal static SampleTypeViewModel ToItem(object value)
        {
            // Casts to SampleTypeViewModel and throws InvalidCastException for any other object;
            // null passes through.
            return ((SampleTypeViewModel)(value));
        }
    }
    
    internal sealed class StatusEventHandlerCast
    {
        
        internal static System.EventHandler<ChangeEditorActionEventArgs> ToStatusEventHandler(object value)
        {
            // Only EventHandler<ChangeEditorActionEventArgs> converts; other delegate types throw
            // InvalidCastException.
            return ((System.EventHandler<ChangeEditorActionEventArgs>)(value));
        }
    }
    
    internal sealed class LayoutNodeCast
    {
        
        internal static SampleEditorViewModel ToLayoutNode(object value)
        {
            // Targets SampleEditorViewModel and throws on mismatch; LayoutNodeAsCast does the same
            // conversion but returns null instead.
            return ((SampleEditorViewModel)(value));
        }
    }
    
    internal sealed class StackPanelCast
    {
        
        internal static System.Windows.Controls.StackPanel AsStackPanel(object value)
        {
            return value as System.Windows.Controls.StackPanel;
        }
    }
    
    internal sealed class SettingsCast
    {
        
        internal static NormeRex.Desktop.RackLayoutEditor.Control.Properties.Settings ToSettings(object value)
        {
            // Casts to the Settings class of the RackLayoutEditor.Control.Properties namespace;
            // another object throws InvalidCastException.
            return ((NormeRex.Desktop.RackLayoutEditor.Control.Properties.Settings)(value));
        }
    }
    
    internal sealed class DependencyObjectCast
    {
        
        internal static System.Windows.DependencyObject AsDependencyObject(object value)
        {
            return value as System.Windows.DependencyObject;
        }
    }
    
    internal sealed class WindowCast
    {
        
        internal static System.Windows.Window ToWindow(object value)
        {
            // Throws InvalidCastException for a non-Window object; null yields null.
            return ((System.Windows.Window)(value));
        }
    }
    
    internal sealed class SampleTypeArrayCast
    {
        
        internal static nuint GetLength(NormeRex.Data.Xml.SampleType[] value)
        {
            return ((nuint)(System.Convert.ToUInt32(value.Length)));
        }
    }
    
    internal sealed class SplitDropDownButtonCast
    {
        
        internal static NormeRex.Desktop.Controls.SplitDropDownButton AsSplitDropDownButton(object value)
        {
            return value as NormeRex.Desktop.Controls.SplitDropDownButton;
        }
    }
    
    internal sealed class SaamHostControlCast
    {
        
        internal static NormeRex.Desktop.Controls.SaamHostControl AsSaamHostControl(object value)
        {
            return value as NormeRex.Desktop.Controls.SaamHostControl;
        }
    }
    
    internal sealed class RibbonToggleButtonCast
    {
        
        internal static Syncfusion.Windows.Tools.Controls.RibbonToggleButton AsRibbonToggleButton(object value)
        {
            return value as Syncfusion.Windows.Tools.Controls.RibbonToggleButton;
        }
    }
    
    internal sealed class RibbonBarCast
    {
        
        internal static Syncfusion.Windows.Tools.Controls.RibbonBar AsRibbonBar(object value)
        {
            return value as Syncfusion.Windows.Tools.Controls.RibbonBar;
        }
    }
    
    internal sealed class ColorUnboxer
    {
        
        internal static System.Windows.Media.Color UnboxColor(object value)
        {
            // Unboxes a boxed Color with no conversion: null throws NullReferenceException, and an
            // object of another type, such as a brush or a colour string, throws
            // InvalidCastException.
            return ((System.Windows.Media.Color)(value));
        }
    }
    
    internal sealed class DataGridAsCast
    {
        
        internal static System.Windows.Controls.DataGrid AsDataGrid(object value)
        {
            // The as-counterpart of DataGridCast: a mismatch yields null.
            return value as System.Windows.Controls.DataGrid;
        }
    }
    
    internal sealed class DisposableCast
    {
        
        internal static System.IDisposable AsDisposable(object value)
        {
            // Yields null for objects that do not implement IDisposable, so a caller disposes only
            // when the result is non-null.
            return value as System.IDisposable;
        }
    }
    
    internal sealed class RibbonTextBoxCast
    {
        
        internal static Syncfusion.Windows.Tools.Controls.RibbonTextBox AsRibbonTextBox(object value)
        {
            return value as Syncfusion.Windows.Tools.Controls.RibbonTextBox;
        }
    }
    
    internal sealed class AssayTypeHandleProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // Handle of the type assay in NormeRex.Data.Xml.
            return typeof(NormeRex.Data.Xml.assay).TypeHandle;
        }
    }
    
    internal sealed class StringTypeHandleProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(string).TypeHandle;
        }
    }
    
    internal sealed class ButtonCast
    {
        
        internal static System.Windows.Controls.Button AsButton(object value)
        {
            return value as System.Windows.Controls.Button;
        }
    }
    
    internal sealed class ToolbarCast
    {
        
        internal static SampleTypeDisplay ToToolbar(object value)
        {
            // Despite the method name, the target type is SampleTypeDisplay; another object throws
            // InvalidCastException.
            return ((SampleTypeDisplay)(value));
        }
    }
    
    internal sealed class ComboBoxCast
    {
        
        internal static System.Windows.Controls.ComboBox AsComboBox(object value)
        {
            return value as System.Windows.Controls.ComboBox;
        }
    }
    
    internal sealed class BoolUnboxer
    {
        
        internal static bool UnboxBool(object value)
        {
            // A boxed bool? with a value boxes as bool and unboxes fine. One without a value boxes
            // to null and throws NullReferenceException, and a boxed int 1 throws
            // InvalidCastException.
            return ((bool)(value));
        }
    }
    
    internal sealed class StringConcatenator
    {
        
        internal static string Concatenate(string first, string second)
        {
            // The + operator treats null as empty, so ("a", null) gives "a" and two nulls give "",
            // never null.
            return (first + second);
        }
    }
    
    internal sealed class ViewModelCast
    {
        
        internal static SampleListViewModel ToViewModel(object value)
        {
            // Casts to SampleListViewModel; another object throws InvalidCastException.
            return ((SampleListViewModel)(value));
        }
    }
    
    internal sealed class MouseButtonEventArgsCast
    {
        
        internal static System.Windows.Input.MouseButtonEventArgs AsMouseButtonEventArgs(object value)
        {
            // Yields null for other event-argument types, including a plain MouseEventArgs that
            // carries no button.
            return value as System.Windows.Input.MouseButtonEventArgs;
        }
    }
    
    internal sealed class UpDownCast
    {
        
        internal static Syncfusion.Windows.Shared.UpDown AsUpDown(object value)
        {
            return value as Syncfusion.Windows.Shared.UpDown;
        }
    }
    
    internal sealed class SelectedEventHandlerCast
    {
        
        internal static System.EventHandler<LayoutWidthEventArgs> ToSelectedEventHandler(object value)
        {
            // Accepts only EventHandler<LayoutWidthEventArgs>, whatever the name suggests.
            return ((System.EventHandler<LayoutWidthEventArgs>)(value));
        }
    }
    
    internal sealed class RoutedEventHandlerTypeProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // Handle of the RoutedEventHandler delegate type from System.Windows.
            return typeof(System.Windows.RoutedEventHandler).TypeHandle;
        }
    }
    
    internal sealed class PlainEventHandlerCast
    {
        
        internal static System.EventHandler ToPlainEventHandler(object value)
        {
            // Only a delegate whose type is exactly System.EventHandler passes; an EventHandler<T>
            // instance throws InvalidCastException.
            return ((System.EventHandler)(value));
        }
    }
    
    internal sealed class ItemsChoiceTypeArrayFactory
    {
        
        internal static NormeRex.Data.Xml.ItemsChoiceType[] CreateArray(int length)
        {
            // Elements all hold the enum's zero value until assigned; a negative length throws
            // OverflowException.
            return new NormeRex.Data.Xml.ItemsChoiceType[length];
        }
    }
    
    internal sealed class SampleGroupSequenceSampleArrayFactory
    {
        
        internal static NormeRex.Data.Xml.SampleGroupSequenceSample[] CreateArray(int length)
        {
            // Elements start as null; a negative length throws OverflowException.
            return new NormeRex.Data.Xml.SampleGroupSequenceSample[length];
        }
    }
    
    internal sealed class LayoutNodeAsCast
    {
        
        internal static SampleEditorViewModel AsLayoutNode(object value)
        {
            // Returns null on mismatch, unlike LayoutNodeCast, which throws.
            return value as SampleEditorViewModel;
        }
    }
    
    internal sealed class DescriptionAttributeTypeProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // Handle of System.ComponentModel.DescriptionAttribute, the attribute that
            // SelectionPlacement's members carry.
            return typeof(System.ComponentModel.DescriptionAttribute).TypeHandle;
        }
    }
    
    internal sealed class TupleCast
    {
        
        internal static System.Tuple<int, int, string> ToTuple(object value)
        {
            // Only an exact Tuple<int, int, string> passes; a Tuple<int, int, object> or a
            // ValueTuple throws InvalidCastException.
            return ((System.Tuple<int, int, string>)(value));
        }
    }
    
    internal sealed class TupleTypeHandleProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // Handle of the closed generic Tuple<int, int, string>, the same type ToTuple casts
            // to.
            return typeof(System.Tuple<int, int, string>).TypeHandle;
        }
    }
    
    internal sealed class DataGridRowCast
    {
        
        internal static System.Windows.Controls.DataGridRow AsDataGridRow(object value)
        {
            return value as System.Windows.Controls.DataGridRow;
        }
    }
    
    internal sealed class SampleGroupSequenceSampleArrayCast
    {
        
        internal static nuint GetLength(NormeRex.Data.Xml.SampleGroupSequenceSample[] value)
        {
            return ((nuint)(System.Convert.ToUInt32(value.Length)));
        }
    }
    
    internal sealed class StringEqualityComparer
    {
        
        internal static bool AreEqual(string first, string second)
        {
            // String == compares content ordinally and case-sensitively: two nulls are equal, null
            // never equals "", and "Rack" differs from "rack".
            return (first == second);
        }
    }
    
    internal sealed class StringCast
    {
        
        internal static string ToString(object value)
        {
            // null stays null, and a non-string such as a boxed int throws InvalidCastException;
            // no ToString conversion is tried.
            return ((string)(value));
        }
    }
    
    internal sealed class WindowTypeHandleProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(System.Windows.Window).TypeHandle;
        }
    }
    
    internal sealed class ContentTypeHandleProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // The handle is of LocalizedStrings, whatever the class name suggests.
            return typeof(LocalizedStrings).TypeHandle;
        }
    }
    
    internal sealed class LinkActionArrayFactory
    {
        
        internal static NormeRex.LinkAction[] CreateArray(int length)
        {
            // Elements start as null if LinkAction is a class, or as its zero value if it is a
            // struct or enum; a negative length throws OverflowException.
            return new NormeRex.LinkAction[length];
        }
    }
    
    internal sealed class BoolTypeHandleProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(bool).TypeHandle;
        }
    }
    
    internal sealed class SampleGroupSequenceArrayFactory
    {
        
        internal static NormeRex.Data.Xml.SampleGroupSequence[] CreateArray(int length)
        {
            return new NormeRex.Data.Xml.SampleGroupSequence[length];
        }
    }
    
    internal sealed class MethodInfoCast
    {
        
        internal static System.Reflection.MethodInfo ToMethodInfo(object value)
        {
            // Throws InvalidCastException for any other MemberInfo, such as a PropertyInfo or
            // ConstructorInfo.
            return ((System.Reflection.MethodInfo)(value));
        }
    }
    
    internal sealed class RackLayoutEditorTypeProvider
    {
        
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            // Handle of the RackLayoutEditor control type, the same type that RackLayoutEditorCast
            // targets.
            return typeof(NormeRex.Desktop.RackLayoutEditor.Control.RackLayoutEditor).TypeHandle;
        }
    }
    
    internal sealed class DataGridRowExplicitCast
    {
        
        internal static System.Windows.Controls.DataGridRow ToDataGridRow(object value)
        {
            return ((System.Windows.Controls.DataGridRow)(value));
        }
    }
    
    internal sealed class DescriptionAttributeArrayExplicitCast
    {
        
        internal static System.ComponentModel.DescriptionAttribute[] ToDescriptionAttributeArray(object value)
        {
            // Array covariance lets a derived attribute array pass. An object[] holding
            // DescriptionAttribute items still throws InvalidCastException, because the array's
            // own type is checked, not its contents.
            return ((System.ComponentModel.DescriptionAttribute[])(value));
        }
    }
    
    internal sealed class SampleGroupSequenceArrayCast
    {
        
        internal static nuint GetLength(NormeRex.Data.Xml.SampleGroupSequence[] value)
        {
            return ((nuint)(System.Convert.ToUInt32(value.Length)));
        }
    }
    
    internal sealed class RackLayoutEditorCast
    {
        
        internal static NormeRex.Desktop.RackLayoutEditor.Control.RackLayoutEditor ToRackLayoutEditor(object value)
        {
            // Throws InvalidCastException for a non-RackLayoutEditor object; null yields null.
            return ((NormeRex.Desktop.RackLayoutEditor.Control.RackLayoutEditor)(value));
        }
    }
    
    internal sealed class NullableBoolReset
    {
        
        internal static void Reset(ref System.Nullable<bool> value)
        {
            // Clears the caller's variable through ref, so HasValue becomes false.
            value = default(System.Nullable<bool>);
        }
    }
    
    internal sealed class ChangedEventHandlerCast
    {
        
        internal static System.EventHandler<FixedStateChangedEventArgs> ToChangedEventHandler(object value)
        {
            // Only EventHandler<FixedStateChangedEventArgs> converts; null passes through.
            return ((System.EventHandler<FixedStateChangedEventArgs>)(value));
        }
    }
    
    internal sealed class TextBoxCast
    {
        
        internal static System.Windows.Controls.TextBox AsTextBox(object value)
        {
            return value as System.Windows.Controls.TextBox;
        }
    }
    
    internal sealed class StringArrayLengthHelper
    {
        
        internal static nuint GetLength(string[] value)
        {
            // Converts the length as the other GetLength helpers do; e.g. {"a", "b"} gives 2.
            return ((nuint)(System.Convert.ToUInt32(value.Length)));
        }
    }
    
    internal sealed class StringArrayConcatenator
    {
        
        internal static string ConcatenateAll(string[] value)
        {
            // Joins the elements in order with no separator, null elements counting as empty.
            // {"A", null, "B"} gives "AB", an empty array gives "", and a null array throws
            // ArgumentNullException.
            return string.Concat(value);
        }
    }
    
    internal sealed class StringTripleConcatenator
    {
        
        internal static string Concatenate(string first, string second, string third)
        {
            // Evaluated left to right as (first + second) + third. Nulls count as empty, so ("1",
            // null, "3") gives "13".
            return ((first + second) 
                        + third);
        }
    }
    
    internal sealed class CellHolder
    {
        
        /// <summary>
        /// Static, so one Cell is shared by every caller in the AppDomain; it starts null and keeps
        /// whatever was last assigned.
        /// </summary>
        internal static System.Windows.Controls.DataGridCell Cell;
    }
    
    internal sealed class ImageSourceHolder
    {
        
        /// <summary>
        /// Shared static slot like Cell; starts null.
        /// </summary>
        internal static System.Windows.Media.ImageSource Source;
    }
    
    internal sealed class LayoutHolder
    {
        
        /// <summary>
        /// Shared static slot for a UserLayoutTypeSingleLayoutLight; starts null.
        /// </summary>
        internal static NormeRex.Data.Xml.UserLayoutTypeSingleLayoutLight Layout;
    }
    
    internal sealed class DependencyObjectHolder
    {
        
        internal static System.Windows.DependencyObject Element;
    }
    
    internal sealed class RowHolder
    {
        
        internal static System.Windows.Controls.DataGridRow Row;
    }
    
    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in declaration order. Each carries its display
    /// text in a Description attribute, e.g. AfterSelection carries "After Selection".
    /// </summary>
    internal enum SelectionPlacement
    {
        [System.ComponentModel.Description("Before Selection")]
        BeforeSelection,
        [System.ComponentModel.Description("After Selection")]
        AfterSelection,
        [System.ComponentModel.Description("Append")]
        Append,
    }
    
    /// <summary>
    /// Implementers define both string-to-string methods, including what each does with null input.
    /// </summary>
    internal interface IStringMapper
    {
        
        string Map(string value);
        
        string Unmap(string value);
    }
    
    internal sealed class PlacementHolder
    {
        
        /// <summary>
        /// Holds a SampleFieldEditor, whatever the class name suggests; shared and static, starting
        /// null.
        /// </summary>
        internal static SampleFieldEditor Value;
    }
    
    internal sealed class ObjectHolder
    {
        
        /// <summary>
        /// Accepts any object; a value type stored here is boxed, and reading it back needs an
        /// unboxing cast such as UnboxBool.
        /// </summary>
        internal static object Value;
    }
}
