/*
 * A TextBlock whose content is replaced whenever one of two dependency properties changes:
 * BindableInlines supplies ready-made Inline objects, while RichText holds a RichTextMessage that
 * RichTextBuilder.Build turns into inlines. Both change callbacks end in AddInlines. Whichever
 * property changed last decides the shown content, and setting one does not reset the other.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NormeRex.Desktop.RichText;

namespace NormeRex.Desktop.Controls
{
    public class InlineTextBlock : TextBlock
    {
        public InlineTextBlock()
        {
        }

        public static readonly DependencyProperty BindableInlinesProperty = 
            DependencyProperty.Register(
                "BindableInlines", typeof (IEnumerable<Inline>),
                typeof (InlineTextBlock), 
                new PropertyMetadata(
                    default(IEnumerable<Inline>), OnBindableInlinesChanged));

        public IEnumerable<Inline> BindableInlines
        {
            get { return (IEnumerable<Inline>)GetValue(BindableInlinesProperty); }
            set { SetValue(BindableInlinesProperty, value); }
        }

        /// <summary>
        /// WPF raises this callback only when the effective value changes, so assigning the same
        /// enumerable instance again does not rebuild the inlines.
        /// </summary>
        private static void OnBindableInlinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as InlineTextBlock;
            textBlock?.AddInlines(e.NewValue as IEnumerable);
        }


        public static readonly DependencyProperty RichTextProperty =
            DependencyProperty.Register(
                "RichText", typeof(RichTextMessage), 
                typeof(InlineTextBlock),
                new PropertyMetadata(null, OnRichTextChanged));
        
        public RichTextMessage RichText
        {
            get { return (RichTextMessage)GetValue(RichTextProperty); }
            set { SetValue(RichTextProperty, value); }
        }


        private static void OnRichTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as InlineTextBlock;
            textBlock?.AddInlines(
                RichTextBuilder.Build(
                    e.NewValue as RichTextMessage));
        }

        private void AddInlines(IEnumerable runningInlines)
        {
            // Clearing first makes each call replace the content rather than append to it, and a
            // null source leaves the block empty.
            Inlines.Clear();
            if (runningInlines == null) return;
            Inlines.AddRange(runningInlines);
        }
    }
}
