using System;

namespace NormeRex.Desktop.Licensing.Annotations
{
    /// <summary>
    /// Marks a value that must not be null (code annotation only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    internal sealed class NotNullAttribute : Attribute
    {
    }
}
