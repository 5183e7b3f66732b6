/*
 * Event data holding a context object and the name of a validation method.
 */
using System;

namespace NormeRex.Desktop.PropertyEditor.Core
{
    public class ValidationInvokedEventArgs : EventArgs
    {
        public object Context { get; set; }

        public string ValidationMethod { get; set; }
    }
}
