/*
 * Factory helpers that turn sample types, sample table columns, transform content items and report
 * items into selectables. SelectableItem adds an optional colour that is checked with WPF's
 * BrushConverter.
 */
using System.Windows.Media;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.PropertyGrid
{
    public static class SelectableBuilder
    {
        private static readonly BrushConverter Converter = new BrushConverter();

        public static ISelectableItem SampleType(SampleType sampleType)
        {
            // An invalid colour string becomes null, so the item reports no colour.
            string colour = Converter.IsValid(sampleType.Colour) ? sampleType.Colour : null;
            return new SelectableItem($"{sampleType.Id:D}", sampleType.Name, colour);
        }

        public static ISelectableValue SampleTableColumn(SampleTableColumn column)
        {
            return new Selectable(column.Value, column.DisplayName, column.Id);
        }

        public static ISelectableValue ContentItem(TransformContentItem item, int zTransformIndex, string transformName)
        {
            // The zero-based index is shown one-based: item "Area" at index 0 of transform "Fit"
            // reads "Area (1. Fit)".
            return new Selectable(item.Id, $"{item.Name} ({zTransformIndex + 1}. {transformName})");
        }

        public static ISelectableValue FromTransform(int uTransformIndex, string transformName, string id,
            string name)
        {
            // The index is printed as given, unlike ContentItem, which adds one.
            return new Selectable(id, $"{name} ({uTransformIndex}. {transformName})");
        }

        public static ISelectableValue FromReport(ReportItemBase item)
        {
            // The report item's Id becomes the value, the display name and the Id.
            return new Selectable(item.Id);
        }
    }

    public class SelectableItem : Selectable, ISelectableItem
    {
        private static readonly BrushConverter Converter = new BrushConverter();

        public SelectableItem(string value, string displayName)
            : base(value, displayName) { }

        public SelectableItem(string value, string displayName, string colour)
            : this(value, displayName)
        {
            // HasColour is true only for a non-null string that BrushConverter accepts, but Colour
            // keeps the raw string even when the check fails.
            HasColour = colour != null && Converter.IsValid(colour);
            Colour = colour;
        }
        public bool HasColour { get; }
        public string Colour { get; }
    }
}
