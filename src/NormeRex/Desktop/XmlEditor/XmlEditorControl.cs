using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Schema;

namespace NormeRex.Desktop.XmlEditor
{
    /// <summary>
    /// Edits an XML text (<see cref="XmlText" />) and tells whether it is well formed and, when a schema set is
    /// given (<see cref="Helpers.XmlSchemaSetStore" />), valid against it. The result is mirrored to
    /// <see cref="XmlEditorAttached" />'s source flag.
    /// </summary>
    public class XmlEditorControl : Control
    {
        public static readonly DependencyProperty XmlTextProperty = DependencyProperty.Register(
            nameof(XmlText), typeof(string), typeof(XmlEditorControl),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnXmlTextChanged));

        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(TextChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(XmlEditorControl));

        static XmlEditorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XmlEditorControl), new FrameworkPropertyMetadata(typeof(XmlEditorControl)));
        }

        /// <summary>
        /// Raised after each change of <see cref="XmlText" />, once it is validated.
        /// </summary>
        public event RoutedEventHandler TextChanged
        {
            add => AddHandler(TextChangedEvent, value);
            remove => RemoveHandler(TextChangedEvent, value);
        }

        public string XmlText
        {
            get => (string)GetValue(XmlTextProperty);
            set => SetValue(XmlTextProperty, value);
        }

        public bool IsXmlValid { get; private set; } = true;

        /// <summary>
        /// Why the text is not valid (the parser's or the schema's message); empty when it is.
        /// </summary>
        public string ValidationMessage { get; private set; } = string.Empty;

        /// <summary>
        /// Checks the text: an empty text is valid, other text must be well-formed XML and satisfy the schema set.
        /// </summary>
        public void ValidateXml()
        {
            string message = string.Empty;
            if (!string.IsNullOrWhiteSpace(XmlText))
            {
                try
                {
                    var settings = new XmlReaderSettings();
                    var schemas = Helpers.XmlSchemaSetStore.SchemaSet;
                    if (schemas != null)
                    {
                        settings.Schemas.Add(schemas);
                        settings.ValidationType = ValidationType.Schema;
                    }
                    using (var reader = XmlReader.Create(new StringReader(XmlText), settings))
                    {
                        while (reader.Read())
                        {
                        }
                    }
                }
                catch (Exception e) when (e is XmlException || e is XmlSchemaException)
                {
                    message = e.Message;
                }
            }

            ValidationMessage = message;
            IsXmlValid = message.Length == 0;
            XmlEditorAttached.SetIsXmlValidSource(this, IsXmlValid);
        }

        private static void OnXmlTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (XmlEditorControl)d;
            editor.ValidateXml();
            editor.RaiseEvent(new RoutedEventArgs(TextChangedEvent, editor));
        }
    }
}
