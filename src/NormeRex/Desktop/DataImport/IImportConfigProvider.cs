/*
 * Supplies what a desktop import needs: supported measurements, the layout, import configuration
 * looked up by target name, all import targets, and the unpacked protocol folder.
 */
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.DataImport
{
    public interface IImportConfigProvider
    {
        SupportedMeasurements SupportedMeasurements { get; }

        LayoutDetails.BaseLayout Layout { get; }

        Import GetImportConfigByTargetName(string importTargetName);

        bool IsMeasurementsImportAllowed();

        IEnumerable<IImportTarget> GetAllImportTargets();

        string ProtocolUnPackedFolder { get; }
    }
}
