using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;

namespace NormeRex.MatrixTransform.EditorControl
{
    public partial class TransformsDataHub
    {
        /// <summary>
        /// The XY matrices: raw matrices holding a series of readings per well (kinetics, spectral,
        /// z-focus scans) and the outputs of transforms that produce them. Its caller,
        /// InitXYMatrices, builds them beside the endpoint and scan lists.
        /// </summary>
        private List<OutputMatrix> GetXYMatrices()
        {
            return Model.GetMatricesOfType(new[] { RawMatrixType.Kinetics, RawMatrixType.Spectral, RawMatrixType.ZFocusScan });
        }
    }
}
