/*
 * Holds the descriptive content of an overview section: a name, overview text lines, a logo, a PDF
 * link, a video link and two sets of resource references. ApplyProtocol fills the first five from
 * a package protocol, taking the logo and PDF link directly and deriving the rest through the
 * parser. It leaves the references untouched. The references can only be set through
 * SetResourceReferences, which replaces both arrays together.
 */
namespace ImportWizard
{
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Packages;
    using NormeRex.Desktop.Analysis.Models;
    using NormeRex.Common.Desktop.ApplicationHelpers;
    using NormeRex.Data;

    internal class OverviewSection : ConfigSectionBase
    {
        string name;
        string[] overview;
        string logo;
        string pdfLink;
        string videoWebLink;
        /// <summary>
        /// Protocol and common resource references are kept apart, and neither has a value until
        /// SetResourceReferences runs.
        /// </summary>
        ResourceReferencesReference[] protocolResourceReferences;
        ResourceReferencesReference[] commonResourceReferences;
        public OverviewSection(assaySection section)
            : base(section)
        {
        }

        public string Name
        {
            get => name;
            set => name = value;
        }

        public string[] Overview
        {
            get => overview;
            set => overview = value;
        }

        public string Logo
        {
            get => logo;
            set => logo = value;
        }

        public string PdfLink
        {
            get => pdfLink;
            set => pdfLink = value;
        }


        public string VideoWebLink
        {
            get => videoWebLink;
            set => videoWebLink = value;
        }

        public ResourceReferencesReference[] ProtocolResourceReferences { get => protocolResourceReferences; private set => protocolResourceReferences = value; }
        public ResourceReferencesReference[] CommonResourceReferences { get => commonResourceReferences; private set => commonResourceReferences = value; }

        /// <summary>
        /// Overwrites anything set earlier through the public setters, so calling it twice keeps
        /// only the second protocol's content.
        /// </summary>
        public void ApplyProtocol(IAssayPackageProtocol protocol)
        {
            Name = OverviewSectionParser.ExtractName(protocol);
            Overview = OverviewSectionParser.ExtractText(protocol);
            Logo = protocol.AssayLogo;
            PdfLink = protocol.PdfLink;
            VideoWebLink = OverviewSectionParser.ExtractVideoDesktop(protocol);
        }

        /// <summary>
        /// Both arrays are stored as given, so passing null clears any earlier references.
        /// </summary>
        public void SetResourceReferences(ResourceReferencesReference[] protocolReferences, ResourceReferencesReference[] commonReferences)
        {
            ProtocolResourceReferences = protocolReferences;
            CommonResourceReferences = commonReferences;
        }

    }
}
