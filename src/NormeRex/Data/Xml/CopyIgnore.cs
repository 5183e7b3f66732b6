using System;

namespace NormeRex.Data.Xml
{
    /// <summary>
    /// This attribute is used to mark properties that should be ignored by the CopyObject method
    /// of the ModelExtensions class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CopyIgnore : Attribute
    {

    }
}
