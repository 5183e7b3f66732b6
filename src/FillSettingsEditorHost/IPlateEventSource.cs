/*
 * Raises Finished and StateChanged events; Apply takes a page range and a selection holder.
 */
using System;

namespace FillSettingsEditorHost
{
    internal interface IPlateEventSource
    {
        event Action Finished;

        event Action<SelectionState> StateChanged;

        void Reset();

        void Apply(PageRange range, SelectionHolder selection);
    }
}
