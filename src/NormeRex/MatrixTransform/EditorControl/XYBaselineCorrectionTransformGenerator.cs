/*
 * Supplies default settings for new XY baseline correction transforms: the polynomial method with
 * N set to 1.
 */
#nullable enable

using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class XYBaselineCorrectionTransformGenerator : TransformGeneratorBase
   {
      public XYBaselineCorrectionTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
         : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.XYBaselineCorrection)
      {
      }

      /// <summary>
      /// Each value has its Specified flag set to true so it counts as present rather than as an
      /// unset default. The factory reaches this class through its XYBaselineCorrection table
      /// entry.
      /// </summary>
      protected override object? CreateTransformSettingsItem()
      {
         return new TransformSettingsXYBaselineCorrection() 
         { 
            Method = TransformSettingsXYBaselineCorrectionMethod.Polynomial,
            MethodSpecified = true,
            N = 1,
            NSpecified = true
         };
      }
   }
}
