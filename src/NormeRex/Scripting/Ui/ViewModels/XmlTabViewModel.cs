/*
 * Shows the current script as XML in an editor control and turns saved edits back into a script
 * object. Any text change in the attached editor sets HasChanges, which raises StateChanged
 * through the base class. SetContext suppresses that event while it loads the text, so loading is
 * not reported as an edit. Saving parses the editor text and installs the parsed script through
 * the base SetContext.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml;
using NormeRex.Desktop.XmlEditor;
using NormeRex.PlugIns;

namespace NormeRex.Scripting.Ui.ViewModels
{
    public class XmlTabViewModel : ScriptTabViewModelBase
    {
        private XmlEditorControl xmlEditor;

        public XmlTabViewModel(IDependencyContainer container)
            : base(container)
        {
        }

        public XmlEditorControl XmlEditor
        {
            get => xmlEditor;
            set
            {
                if (xmlEditor != null)
                {
                    // Detaching from the previous editor stops its later edits from marking this
                    // tab dirty; an equal handler built from the same method removes the earlier
                    // one.
                    xmlEditor.TextChanged -= new System.Windows.RoutedEventHandler(OnEditorTextChanged);
                }
                xmlEditor = value;
                // The text is written before the handler is attached, so loading the new editor
                // does not set HasChanges.
                RefreshContent();
                xmlEditor.TextChanged += new System.Windows.RoutedEventHandler(OnEditorTextChanged);
            }
        }

        public override void SetContext(NormeRex.Data.Xml.Script.Script script, EventType eventType, EventDestinationType destinationType)
        {
            // Writing the XML in RefreshContent fires TextChanged and sets HasChanges, so events
            // are suppressed and HasChanges is reset to false before the flag is cleared.
            _suppressStateChangedEvent = true;
            base.SetContext(script, eventType, destinationType);
            RefreshContent();
            HasChanges = false;
            _suppressStateChangedEvent = false;
        }

        private void RefreshContent()
        {
            if (XmlEditor != null)
            {
                // A null Script shows an empty editor.
                xmlEditor.XmlText = Script != null ? ModelSerializer.SerializeToString(Script) : String.Empty;
            }
        }

        public override void ClearContent()
        {
            if (XmlEditor != null)
            {
                XmlEditor.XmlText = String.Empty;
            }

            // This runs without suppression, so StateChanged is raised.
            HasChanges = false;
        }

        public override bool TrySaveConfiguration(out string errorMessage)
        {
            errorMessage = null;
            // With no edits, there is nothing to parse and the save succeeds with a null message.
            if (!HasChanges) return true;

            try
            {
                if (XmlEditor.IsXmlValid)
                {
                    var script = ModelSerializer.DeserializeString<NormeRex.Data.Xml.Script.Script>(XmlEditor.XmlText);
                    script.CopyObjectProperties(Script);

                    // Calling the base SetContext installs the parsed script without rewriting the
                    // editor text.
                    base.SetContext(script, EventType, DestinationType);
                    HasChanges = false;
                    return true;
                }

                errorMessage = "The Script XML is invalid, please review and fix to continue.";
                return false;
            }
            catch (Exception)
            {
                // Any parse or copy failure gives the same message as invalid XML.
                errorMessage = "The Script XML is invalid, please review and fix to continue.";
                return false;   
            }
        }

        public override bool Validate(out string errorMessage)
        {
            // Unchanged content is treated as valid without asking the editor.
            if (!HasChanges)
            {
                errorMessage = null;
                return true;
            }

            XmlEditor.ValidateXml();
            errorMessage = XmlEditor.ValidationMessage;

            return XmlEditor.IsXmlValid;
        }

        void OnEditorTextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            HasChanges = true;
        }
    }
}
