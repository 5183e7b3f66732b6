using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.XmlEditor
{

    /// <summary>
    /// Holds a pair of attached flags. The source flag is set on an XmlEditorControl, and each
    /// change to it is copied to the target flag so bindings can pick it up.
    /// </summary>
    public static class XmlEditorAttached
    {
        /// <summary>
        /// Indicates that an <see cref="XmlEditorControl"/> (i.e. this control) has a valid source.
        /// Designed to be source bound to the target's IsXmlValidTarget property.
        /// </summary>
        public static readonly DependencyProperty IsXmlValidSourceProperty =
            DependencyProperty.RegisterAttached(
                "IsXmlValidSource",
                typeof(bool),
                typeof(XmlEditorAttached),
                new FrameworkPropertyMetadata(IsXmlValidSourceChanged)
            );

        /// <summary>
        /// Indicates that an <see cref="XmlEditorControl"/> has a valid target.
        /// Designed to propagate from this control's IsXmlValidSource property.
        /// </summary>
        public static readonly DependencyProperty IsXmlValidTargetProperty =
            DependencyProperty.RegisterAttached(
                "IsXmlValidTarget",
                typeof(bool),
                typeof(XmlEditorAttached),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Mirror the properties from the IsXmlValidSource.
        /// </summary>
        /// <param name="d">A UI element that has an associated XmlEditorControl.</param>
        /// <param name="e">The dependency property fired for the change in IsXmlValidSource property.</param>
        private static void IsXmlValidSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only XmlEditorControl elements mirror. Any other element can hold the source flag,
            // but its target flag is never updated.
            var editorControl = d as XmlEditorControl;
            if (editorControl == null) return;
            // This runs only when the value actually changes, so setting the same value again
            // copies nothing. Because the target binds two-way by default, the copy flows on to
            // whatever the target is bound to. Changes to the target never flow back to the
            // source.
            SetIsXmlValidTarget(editorControl, (bool)e.NewValue);
        }

        /// <summary>
        /// Makes an XmlEditorControl this UI element's source for valid XML.
        /// </summary>
        /// <param name="element">The element that we are setting as a source of IsXmlValidTarget.</param>
        /// <param name="value">If there is a valid XML or not.</param>
        public static void SetIsXmlValidSource(FrameworkElement element, bool value)
        {
            element.SetValue(IsXmlValidSourceProperty, value);
        }

        /// <summary>
        /// Gets an XmlEditorControl's current IsValid state.
        /// </summary>
        /// <param name="element">UI element that has an associated XmlEditorControl.</param>
        /// <returns>Whether the XML is valid against the document's type descriptor.</returns>
        public static bool GetIsXmlValidSource(FrameworkElement element)
        {
            // The cast cannot fail on an unset element, because a bool property with no default
            // given reads as false.
            return (bool)element.GetValue(IsXmlValidSourceProperty);
        }

        /// <summary>
        /// Designed to be set as the Target of the IsXmlValidSource property.
        /// </summary>
        /// <param name="element">The element that has an associated XmlEditorControl that we should source the IsValid state.</param>
        /// <param name="value">Whether the XML is valid against the document's type descriptor.</param>
        public static void SetIsXmlValidTarget(FrameworkElement element, bool value)
        {
            element.SetValue(IsXmlValidTargetProperty, value);
        }

        /// <summary>
        /// Designed to be read from the IsXmlValid attachment property.
        /// </summary>
        /// <param name="element">Dependency property.</param>
        /// <returns>Whether the XML from the associated XmlEditorControl is valid against its type descriptor.</returns>
        public static bool GetIsXmlValidTarget(FrameworkElement element)
        {
            return (bool)element.GetValue(IsXmlValidTargetProperty);
        }
    }
}
