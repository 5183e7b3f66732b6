/*
 * Separates single clicks from double clicks on a canvas by holding each single click open for the
 * system double-click time. The caller forwards the canvas's mouse-down, mouse-up and mouse-move
 * events into the public handlers. A first press raises SingleClick and starts the timer. A second
 * press stops it and raises DoubleClick, while a timer tick or any mouse move ends the wait with
 * ClickExpired. MouseUp is raised only after the click is resolved, so an early release is
 * replayed once resolution happens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace App.Interop
{
    internal class DoubleClickDetector
    {
        private Canvas _canvas;
        /// <summary>
        /// Set once the pending click has expired or became a double click; it gates MouseUp and is
        /// cleared after each check.
        /// </summary>
        private bool _clickResolved;
        /// <summary>
        /// Args of the first press still awaiting resolution; they are passed to ClickExpired.
        /// </summary>
        private MouseButtonEventArgs _pendingClickArgs;
        /// <summary>
        /// Last release args, kept so a release that came before resolution can be raised later.
        /// </summary>
        private MouseButtonEventArgs _mouseUpArgs;
        public event EventHandler<MouseButtonEventArgs> SingleClick;
        public event EventHandler<MouseButtonEventArgs> ClickExpired;
        public event EventHandler<MouseButtonEventArgs> DoubleClick;
        public event EventHandler<MouseButtonEventArgs> MouseUp;

        public event EventHandler<MouseEventArgs> MouseMove;


        private readonly System.Windows.Threading.DispatcherTimer _clickTimer;

        public DoubleClickDetector()
        {
            // Interval is the Windows double-click time in milliseconds, and the timer ticks on
            // the dispatcher of the constructing thread.
            _clickTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background, System.Windows.Threading.Dispatcher.CurrentDispatcher)
            {
                Interval = new TimeSpan(0, 0, 0, 0, System.Windows.Forms.SystemInformation.DoubleClickTime),
            };
            _clickTimer.Tick += OnClickTimerTick;
        }

        public System.Windows.Controls.Canvas CanvasElement
        {
            get
            {
                return _canvas;
            }
            set
            {
                _canvas = value;
            }
        }

        private void OnClickTimerTick(object sender, EventArgs e)
        {
            _clickTimer.Stop();
            ClickExpired?.Invoke(CanvasElement, _pendingClickArgs);
            _clickResolved = true;
            // If the button is still held, the coming mouse-up will raise MouseUp itself.
            if (System.Windows.Input.Mouse.LeftButton != MouseButtonState.Pressed)
            {
                RaiseMouseUpIfResolved();
            }
        }
        public void OnCanvasMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2)
            {
                _clickTimer.Stop();
                DoubleClick?.Invoke(CanvasElement, e);
                _clickResolved = true;
                e.Handled = true;
            }
            else
            {
                SingleClick?.Invoke(CanvasElement, e);
                _pendingClickArgs = e;
                _clickTimer.Start();
                _clickResolved = false;
            }
        }
        public void OnCanvasMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _mouseUpArgs = e;
            RaiseMouseUpIfResolved();
        }
        public void OnCanvasMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

            // Moving during the wait gives up on a double click and resolves the pending click at
            // once.
            if (_clickTimer.IsEnabled)
            {
                _clickTimer.Stop();
                ClickExpired?.Invoke(CanvasElement, _pendingClickArgs);
                _clickResolved = true;
                if (System.Windows.Input.Mouse.LeftButton != MouseButtonState.Pressed)
                {
                    RaiseMouseUpIfResolved();
                }
            }
            MouseMove?.Invoke(CanvasElement, e);
        }
        private void RaiseMouseUpIfResolved()
        {
            if (_clickResolved)
            {
                MouseUp?.Invoke(this.CanvasElement, _mouseUpArgs);
            }
            // Cleared unconditionally, so each resolution yields at most one MouseUp.
            _clickResolved = false;
        }
    }
}
