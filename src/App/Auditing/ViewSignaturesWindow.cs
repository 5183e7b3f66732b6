/*
 * Displays a caller-supplied list of signature records in a grid inside a monitored window. The
 * caller assigns Signatures after construction and before the window loads. The load handler then
 * hands that same list to the grid as its item source. Each SignatureEntry is a read-only record
 * whose properties expose its values for display.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Resources;
using NormeRex.Desktop.Controls;
// ReSharper disable InconsistentNaming
#pragma warning disable 1591

namespace App.Auditing
{
    /// <summary>
    ///     ViewSignaturesWindow
    /// </summary>
    internal partial class ViewSignaturesWindow : MonitoredWindow
    {
        private List<SignatureEntry> signatures;

        public ViewSignaturesWindow()
        {
            // Builds the controls declared in markup, including signatureGrid, which the load
            // handler needs.
            this.InitializeComponent();
        }

        public List<SignatureEntry> Signatures
        {
            get => signatures;
            set => signatures = value;
        }

        private void ViewSignaturesWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Assigned only once, at load, so replacing Signatures afterwards does not reach the
            // grid, and a null list leaves it empty.
            signatureGrid.ItemsSource = Signatures;
        }


        /// <summary>
        /// Signature
        /// </summary>
        internal class SignatureEntry
        {
            /// <summary>
            /// Held as text rather than a date type, so it is shown exactly as supplied.
            /// </summary>
            private readonly string dateTime;
            private readonly string userName;
            private readonly bool isValid;
            private readonly string reason;
            private readonly string description;

            /// <summary>
            /// Signature
            /// </summary>
            public SignatureEntry(string dateTime, string userName, bool isValid, string reason, string description)
            {
                this.dateTime = dateTime;
                this.userName = userName;
                this.isValid = isValid;
                this.reason = reason;
                this.description = description;
            }

            public string DateTime => dateTime;

            public string UserName => userName;

            public bool IsValid => isValid;

            public string Reason => reason;

            public string Description => description;
        }
    }
}
