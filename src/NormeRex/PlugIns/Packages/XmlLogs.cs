/*
 * Holds the CalculationLogs object passed at construction and exposes it through a read-only
 * property.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Packages
{
    public class XmlLogs : IXmlLogs
    {
        private readonly CalculationLogs logs;

        public XmlLogs(CalculationLogs logs)
        {
            this.logs = logs;
        }

        public CalculationLogs Logs => this.logs;
    }
}
