/*
 * Supplies default settings for new XY reduction fit parameter transforms, choosing the parameter
 * named "R2".
 */
#nullable enable
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class XYReductionFitParameterTransformGenerator : TransformGeneratorBase
   {
      public XYReductionFitParameterTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
         : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.XYReductionFitParameter)
      {
      }

      /// <summary>
      /// Builds the settings type directly instead of taking the base class's reflection path. The
      /// returned item therefore starts with Parameter already filled in rather than empty.
      /// </summary>
      protected override object? CreateTransformSettingsItem()
      {
         return new MatrixTransformAnalysisTransformsTransformSettingsXYReductionFitParameter()
         {
            Parameter = "R2"
         };
      }
   }
}
