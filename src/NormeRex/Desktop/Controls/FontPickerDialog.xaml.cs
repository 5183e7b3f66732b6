/*
 * A modal window for choosing a font family and a size, with the choice held in FontName and
 * FontSize. On load, the current values are pushed into the size spinner and the family list.
 * After that, list selections and spinner changes write back to those properties. The mouse wheel
 * snaps sizes that are not in the sizes table to a neighbouring entry, and reset restores 10 and
 * Tahoma.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NormeRex.Data.Helpers;

namespace NormeRex.Desktop.Controls {
    public partial class FontPickerDialog : MonitoredWindow {
        public FontPickerDialog() {
            InitializeComponent();
        }
        private readonly double[] sizes = { 8f, 9f, 10f, 11f, 12f, 14f, 16f, 18f, 20f, 22f, 24f, 26f, 28f, 36f, 48f, 72f, 96f };
        private double fontSize;
        public double FontSize {
            get => fontSize;
            set => fontSize = value;
        }
        private string fontName;
        public string FontName {
            get => fontName;
            set => fontName = value; 
        }
        private void FontPickerDialog_OnLoaded(object sender, RoutedEventArgs e) {
            sizeUpDown.Value = this.FontSize;
            SelectFont(this.FontName);
        }
        private void ListFontFamily_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // When the selection is cleared or the item is not a FontFamily, the name falls back
            // to Tahoma.
            this.FontName = (this.fontFamilyList.SelectedItem as FontFamily)?.Source ?? "Tahoma";
        }
        private void SelectFont(string fontName) {
            // The name is matched case-insensitively against FontFamily.Source. Changing the
            // selected index raises the selection handler, which updates FontName.
            this.fontFamilyList.SelectedIndex = EnumerableExtensions.IndexWhere(this.fontFamilyList.Items.SourceCollection
                .OfType<FontFamily>(),
                d => d.Source.Equals(fontName, StringComparison.CurrentCultureIgnoreCase));
            this.fontFamilyList.ScrollIntoView(this.fontFamilyList.SelectedItem);
        }
        private void UpDown_OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // Changes raised before the window is loaded are ignored so that spinner
            // initialisation cannot overwrite FontSize; a null value becomes 10.
            if (!this.IsLoaded)
                return;

            this.FontSize = this.sizeUpDown.Value ?? 10;
        }
        private void DoubleUpDown_OnMouseWheel(object sender, MouseWheelEventArgs e) {
            if (e.Delta > 0) {
                // Scrolling up from above the largest table size clamps the value to 96, which the
                // next check then finds in the table.
                if (this.sizeUpDown.Value > this.sizes.Last()) {
                    this.sizeUpDown.Value = this.sizes.Last();
                }
            }

            if (this.sizes.Contains(this.sizeUpDown.Value ?? 10))
                return;

            // Finds the first table size larger than the current value and moves to it or to the
            // entry below. For example, 13 gives i=5, so wheel up sets 14 and wheel down sets 12.
            // A value under 8 gives i=0 and is left unchanged.
            var i = EnumerableExtensions.IndexWhere(this.sizes, d => d > this.sizeUpDown.Value);
            if (i < 0 || (i - 1) < 0)
                return;

            this.sizeUpDown.Value = e.Delta > 0 ? this.sizes[i] : this.sizes[i - 1];
        }
        private void ApplyFontSettings		(object sender	, RoutedEventArgs e) => this.DialogResult = true;
        private void CancelFontSettings		(object sender	, RoutedEventArgs e) => this.DialogResult = false;
        /// <summary>
        /// The spinner and list changes trigger their handlers, which set FontSize and FontName.
        /// </summary>
        private void ResetFontSettings		(object sensed	, RoutedEventArgs e) {
            this.sizeUpDown.Value = 10;
            this.SelectFont("Tahoma");
        }
    }
}
