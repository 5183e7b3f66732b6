/*
 * Supplies the assay for an analysis launch by unpacking the package file named in the launch
 * parameters and deserializing the assay XML it carries. Both dependencies arrive through the
 * constructor and are null-checked there. Each Get call unpacks the file again.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace NormeRex.Desktop.Analysis.Launcher
{
    public class AnalysisLauncherAssayGateway : IAssayGateway
    {
        private readonly IAssayPackageManager m_packageManager;
        private readonly AnalysisLaunchParameters m_launchParameters;

        public AnalysisLauncherAssayGateway(IAssayPackageManager packageManager, AnalysisLaunchParameters launchParameters)
        {
            m_packageManager = packageManager ?? throw new ArgumentNullException(nameof(packageManager));
            m_launchParameters = launchParameters ?? throw new ArgumentNullException(nameof(launchParameters));
        }

        private IAssayPackageManager PackageManager => m_packageManager;
        private AnalysisLaunchParameters Parameters => m_launchParameters;

        public assay Get()
        {
            if (Parameters.AssayPackageFilePath == null)
                return null;

            // The package is disposed when this block ends, so the XML is turned into a string and
            // deserialized inside it.
            using (var package = PackageManager.UnPack(Parameters.AssayPackageFilePath))
            {
                // A package that does not implement the protocol interface yields null, the same
                // result as having no file path.
                var protocol = package as IAssayPackageProtocol;
                return protocol != null 
                    ? ModelSerializer.DeserializeString<assay>(protocol.AssayXml.OuterXml) 
                    : null;
            }
        }
    }
}
