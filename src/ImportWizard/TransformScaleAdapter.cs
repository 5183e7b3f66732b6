/*
 * Reads and writes time-axis scale types held by the data hub, either on a transform's XY settings
 * found by zero-based index or on a measurement matrix found by id. Transform scales are converted
 * between two enums by member name, so a name missing from the target enum makes Enum.Parse throw.
 * Matrix scales are written through ModifyAndSaveConfig, followed by a package-edited
 * notification; transform scales are written straight into the object GetMTAConfig returns.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.PlugIns.Interfaces.Analysis;
using System;
using System.Linq;

namespace ImportWizard
{
    internal class TransformScaleAdapter : ITransformScaleOperations
    {
        private readonly AssayProtocolDataHub assayProtocolDataHub;
        public TransformScaleAdapter(AssayProtocolDataHub dataHub)
        {
            this.assayProtocolDataHub = dataHub;
        }

        AssayProtocolDataHub DataHub => this.assayProtocolDataHub;

        public void SetTransformScale(int zTransformIndex, MatrixXAxisTimeViewType scaleType)
        {
            var x = this.GetXYBase(zTransformIndex);
            if (x is null)
                return;

            x.XAxisTimeViewTypeSpecified = true;
            // The Specified flag is set first, because GetTransformScale treats an unset flag as
            // no scale at all.
            x.XAxisTimeViewType = (XAxisTimeViewType)Enum.Parse(typeof(XAxisTimeViewType), scaleType.ToString());
        }

        public void SetMatrixScale(string matrixId, MatrixXAxisTimeViewType scaleType)
        {
            this.DataHub.ModifyAndSaveConfig(c =>
            {
                if (string.IsNullOrEmpty(matrixId)) return;

                var m = c.Measurements.FirstOrDefault(matrix => matrix.Id.Equals(matrixId));
                if (m is null) return;

                m.XAxisTimeViewType = scaleType;
            });

            // This still runs when the id is empty or unmatched, since those early returns only
            // leave the lambda.
            this.DataHub.RaisePackageEdited(false, false, true);
        }

        public MatrixXAxisTimeViewType? GetTransformScale(int zTransformIndex)
        {
            var x = this.GetXYBase(zTransformIndex);
            // Null covers three cases: no transform at the index, settings that are not XYBase, or
            // an unset flag.
            if (x?.XAxisTimeViewTypeSpecified != true)
                return null;
            return (MatrixXAxisTimeViewType)Enum.Parse(typeof(MatrixXAxisTimeViewType), x.XAxisTimeViewType.ToString());
        }

        public MatrixXAxisTimeViewType? GetMatrixScale(string matrixId)
        {
            if (string.IsNullOrEmpty(matrixId))
                return null;

            var m = this.FindMatrixById(matrixId);
            if (m is null)
                return null;
            return m.XAxisTimeViewType;
        }

        /// <summary>
        /// ElementAtOrDefault yields null for an out-of-range index, and the as-cast yields null
        /// for other settings types.
        /// </summary>
        XYBase GetXYBase(int zTransformIndex) => this.DataHub.GetMTAConfig()?.Transforms?.Transform?.ElementAtOrDefault(zTransformIndex)?.Settings.Item as XYBase;
        Matrix FindMatrixById(string matrixId) => this.DataHub.Measurements.Matrices.FirstOrDefault(m => m.Id.Equals(matrixId));
    }
}
