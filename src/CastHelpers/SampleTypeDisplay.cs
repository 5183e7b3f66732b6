/*
 * Wraps one AddSampleType value for display as text. Value reads the Description attribute of the
 * matching enum member through reflection on every get, and the static GetDescription does that
 * lookup, giving an empty string when the member has no such attribute.
 */
namespace CastHelpers
{
    using System.ComponentModel;
    using NormeRex.Desktop.RackLayoutEditor.Control.Helpers;

    internal class SampleTypeDisplay
    {
        #region Constructors

        public SampleTypeDisplay(AddSampleType addSampleType)
        {
            this.AddSampleType = addSampleType;
        }

        #endregion

        #region Properties
        public AddSampleType AddSampleType { get; set; }

        public string Value
        {
            get
            {
                return GetDescription(AddSampleType);
            }
        }
        #endregion

        /// <summary>
        /// Gets the description attribute value of a placement
        /// </summary>
        /// <param name="placement">The placement</param>
        /// <returns>The attribute value</returns>
        public static string GetDescription(AddSampleType placement)
        {
            // Finds the enum field whose name matches the value; a value that is not a single
            // named member makes GetField return null, so this line throws.
            var attributes = (DescriptionAttribute[])placement.GetType().GetField(placement.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
            {
                return string.Empty;
            }
            return attributes[0].Description;
        }
    }
}
