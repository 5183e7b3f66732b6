/*
 * Edits a string property that holds serialized sample-table column definitions, using a modal
 * dialog. The bound string is parsed again on each access to Tables and passed to the column
 * editor context together with the protocol context. The edited items are serialized back under
 * the "SampleTableCustomColumns" root when the dialog is confirmed. The editor is refreshed after
 * binding, after the external context changes, and after each dialog closes; the refresh does
 * nothing until both Context and BindingSource are set.
 */
using System;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Support;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.Data.Xml;
using NormeRex.Data.MatrixTransform;
using System.Xml;

namespace NormeRex.Desktop.Editors
{
    public class SampleTableColumnsPopup : PopupEditor<IBindingSource<string>, IProtocolContext>
    {
        private readonly SampleTableColumnsEditor _editor = new SampleTableColumnsEditor();
        public SampleTableColumnsPopup()
        {
        }

        private SampleTableColumnsEditor Editor => _editor;

        private IColumnEditorContext EditorContext => Editor.EditorContext;

        public override void SetExternalContext(IExternalContext context)
        {
           base.SetExternalContext(context);
           UpdateEditorContent();
        }

        protected override void OnBind()
        {
            base.OnBind();
            UpdateEditorContent();
        }

        private void UpdateEditorContent()
        {
            // SetExternalContext and OnBind can each run before the other has supplied its half of
            // the state, so the refresh waits until both are present.
            if (Context == null || BindingSource == null)
            {
                return;
            }
            EditorContext.InitData(Columns, Context);
            UpdateSummary();
        }

        private SampleTableColumnBase[] Columns => Tables.Items;

        /// <summary>
        /// The bound value is deserialized again on every access, so a returned instance is a fresh
        /// copy and changes to it are lost unless serialized back.
        /// </summary>
        private SampleTableCustomColumnsReport Tables => MtaSerializer.Deserialize<SampleTableCustomColumnsReport>(BindingSource.Value);

        private void SaveTables()
        {
            // The current report is reread so that only Items is replaced and its other contents
            // survive the round trip.
            var tables = Tables;
            tables.Items = EditorContext.GetData();
            var value = MtaSerializer.Serialize(tables, "SampleTableCustomColumns");
            BindingSource.Value = value;
        }
        private void UpdateSummary()
        {
            SetSummary(EditorContext.GetSummary());
            if (EditorContext.IsValid)
            {
                return;
            }
            SaveTables();
        }

        /// <summary>
        /// The arguments are ignored; the result reflects only the editor context's current state.
        /// </summary>
        public override bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
        {
            errorMessage = EditorContext.ValidationError;
            return EditorContext.IsValid;
        }

        protected override void HandleOpenPopup()
        {
            // Disposal detaches the shared editor from the dialog even if ShowDialog throws, so
            // the same editor instance can be hosted again.
            using (var dlg = new DialogScope(Editor))
            {
                if (dlg.ShowDialog() == true)
                {
                    SaveTables();
                }
            }
            // This runs whether the dialog was saved or discarded, reinitializing the editor from
            // the bound value.
            UpdateEditorContent();
        }

        private class DialogScope : IDisposable
        {
            private readonly ColumnsEditorDialog _dialog = new ColumnsEditorDialog();

            public DialogScope(SampleTableColumnsEditor editor)
            {
                Dialog.HostEditor(editor);
            }

            private ColumnsEditorDialog Dialog => _dialog;

            public bool? ShowDialog()
            {
                return Dialog.ShowDialog();
            }

            public void Dispose()
            {
                Dialog.ClearEditor();
            }
        }
    }
}
