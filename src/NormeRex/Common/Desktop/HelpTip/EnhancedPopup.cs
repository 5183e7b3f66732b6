/*
 * Shows a help tip that fades in beside an element. Setting OpensWithHoverOver hooks that
 * element's mouse events and makes it the placement target, so hovering over it opens the popup
 * after a delay. Open and Close animate the Border's opacity over 400 ms. Close hides the popup
 * only after that time, and only if the mouse is over neither the popup nor the hover element.
 * Every delay runs on a one-shot DispatcherTimer, so each check reads the mouse state when it
 * fires, on the UI thread. Content, CanDismiss and HasLink drive the controls built in the
 * constructor, and the link asks Helper to show PageId.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NormeRex.PlugIns.Desktop;
using System.Windows.Threading;
using Orientation = System.Windows.Controls.Orientation;
using System.Windows.Input;

namespace NormeRex.Common.Desktop.HelpTip
{
    [TemplatePart(Name = "SensitiveHelpLink", Type = typeof(Hyperlink))]
    public class EnhancedPopup : Popup
    {
        public static readonly DependencyProperty ContentProperty;
        public static readonly DependencyProperty PageIdProperty;
        public static readonly DependencyProperty HelperProperty;
        public static readonly DependencyProperty OpensWithHoverOverProperty;
        public static readonly DependencyProperty CanDismissProperty;
        public static readonly DependencyProperty HasLinkProperty;

        private readonly Hyperlink _helpLink;
        private readonly TextBlock _textArea;
        /// <summary>
        /// One animation object is shared by Open and Close. Each call resets From to the current
        /// opacity, so a fade that reverses partway continues from where the other one stopped.
        /// </summary>
        private readonly DoubleAnimation _animate = new DoubleAnimation();
        private readonly CheckBox _dismissCheckbox;
        private readonly TextBlock _helpLinkTextBlock;
        /// <summary>
        /// All three delays are in milliseconds: the grace period after leaving the hover source,
        /// the fade length (also the wait before hiding), and the wait before the first opening.
        /// </summary>
        private const int DelayIsNotOver = 100;
        private const int AnimationDuration = 400;
        private const int StartDelay = 750;

        static EnhancedPopup()
        {
            // The default is null. The callback copies every new value into the TextBlock built in
            // the constructor.
            ContentProperty = DependencyProperty.Register("Content", typeof(string), typeof(EnhancedPopup), new PropertyMetadata(null, ContentChangedCallback));
            PageIdProperty = DependencyProperty.Register("PageId", typeof(string), typeof(EnhancedPopup));
            HelperProperty = DependencyProperty.Register("Helper", typeof(IContextHelp), typeof(EnhancedPopup));
            // A change here moves the mouse handlers from the old element to the new one and also
            // sets PlacementTarget.
            OpensWithHoverOverProperty = DependencyProperty.Register("OpensWithHoverOver", typeof(UIElement), typeof(EnhancedPopup), new PropertyMetadata(null, HoverSourceChangedCallback));
            // The default of false matches the checkbox, which starts collapsed, so the callback
            // only matters once this is set to true.
            CanDismissProperty = DependencyProperty.Register("CanDismiss", typeof(bool), typeof(EnhancedPopup), new PropertyMetadata(false, CanDismissPropertyCallback));
            // The default of true matches the link's TextBlock, which starts visible.
            HasLinkProperty = DependencyProperty.Register("HasLink", typeof(bool), typeof(EnhancedPopup), new PropertyMetadata(true, HasLinkPropertyCallBack));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(EnhancedPopup), new FrameworkPropertyMetadata(typeof(EnhancedPopup)));
        }

        public EnhancedPopup()
        {
            // The TextBlock that displays Content, wrapped to the StackPanel's width of 100 to
            // 200.
            _textArea = new TextBlock
            {
                FontStyle = FontStyles.Italic,
                FontSize = 11,
                TextWrapping = TextWrapping.Wrap
            };

            _dismissCheckbox = new CheckBox
            {
                Content = "Don't show this again.",
                Margin = new Thickness(0, 6, 0, 0),
                Visibility = Visibility.Collapsed
            };

            _helpLink = new Hyperlink(new Run("More..."));
            _helpLink.Click += OnHelpLinkClick;
            var linkHolder = new StackPanel
            {
                Orientation = Orientation.Vertical,
                MinWidth = 100,
                MaxWidth = 200,
                Margin = new Thickness(4),
                Children =
                {
                    _textArea,
                    _dismissCheckbox,
                    (_helpLinkTextBlock = new TextBlock(_helpLink)
                    {
                        Margin = new Thickness(0, 2, 0, 0)
                    })
                }
            };

            // The Border is the popup's Child, and its opacity is what Open and Close animate.
            Child = new Border
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(1),
                Background = Brushes.AliceBlue,
                Child = linkHolder
            };

            // Starting fully transparent makes the first Open fade in from 0 to 1.
            Child.Opacity = 0;
            _animate.Duration = new Duration(TimeSpan.FromMilliseconds(AnimationDuration));

            // Hovering over the popup itself keeps it open, so the user can move the pointer onto
            // the link or the checkbox.
            MouseEnter += EnhancedPopup_MouseEnter;
            MouseLeave += EnhancedPopup_MouseLeave;
        }

        private static void ContentChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var source = dependencyObject as EnhancedPopup;
            if (source == null) return;
            source._textArea.Text = (string)args.NewValue;
        }

        public string Content
        {
            get { return (string)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// The help topic id passed to the context help when the "more" link is clicked
        /// </summary>
        public string PageId
        {
            get { return (string)GetValue(PageIdProperty); }
            set { SetValue(PageIdProperty, value); }
        }

        public IContextHelp Helper
        {
            get { return (IContextHelp)GetValue(HelperProperty); }
            set { SetValue(HelperProperty, value); }
        }


        private static void HoverSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var source = (EnhancedPopup)d;

            // Unhooking the old element stops it from opening this popup after it has been
            // replaced.
            if (args.OldValue != null)
            {
                ((UIElement)args.OldValue).MouseEnter -= source.OnHoverSourceMouseEnter;
                ((UIElement)args.OldValue).MouseLeave -= source.OnHoverSourceMouseLeave;
            }

            source.PlacementTarget = (UIElement)args.NewValue;
            if (args.NewValue != null)
            {
                ((UIElement)args.NewValue).MouseEnter += source.OnHoverSourceMouseEnter;
                ((UIElement)args.NewValue).MouseLeave += source.OnHoverSourceMouseLeave;
            }
        }

        public UIElement OpensWithHoverOver
        {
            get { return (UIElement)GetValue(OpensWithHoverOverProperty); }
            set { SetValue(OpensWithHoverOverProperty, value); }
        }

        private static void CanDismissPropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EnhancedPopup)d)._dismissCheckbox.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool CanDismiss
        {
            get { return (bool)GetValue(CanDismissProperty); }
            set { SetValue(CanDismissProperty, value); }
        }

        private static void HasLinkPropertyCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EnhancedPopup)d)._helpLinkTextBlock.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
        public bool HasLink
        {
            get { return (bool)GetValue(HasLinkProperty); }
            set { SetValue(HasLinkProperty, value); }
        }
        
        private void OnHelpLinkClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no Helper is set. Window.GetWindow may find no window, and in
            // that case null is passed on as the owner.
            if (Helper != null)
            {
                Window containingWindow = Window.GetWindow(this);
                Helper.ShowTopic(PageId, containingWindow);
            }
        }

        private void OnHoverSourceMouseEnter(object sender, MouseEventArgs e)
        {
            //  start the delay timer.
            if (!IsOpen)
            {
                // When the popup is closed, it opens only if the mouse is still over the source or
                // the popup after 750 ms. For example, a hover of 300 ms that then leaves finds
                // IsMouseOver false when the timer fires, and nothing opens.
                DispatcherLaterInvoke(() =>
                {
                    if (IsMouseOver || (OpensWithHoverOver?.IsMouseOver ?? false))
                    {
                        Open();
                    }
                }, StartDelay);
            }
            else
            {
                // If the popup is already open, possibly fading out, Open runs at once and
                // reverses the fade.
                Open();
            }
        }
        private void OnHoverSourceMouseLeave(object sender, MouseEventArgs e)
        {
            //  start the delay timer.
            DispatcherLaterInvoke(() =>
                {
                    if (!IsMouseOver && !(OpensWithHoverOver?.IsMouseOver ?? false))
                    {
                        Close();
                    }
                }, DelayIsNotOver);
        }

        private void EnhancedPopup_MouseEnter(object sender, MouseEventArgs e)
        {
            Open();
        }

        private void EnhancedPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            // Moving from the popup back onto the hover source does not close it.
            if (!(OpensWithHoverOver?.IsMouseOver ?? false))
            {
                Close();
            }
        }

        private void DispatcherLaterInvoke(Action action, int delay)
        {
            // Each call creates its own timer, and the timer stops on its first tick, so the
            // action runs once. Earlier timers are not cancelled, so several actions can be
            // pending at the same time.
            var dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(delay) };
            dispatcherTimer.Start();
            // The handler is attached right after Start. That works because the timer ticks later,
            // on this same dispatcher thread.
            dispatcherTimer.Tick += (timerSender, timerE) =>
                {
                    dispatcherTimer.Stop();
                    action();
                };
        }


        private void Open()
        {
            // StaysOpen is true while the popup is shown, so clicks elsewhere do not close it.
            // Close is the only place that sets it back to false.
            StaysOpen = true;
            IsOpen = true;

            if (_animate != null)
            {
                if (Child != null)
                {
                    // Starting from the current opacity lets an Open during a fade-out reverse
                    // smoothly instead of jumping.
                    _animate.From = Child.Opacity;
                    _animate.To = 1;
                    Child.BeginAnimation(OpacityProperty, _animate);
                }
            }
        }

        private void Close()
        {
            if (_animate != null)
            {
                if (Child != null)
                {
                    _animate.From = Child.Opacity;
                    _animate.To = 0;
                    Child.BeginAnimation(OpacityProperty, _animate);
                }
            }

            // This waits the length of the fade, then hides the popup only if the mouse has left
            // both elements. If the mouse came back during the fade, Open has already started
            // fading in again, and the popup stays open.
            DispatcherLaterInvoke(() =>
                {
                    if (!IsMouseOver)
                    {
                        if (OpensWithHoverOver == null || !OpensWithHoverOver.IsMouseOver)
                        {
                            StaysOpen = false;
                            IsOpen = false;
                        }
                    }
                }, AnimationDuration);
        }




    }
}
