/*
 * Event data pairing a parameter entry's details with the string data entered for it. Both are
 * fixed at construction and exposed read-only.
 */
using System;
using NormeRex.Data;

namespace NormeRex.Desktop.Analysis.Models
{
    public class EntryParameterChangedEventArgs : EventArgs
    {
        private readonly ParamEntryDetails _details;
        private readonly string _data;

        public EntryParameterChangedEventArgs(ParamEntryDetails details, string data)
        {
            _details = details;
            _data = data;
        }

        public ParamEntryDetails Details => _details;

        public string Data => _data;
    }
}
