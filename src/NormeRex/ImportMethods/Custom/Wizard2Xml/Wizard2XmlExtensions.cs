/*
 * Determines the rack size that all measurements in a file share.
 */
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml
{
    public static class Wizard2XmlExtensions
    {
        /// <summary>
        /// Returns null when the data or list is missing, when the list is empty, or when sizes
        /// differ. For example, sizes 10, 10, 12 return null at the third item, while 10, 10
        /// returns 10.
        /// </summary>
        public static int? IdentifyRackSize(this WizardMeasurementData measurementData)
        {
            if (measurementData?.MeasurementList?.Measurement == null) return default;

            int? result = default;
            foreach (var item in measurementData.MeasurementList.Measurement)
            {
                result ??= item.RackSize;
                if (item.RackSize != result)
                    return default;
            }

            return result;
        }
    }
}
