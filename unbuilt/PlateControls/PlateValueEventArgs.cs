/*
 * Event data holding an unsigned id, a double value and hover text. The parameterless constructor
 * leaves them at zero and null, and every property can be reassigned after construction.
 */
using System;

namespace PlateControls
{
    class PlateValueEventArgs : EventArgs
    {
        private uint id;
        private double value;
        private string hoverText;

        public PlateValueEventArgs()
        {
        }

        public PlateValueEventArgs(uint id, double value, String hoverText)
        {
            this.Id = id;
            this.Value = value;
            this.HoverText = hoverText;
        }

        public uint Id { get => id; set => id = value; }
        public double Value { get => this.value; set => this.value = value; }
        public string HoverText { get => hoverText; set => hoverText = value; }
    }
}
