/*
 * Event payload holding a dictionary from integer keys to SampleViewModel items; the dictionary is
 * stored by reference, so later changes to it are visible to handlers.
 */
using System;
using System.Collections.Generic;
using NormeRex.Desktop.RackLayoutEditor.Control.ViewModels;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ControlEventArgs
{
    internal class SamplesWorkedEventArgs : EventArgs
    {
        public Dictionary<int, SampleViewModel> Items { get; }

        public SamplesWorkedEventArgs(Dictionary<int, SampleViewModel> items)
        {
            Items = items;
        }
    }
}
