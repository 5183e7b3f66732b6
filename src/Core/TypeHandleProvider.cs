using System;

namespace Core
{
    /// <summary>
    /// Hands out the type handle of a type of this assembly, whose resources the resource accessor reads.
    /// </summary>
    internal sealed class TypeHandleProvider
    {
        internal static RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(ResourceAccessor).TypeHandle;
        }
    }
}
