/*
 * Event data carrying a settable context object and a validation method name.
 */
using System;

namespace NormeRex.Desktop.Controls.Core
{

    public class ValidationInvokedEventArgs : EventArgs
    {
        public ValidationInvokedEventArgs()
        {
        }

        public object Context { get; set; }
        public string ValidationMethod { get; set; }
    }
}
