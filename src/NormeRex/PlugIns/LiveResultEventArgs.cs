/*
 * Event arguments carrying one XML element of live acquisition data, assigned in the constructor
 * and read-only from outside.
 */
using System;
using System.ComponentModel.Design;
using System.Xml.Linq;

namespace NormeRex.PlugIns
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
