/*
 * Event arguments carrying one XElement, set at construction and readable through Data but
 * settable only inside the class.
 */
using System;
using System.Xml.Linq;

namespace NormeRex.PlugIns.Interfaces
{
    public class LiveResultEventArgs : EventArgs
    {
        public LiveResultEventArgs(XElement value)
        {
            Data = value;
        }

        public XElement Data { get; private set; }
    }
}
