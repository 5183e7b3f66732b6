/*
 * Lazily exposes the run's raw metadata entries as MetaData objects built from each entry's long
 * name, short name and value. A null anywhere in the RunDetails chain yields an empty sequence
 * rather than an exception.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripts;

namespace NormeRex.Desktop.Analysis.Core
{
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, ISections, IMatrixTransformAnalysisOperations, IAssayContent, IMeasurementsOperations, IDisposable
    {
        private IEnumerable<MetaData> Metadata
        {
            get
            {
                foreach (var metaDatum in this.RunDetails?.Assay?.UserData?.RawData?.Meta ?? Array.Empty<MetaDataData>())
                    yield return new MetaData(metaDatum.LongName, metaDatum.ShortName, metaDatum.Value);
            }
        }
    }
}
