/*
 * Keeps a borderless, zero-size, minimized window that is hidden from the taskbar and only relays
 * system session notifications. The form subscribes to the static SystemEvents in Load and
 * unsubscribes in FormClosing, so forwarding happens only while it is loaded. Only SessionEnding
 * is passed on to subscribers.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Forms;
using System.ComponentModel;

namespace NormeRex.Security.SyncService.DesktopInteraction
{
    public class HiddenForm : Form
    {
        #region Events declaration
        /// <summary>
        /// Raised when user tries logs off, shuts down the machine etc...
        /// </summary>
        public event EventHandler SessionEnding;
        #endregion

        readonly IContainer _components = null;

        public HiddenForm()
        {
            InitializeComponent();
        }

        #region Events handling and invokation
        private void HiddenForm_Load(object sender, EventArgs e)
        {
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
            // The SessionEndingEventArgs is forwarded unchanged, so subscribers can cast the
            // EventArgs back to read the reason.
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
        }

        private void HiddenForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // SystemEvents is static, so leaving these handlers attached would keep this form
            // reachable after it closes.
            SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
            SystemEvents.SessionEnding -= SystemEvents_SessionEnding;
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            // With no subscribers, the notification is dropped.
            if (SessionEnding == null) return;
            SessionEnding(sender, e);
        }

        /// <summary>
        /// A preference change (display, theme and the like) ends no session, so it is not
        /// forwarded through SessionEnding.
        /// </summary>
        private void SystemEvents_UserPreferenceChanged(object sender, EventArgs e)
        {
        }
        #endregion

        protected override void Dispose(bool disposing) 
        {
            if (disposing) 
            {
                _components?.Dispose();
            }
            
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(0, 0);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "HiddenForm";
            this.Text = "HiddenForm";
            this.WindowState = FormWindowState.Minimized;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.HiddenForm_Load);
            this.FormClosing += new FormClosingEventHandler(this.HiddenForm_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
