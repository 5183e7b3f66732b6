/*
 * Shows a one-line font summary for a property editor and opens a dialog to change the font. The
 * name and size are stored as strings in the first two child bindings of the composite binding.
 * Reads fall back to the settings context when those bindings are empty. The summary is rebuilt
 * after the template is applied, when the context's FontName or FontSize changes, and after the
 * dialog closes.
 */
using NormeRex.Data;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
    public class FontPickerPopup :
      PopupEditor<ICompositeBinding, IUserSettingsContext>
    {
        public FontPickerPopup()
        {
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UpdateUI();
        }
        protected override void HandleContextPropertyChanged(string propertyName)
        {
            // Only these two context properties feed the summary, so changes to any other property
            // are ignored.
            if (propertyName == "FontName" || propertyName == "FontSize")
            {
                UpdateUI();
            }
        }
        protected override void HandleOpenPopup()
        {
            var dialog = new FontPickerDialog
            {
                Container = this.Container,
                FontName = FontName,
                FontSize = FontSize
            };
            // Bindings are written only when the dialog is confirmed; a cancelled dialog leaves
            // them untouched, but the summary is still refreshed.
            if (dialog.ShowDialog() == true)
            {
                FontNameBinder.Value = dialog.FontName;
                // The size is stored as text, so 12.5 becomes "12.5", and FontSize parses it back.
                FontSizeBinder.Value = string.Format("{0}", dialog.FontSize);
            }
            UpdateUI();
        }
        void UpdateUI()
        {
            string summary = string.Format("{0}; {1}pt", FontName, FontSize);
            // When neither binding holds text, the shown values come from fallbacks, so the
            // summary is marked as default, e.g. "Default (name; 10pt)".
            if (string.IsNullOrEmpty(FontNameBinder?.Value) &&
              string.IsNullOrEmpty(FontSizeBinder?.Value))
            {
                summary = "Default (" + summary + ")";
            }
            this.SetSummary(summary);
        }
        string FontName
        {
            get
            {
                IBindingSource<string> fontNameBinder = FontNameBinder;
                return fontNameBinder?.Value.GetValueOrDefault(this.Context.FontName).GetValueOrDefault("Tahoma");
            }
        }
        double FontSize
        {
            get
            {
                IBindingSource<string> fontSizeBinder = FontSizeBinder;
                string fontSizeString = fontSizeBinder?.Value;
                // Empty or non-numeric text such as "" or "abc" uses the context's size, or 10
                // when there is no context or its size is 0.
                if (double.TryParse(fontSizeString, out double val) == false)
                {
                    if (this.Context == null || this.Context.FontSize == 0.0)
                    {
                        return 10.0;
                    }
                    return this.Context.FontSize;
                }
                return val;
            }
        }
        IBindingSource<string> FontNameBinder => this.BindingSource?.Bindings[0] as IBindingSource<string>;
        IBindingSource<string> FontSizeBinder => this.BindingSource?.Bindings[1] as IBindingSource<string>;
    }
}
