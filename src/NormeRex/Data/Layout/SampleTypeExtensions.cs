using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Layout
{
    /// <summary>
    /// Classifies sample types, preferring an explicit inherent type over the fixed id table.
    /// </summary>
    public static class SampleTypeExtensions
    {
        /// <summary>
        /// Dictionary Id -> Inherent Type of the Sample Type
        /// </summary>
        private static readonly Dictionary<Int32, InherentType> _InherentTypes = new Dictionary<int, InherentType>
        {
            {2, InherentType.Calibrator},
            {3, InherentType.Blank},
            {4, InherentType.Control},
            {5, InherentType.Unknown},
            {24, InherentType.Normalizer},
            {25, InherentType.Normalizer},
            {27, InherentType.Normalizer}
        };

        /// <summary>
        /// Returns the Inherent Type of the sample type
        /// </summary>
        /// <param name="sampleType">Sample Type from which the Inherent Type is to be decoded</param>
        public static InherentType GetInherentType(this Xml.SampleType sampleType)
        {
            // An explicit value counts only when it is marked specified and is not Unspecified;
            // otherwise the id table decides.
            if (sampleType.InherentTypeSpecified && sampleType.InherentType != InherentType.Unspecified)
                return sampleType.InherentType;
            // Ids missing from the table give Unspecified, so such types match none of the checks
            // below.
            return !_InherentTypes.ContainsKey(sampleType.Id) ? InherentType.Unspecified : _InherentTypes[sampleType.Id];
        }

        /// <summary>
        /// Returns true, if sample type represents "Unknown" sample
        /// </summary>
        public static bool IsUnknown(this Xml.SampleType sampleType)
        {
            return (sampleType.GetInherentType() == InherentType.Unknown);
        }
        
        /// <summary>
        /// Returns true, if sample type represents "Calibrator" or "Normalizer" sample
        /// </summary>
        public static bool IsCalibratorOrNormalizer(this Xml.SampleType sampleType)
        {
            return (sampleType.GetInherentType().IsCalibratorOrNormalizer());
        }

        public static bool IsCalibrator(this Xml.SampleType sampleType)
        {
            return (sampleType.GetInherentType().IsCalibrator());
        }

        /// <summary>
        /// Normalizer maps from three ids, so all of them pass this check along with calibrators.
        /// </summary>
        public static bool IsCalibratorOrNormalizer(this Xml.InherentType type)
        {
            return (type == InherentType.Calibrator || type == InherentType.Normalizer);
        }

        public static bool IsCalibrator(this Xml.InherentType type)
        {
            return (type == InherentType.Calibrator);
        }

    }
}
