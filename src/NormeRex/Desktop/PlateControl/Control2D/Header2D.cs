namespace NormeRex.Desktop.PlateControl.Control2D
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// A row or column header cell of the 2D table (the top left corner is a header with no
    /// text). The table keeps one template header and adds copies of it (new Header2D(template)).
    /// </summary>
    internal class Header2D : UserControl
    {
        private static Header2D headerUnderMouse;

        private readonly Border border;
        private readonly TextBlock textBlock;
        private Color foregroundColour = Colors.LightGray;
        private Color textColour = Colors.Black;
        private double controlSize;
        private bool isBordered;

        internal Header2D()
        {
            textBlock = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = new SolidColorBrush(textColour)
            };
            border = new Border
            {
                BorderBrush = Brushes.Black,
                Background = new SolidColorBrush(foregroundColour),
                Child = textBlock
            };
            Content = border;

            MouseEnter += (s, e) => headerUnderMouse = this;
            MouseLeave += (s, e) =>
            {
                if (headerUnderMouse == this)
                {
                    headerUnderMouse = null;
                }
            };
        }

        /// <summary>
        /// A copy of the template: its text, colours, size, font, border and thickness.
        /// </summary>
        internal Header2D(Header2D template) : this()
        {
            Text = template.Text;
            TextSize = template.TextSize;
            TextColour = template.TextColour;
            ForegroundColour = template.ForegroundColour;
            FontFamily = template.FontFamily;
            IsBordered = template.IsBordered;
            ControlSize = template.ControlSize;
            border.BorderThickness = template.border.BorderThickness;
        }

        /// <summary>
        /// True while the mouse is over any header, the corner included.
        /// </summary>
        internal static bool IsHeaderUnderMouse => headerUnderMouse != null;

        /// <summary>
        /// The text of the header under the mouse (a column number or a row label); empty when
        /// the mouse is over no header or over the corner.
        /// </summary>
        internal static string CurrentHeaderIDUnderMouse()
        {
            return headerUnderMouse?.Text ?? "";
        }

        internal string Text
        {
            get => textBlock.Text;
            set => textBlock.Text = value;
        }

        internal double TextSize
        {
            get => textBlock.FontSize;
            set
            {
                if (value > 0)
                {
                    textBlock.FontSize = value;
                }
            }
        }

        internal Color TextColour
        {
            get => textColour;
            set
            {
                textColour = value;
                textBlock.Foreground = new SolidColorBrush(value);
            }
        }

        /// <summary>
        /// The header's fill (the plate's header colour).
        /// </summary>
        internal Color ForegroundColour
        {
            get => foregroundColour;
            set
            {
                foregroundColour = value;
                border.Background = new SolidColorBrush(value);
            }
        }

        internal double ControlSize
        {
            get => controlSize;
            set
            {
                controlSize = value;
                Width = value;
                Height = value;
            }
        }

        /// <summary>
        /// A bordered header draws the lines set by SetThickness; an unbordered one none.
        /// </summary>
        internal bool IsBordered
        {
            get => isBordered;
            set
            {
                isBordered = value;
                border.BorderBrush = value ? Brushes.Black : Brushes.Transparent;
            }
        }

        internal void SetThickness(double left, double top, double right, double bottom)
        {
            border.BorderThickness = new Thickness(left, top, right, bottom);
        }
    }
}
