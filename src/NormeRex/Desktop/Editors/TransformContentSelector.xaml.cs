/*
 * Hosts the content selector view model in a lookless WPF control. The constructor makes the model
 * the DataContext, so the control's template binds to its lists and commands, and passes the
 * model's SelectionChanged on as ItemCollectionChanged. Callers load and read data through
 * ContentSelectorContext, which exposes the model only through the editor interface it implements.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Editors
{
    public class TransformContentSelector : Control
    {
        private readonly
            ContentSelection.SelectorViewModel
        model =
            new ContentSelection.SelectorViewModel();

        private ContentSelection.SelectorViewModel Model
        {
            get { return model; }
        }

        public IContentSelectorContext ContentSelectorContext
        {
            get { return Model; }
        }

        /// <summary>
        /// Defaults to false; nothing in this class reads CanEdit, so any effect comes from a style
        /// or template that binds to it.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty =
            DependencyProperty.Register(
                "CanEdit",
                typeof(bool),
                typeof(TransformContentSelector),
                new PropertyMetadata(false));

        public bool CanEdit
        {
            get
            {
                return
                    (bool)GetValue(CanEditProperty);
            }

            set
            {
                SetValue(
                    CanEditProperty,
                    value);
            }
        }

        /// <summary>
        /// Overriding the default style key makes WPF look for this control's template in a theme
        /// style keyed by this type rather than using the base Control style.
        /// </summary>
        static TransformContentSelector()
        {
            var type =
                typeof(TransformContentSelector);

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                type,
                new FrameworkPropertyMetadata(type));
        }

        /// <summary>
        /// Subscribing in the constructor, before callers can reach the model through
        /// ContentSelectorContext, ensures every later move reaches ItemCollectionChanged.
        /// </summary>
        public TransformContentSelector()
        {
            Model.SelectionChanged += OnModelSelectionChanged;

            DataContext = Model;
        }

        public event Action ItemCollectionChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnModelSelectionChanged()
        {
            var del = ItemCollectionChanged;

            if (del == null)
            {
                return;
            }

            del();
        }
    }
}
