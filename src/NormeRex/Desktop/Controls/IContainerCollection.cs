/*
 * Interface for a read-only list of container properties that announces collection changes and
 * lets callers request a data-changed notification.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.Controls
{
    public interface IContainerCollection
    {
        IReadOnlyList<ContainerProperties> Containers { get; }

        event Action CollectionChanged;

        void RaiseDataChanged();
    }
}
