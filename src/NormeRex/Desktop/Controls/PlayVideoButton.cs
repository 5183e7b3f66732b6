/*
 * A button that opens its WebLink when clicked and reacts to hover by swapping the play image for
 * a hover image and underlining its text. Its look comes from a default style keyed to the type.
 * OnApplyTemplate finds the ButtonImage and ButtonText template parts and wires the click and
 * hover handlers that use them, and OnRender sizes the text to half the button's height.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NormeRex.Assets;

namespace NormeRex.Desktop.Controls
{
    public class PlayVideoButton : Button
    {
        public static readonly DependencyProperty WebLinkProperty = DependencyProperty.Register(
            name: nameof(WebLink),
            propertyType: typeof(string),
            ownerType: typeof(PlayVideoButton),
            typeMetadata: new FrameworkPropertyMetadata(default(string)));

        private Image buttonImage;
        private TextBlock _buttonText;

        static PlayVideoButton()
        {
            // Makes WPF look up the theme style keyed by this type instead of Button's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PlayVideoButton),
                new FrameworkPropertyMetadata(typeof(PlayVideoButton)));
        }

        public string WebLink { get => (string)GetValue(WebLinkProperty); set => SetValue(WebLinkProperty, value); }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            buttonImage = GetTemplateChild("ButtonImage") as Image;
            _buttonText = GetTemplateChild("ButtonText") as TextBlock;

            Click += PlayButtonOnClick;
            MouseEnter += PlayButtonOnMouseEnter;
            MouseLeave += PlayButtonOnMouseLeave;

            Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void PlayButtonOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            buttonImage.Source = Actions.Play;
            _buttonText.TextDecorations = default;
        }

        private void PlayButtonOnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            buttonImage.Source = Actions.PlayHover;
            _buttonText.TextDecorations = TextDecorations.Underline;
        }

        private void PlayButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // A null or empty link makes the click do nothing.
            if (!string.IsNullOrEmpty(WebLink))
            {
                Process.Start(WebLink);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // E.g. Height 14 gives size 7 text; each render also resets the image to the plain
            // play image.
            _buttonText.FontSize = Height / 2;
            buttonImage.Source = Actions.Play;
        }
    }
}
