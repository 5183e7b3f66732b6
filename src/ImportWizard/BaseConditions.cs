/*
 * Holds a creation stamp that fixes the local time when it is constructed, and a helper that names
 * a custom protocol from the wizard step's supported measurements.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Macro;
using System; 

namespace ImportWizard
{
    class CreationStamp:IHasCreationDate
    {
        /// <summary>
        /// Captured once per instance, so every read of CreationDate returns the same value.
        /// </summary>
        private readonly DateTime protocolCreationDate = DateTime.Now;
        public CreationStamp() { }

        public DateTime CreationDate => protocolCreationDate;
    }

    static class CustomProtocolNames
    {
        public static string GetCustomProtocolName(ProtocolWizardStep context)
        {
            var measurements = context.BuildSupportedMeasurements();
            return "My Custom (" + measurements.GetDescription() + " " + measurements.GetLayoutDescriptionForProtocolName() + ") Protocol";
        }
    }
}
