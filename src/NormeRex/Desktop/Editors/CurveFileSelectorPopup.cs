/*
 * Lets a property-grid user pick one curve file through an open-file dialog and stores its full
 * path in the bound string. Binding and each confirmed pick refresh the summary text. The dialog
 * opens in the context's curves folder, or in a default folder when there is no context, and
 * validation accepts empty values or files that exist.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;

using Microsoft.Win32;

using NormeRex.PlugIns.PropertyGrid;

using Support;

#pragma warning disable CS1591

namespace NormeRex.Desktop.Editors
{

    public class CurveFileSelectorPopup : PopupEditor<IBindingSource<string>, ITransformAnalysisContext>
    {

        public CurveFileSelectorPopup()
        {
        }

        private void UpdateText()
        {
            SetSummary(GetRelativePath());
        }

        private string GetRelativePath()
        {
            string val = BindingSource.Value;
            // For example, C:\c\pump.curve.xml shows as "pump"; Replace removes the suffix
            // wherever it appears in the name, not only at the end.
            return string.IsNullOrEmpty(val) ? "(Press Edit... to select a curve)" : Path.GetFileName(val).Replace(".curve.xml", "");
        }

        protected override void OnBind()
        {
            UpdateText();
        }

        protected override void HandleOpenPopup()
        {
            var dialog = CreateOpenFileDialog();
            // If the dialog is cancelled or closed, ShowDialog returns false or null, so the bound
            // value and the summary stay unchanged.
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                BindingSource.Value = dialog.FileName;
                UpdateText();
            }
        }

        private OpenFileDialog CreateOpenFileDialog()
        {
            string filter = "*.curve.xml";
            return new OpenFileDialog()
            {
                Multiselect = false,
                CheckFileExists = true,
                InitialDirectory = GetInitialDirectory(),
                Filter = "Curve File (" + filter + ")|" + filter
            };
        }

        private string GetInitialDirectory()
        {
            var context = Context;
            string folder = context is null ? DefaultPaths.DefaultCurvesFolder : context.CurvesFolderPath;
            // An empty or null folder is returned without touching the file system.
            if (string.IsNullOrEmpty(folder))
                return folder;
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return folder;
        }

        public override bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
        {
            errorMessage = null;
            string path = value as string;
            if (string.IsNullOrEmpty(path) || File.Exists(path))
                return true;
            errorMessage = "The given string could not be recognized as a valid curve file path.";
            return false;
        }

    }

}
