/*
 * Marks an object that exposes a read-only creation timestamp.
 */
using System;

namespace NormeRex.PlugIns.Macro
{
    public interface IHasCreationDate
    {
        DateTime CreationDate { get; }
    }
}
