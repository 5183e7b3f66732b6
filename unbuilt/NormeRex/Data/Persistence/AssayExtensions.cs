/*
 * Extension methods on the assay type that detect whether its plug-in is a matrix transform
 * analysis, read that plug-in's XML into a configuration, and list the assay's matrices. The
 * matrices come from the configuration's raw matrices when it exists, otherwise from the assay's
 * stored measurements.
 */
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Persistence
{
    public static class AssayExtensions
    {
        public static List<Matrix> GetAllMatrices(this assay assay)
        {
            // Null when the plug-in is not a matrix transform analysis, which sends control to the
            // measurements path below.
            var mta = GetMTAConfiguration(assay);

            if (mta != null)
            {
                return mta.GetAllMatrices(TransformRelevance.GetRawMatrices(mta), false);
            }

            return assay.Measurements.ToList();
        }
        
        public static bool GetIsMTA(this assay assay)
        {
            if (assay == null)
            {
                return false;
            }
            return assay.PlugIn?.Type == assayPlugInType.MatrixTransformAnalysis;
        }
        
        public static MatrixTransformAnalysis GetMTAConfiguration(this assay assay)
        {
            if (assay.GetIsMTA() == false)
            {
                return null;
            }
            return NormeRexObjectSerializer
                .DeserializeString<MatrixTransformAnalysis>(assay.PlugIn?.Any?.OuterXml, true);
        }

    }
}
