using System.ComponentModel;

namespace NormeRex.PlugIns.Interfaces
{
    /// <summary>
    /// Allows adding certification method extensions to individual elements.
    /// </summary>
    public static class DataCertificationMethodExtensions
    {
        /// <summary>
        /// Gets the description from the object
        /// </summary>
        public static string GetDescription(this DataCertificationMethod certificationMethod)
        { 
            // Enum values with no named member, such as combined flags, give a name with no
            // matching field, so fi is null and the next line throws.
            var value = certificationMethod.ToString();
            var fi = certificationMethod.GetType().GetField(value);
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Falls back to the member name when no Description attribute is applied.
            return attributes.Length > 0
                ? attributes[0].Description 
                : value;
        }
    }
}
