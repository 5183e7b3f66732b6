/*
 * A lookless control that carries four reordering commands (to top, to bottom, up and down) and a
 * flag for its template to bind to. The class itself holds no ordering logic and never runs these
 * commands. The static constructor lets the theme supply the visual template, and the template's
 * buttons invoke whatever commands the owner binds here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NormeRex.Desktop.Controls
{
    public class ItemsOrderBar : Control
    {
        static ItemsOrderBar()
        {
            // Overriding the default style key makes WPF look up a style keyed by this type rather
            // than the base Control style, which is where the template must come from.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ItemsOrderBar), 
                new FrameworkPropertyMetadata(typeof(ItemsOrderBar)));
        }

        /// <summary>
        /// Each command property defaults to null, and the class never checks or invokes it, so a
        /// bar with nothing bound does nothing when its buttons are used.
        /// </summary>
        public static readonly DependencyProperty MoveTopCommandProperty =
            DependencyProperty.Register(
                "MoveTopCommand",
                typeof(ICommand),
                typeof(ItemsOrderBar),
                new PropertyMetadata(default(ICommand)));

        public ICommand MoveTopCommand
        {
            get { return (ICommand)GetValue(MoveTopCommandProperty); }
            set { SetValue(MoveTopCommandProperty, value); }
        }

        public static readonly DependencyProperty MoveBottomCommandProperty =
            DependencyProperty.Register(
                "MoveBottomCommand",
                typeof(ICommand),
                typeof(ItemsOrderBar),
                new PropertyMetadata(default(ICommand)));

        public ICommand MoveBottomCommand
        {
            get { return (ICommand)GetValue(MoveBottomCommandProperty); }
            set { SetValue(MoveBottomCommandProperty, value); }
        }

        public static readonly DependencyProperty MoveUpCommandProperty =
            DependencyProperty.Register(
                "MoveUpCommand",
                typeof(ICommand),
                typeof(ItemsOrderBar),
                new PropertyMetadata(default(ICommand)));

        public ICommand MoveUpCommand
        {
            get { return (ICommand)GetValue(MoveUpCommandProperty); }
            set { SetValue(MoveUpCommandProperty, value); }
        }

        public static readonly DependencyProperty MoveDownCommandProperty =
            DependencyProperty.Register(
                "MoveDownCommand",
                typeof(ICommand),
                typeof(ItemsOrderBar),
                new PropertyMetadata(default(ICommand)));

        public ICommand MoveDownCommand
        {
            get { return (ICommand)GetValue(MoveDownCommandProperty); }
            set { SetValue(MoveDownCommandProperty, value); }
        }

        /// <summary>
        /// Defaults to false and is never read by this class, so any effect it has depends entirely
        /// on the control's style.
        /// </summary>
        public static readonly DependencyProperty ShowTopAndBottomButtonsProperty =
            DependencyProperty.Register(
                "ShowTopAndBottomButtons",
                typeof(bool),
                typeof(ItemsOrderBar),
                new PropertyMetadata(false));

        public bool ShowTopAndBottomButtons
        {
            get { return (bool)GetValue(ShowTopAndBottomButtonsProperty); }
            set { SetValue(ShowTopAndBottomButtonsProperty, value); }
        }
    }
}
