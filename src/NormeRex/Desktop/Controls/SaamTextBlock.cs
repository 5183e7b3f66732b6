/*
 * Rebuilds the text block's inlines from NotMatchedText: each new non-empty value is converted to
 * a RichTextMessage and passed, with a snapshot of LinkActions, to RichTextBuilder.Build, whose
 * inlines replace the current content. LinkActions is read only at that moment, so it must be set
 * before NotMatchedText; changing LinkActions afterwards does not rebuild anything.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NormeRex.Desktop.RichText;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    ///     显示 RTF 文本片段
    /// </summary>
    /// <remarks>
    ///     实现了 <see cref="LinkAction" /> 上下文环境中的内容
    /// </remarks>
    public class SaamTextBlock : TextBlock
    {
        /// <summary>
        ///     <see cref="LinkAction" /> 映射关系
        /// </summary>
        public static readonly DependencyProperty LinkActionsProperty = DependencyProperty.Register(
            "LinkActions",
            typeof(IEnumerable<LinkAction>),
            typeof(SaamTextBlock),
            new PropertyMetadata(Enumerable.Empty<LinkAction>()));

        /// <summary>
        ///     显示 RTF/富文本
        /// </summary>
        public static readonly DependencyProperty NotMatchedTextProperty = DependencyProperty.Register(
            "NotMatchedText",
            typeof(string),
            typeof(SaamTextBlock),
            new PropertyMetadata(string.Empty, OnNotMatchedTextChanged));

        /// <inheritdoc cref="LinkActionsProperty" />
        public IEnumerable<LinkAction> LinkActions
        {
            get { return (IEnumerable<LinkAction>)GetValue(LinkActionsProperty); }
            set { SetValue(LinkActionsProperty, value); }
        }

        /// <inheritdoc cref="NotMatchedTextProperty" />
        public string NotMatchedText
        {
            get { return (string)GetValue(NotMatchedTextProperty); }
            set { SetValue(NotMatchedTextProperty, value); }
        }

        private static void OnNotMatchedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SaamTextBlock block)) return;
            if (!(e.NewValue is string message)) return;
            // A null or empty value returns early, so the inlines from the previous message stay
            // on screen instead of being cleared.
            if (string.IsNullOrEmpty(message)) return;

            // Clearing first keeps inlines from an earlier message, or from plain Text, from
            // piling up ahead of the new ones.
            block.Inlines.Clear();
            // ToArray copies the current actions; with the default value, an empty sequence, Build
            // receives a zero-length array.
            block.Inlines.AddRange(Parse(message, block.LinkActions.ToArray()));
        }

        private static Inline[] Parse(string message, LinkAction[] actions)
        {
            // The cast relies on a conversion defined by RichTextMessage, since string itself
            // cannot be cast to another class.
            return RichTextBuilder.Build((RichTextMessage)message, actions);
        }
    }
}
