#region Using Namespaces

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;

using Sys = System.Windows.Forms;

#endregion

namespace FillSettingsEditorHost
{
    /// <summary>
    /// Splits left-button input into single click, double click, release and move, holding a single
    /// click back for one system double-click interval.
    /// </summary>
    internal class ClickGestureDetector
    {
        #region Fields

        /// <summary>
        /// Despite its name, true once a click is settled, by double click, timer or move, so that
        /// the next mouse up raises ClickReleased.
        /// </summary>
        bool isDoubleClick;

        MouseButtonEventArgs leftMouseDownArgs, leftMouseUpArgs;

        Canvas canvasElement;

        readonly DispatcherTimer clickTimer;

        #endregion

        #region Constructor

        public ClickGestureDetector()
        {
            // Interval is the Windows Forms double-click time in milliseconds, so a click is
            // confirmed only after a second press can no longer arrive.
            clickTimer = new DispatcherTimer(
                DispatcherPriority.Background, Dispatcher.CurrentDispatcher)
            {
                Interval = new System.TimeSpan(
                 0, 0, 0, 0, Sys.SystemInformation.DoubleClickTime)
            };

            clickTimer.Tick +=
                new System.EventHandler(clickTimer_Tick);
        }

        #endregion

        #region Events

        #region SingleClick Events

        /// <summary>
        /// Event Executed On Left MouseDown, before it is known whether a double click follows
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> ClickStarted;

        /// <summary>
        /// Event Executed When a Left MouseDown is confirmed as a single click
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> ClickConfirmed;

        #endregion

        #region DoubleClick Events

        /// <summary>
        /// Event Executed On Double Left MouseDown
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> DoubleClicked;

        /// <summary>
        /// Event Executed On Left MouseUp after a confirmed click
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> ClickReleased;

        #endregion

        #region MouseMove Event

        /// <summary>
        /// Event Executed On MouseMove
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseMoved;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Property to get/set Canvas Element
        /// </summary>
        public Canvas CanvasElement
        {
            get { return canvasElement; }
            set { canvasElement = value; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Timer Elapsed for Double Click Interval
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void clickTimer_Tick(object sender, System.EventArgs e)
        {
            clickTimer.Stop();
            ClickConfirmed?.Invoke(CanvasElement, leftMouseDownArgs);
            // Set after ClickConfirmed so a release that follows still raises ClickReleased.
            isDoubleClick = true;

            // The button was already released while the timer ran, and that mouse up found the
            // click unconfirmed and raised nothing, so the release is raised here.
            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                fire_ClickReleased();
            }
        }

        /// <summary>
        /// Calls when Mouse Down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void HandleMouseDown(object sender, MouseButtonEventArgs args)
        {
            // The second press of a double click arrives with ClickCount 2 or more; stopping the
            // timer keeps the first press from also being confirmed as a single click.
            if (args.ClickCount >= 2)
            {
                clickTimer.Stop();
                DoubleClicked?.Invoke(CanvasElement, args);
                isDoubleClick = true;
                args.Handled = true;
                return;
            }

            ClickStarted?.Invoke(CanvasElement, args);

            // Stored for the timer or a move to pass to ClickConfirmed later.
            leftMouseDownArgs = args;
            clickTimer.Start();
            // Cleared so a release before the timer ends raises no ClickReleased for a click not
            // yet confirmed.
            isDoubleClick = false;
        }

        /// <summary>
        /// Calls when Mouse Up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void HandleMouseUp(object sender, MouseButtonEventArgs args)
        {
            leftMouseUpArgs = args;
            this.fire_ClickReleased();
        }

        /// <summary>
        /// Mouse Move
        /// </summary>
        public void HandleMouseMove(object sender, MouseEventArgs args)
        {
            // A move while the timer runs confirms the pending click at once instead of waiting
            // out the interval.
            if (clickTimer.IsEnabled)
            {
                clickTimer.Stop();
                ClickConfirmed?.Invoke(CanvasElement, leftMouseDownArgs);
                isDoubleClick = true;

                if (Mouse.LeftButton == MouseButtonState.Released)
                {
                    fire_ClickReleased();
                }
            }

            MouseMoved?.Invoke(CanvasElement, args);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fires the ClickReleased event
        /// </summary>
        void fire_ClickReleased()
        {
            if (isDoubleClick)
            {
                // Passes the last stored mouse-up args, which can be null if no mouse up has been
                // handled yet.
                ClickReleased?.Invoke(CanvasElement, leftMouseUpArgs);
            }

            isDoubleClick = false;
        }

        #endregion
    }
}
