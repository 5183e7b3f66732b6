/*
 * Holds an assay's configuration as a plain set of settable properties. It has no logic or
 * validation, so each value stays exactly as a caller assigns it. The layout, PDF reporting engine
 * and resource reference types come from the NormeRex.Data.Xml namespace, which is why that
 * namespace is imported.
 */
using NormeRex.Data.Xml;
using System;

namespace NormeRex.Data
{
    public class ConfigParameters
    {
        public string Name
        {
            get;
            set;
        }

        public string ContainerName
        {
            get;
            set;
        }

        public bool IsMultipleContainerModeAllowed
        {
            get;
            set;
        }

        public assayLayouts LayoutDetails
        {
            get;
            set;
        }

        public string PluginClass
        {
            get;
            set;
        }

        public string PluginAssembly
        {
            get;
            set;
        }

        public bool IsAnalysisChartAllowed
        {
            get;
            set;
        }

        public string DefaultRawData
        {
            get;
            set;
        }

        public string DefaultFieldData
        {
            get;
            set;
        }

        public bool RackMode
        {
            get;
            set;
        }

        public assayPdfReportingEngine PdfReportingEngine
        {
            get;
            set;
        }

        /// <summary>
        /// This is System.Version, so versions compare by their numeric components and not as
        /// strings.
        /// </summary>
        public Version Version
        {
            get;
            set;
        }

        public bool RequiesPro
        {
            get;
            set;
        }

        public bool AutoPrint
        {
            get;
            set;
        }

        public string SampleIdsTypes
        {
            get;
            set;
        }

        public bool HasSampleIds
        {
            get;
            set;
        }

        /// <summary>
        /// This array stays null until it is assigned, so readers should expect null as well as an
        /// empty array.
        /// </summary>
        public ResourceReferencesReference[] References
        {
            get;
            set;
        }
    }
}
