/*
 * Supplies default settings for new XY outlier removal transforms: three regression points and a
 * threshold of "15".
 */
#nullable enable

using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class XYOutlierRemovalTransformGenerator : TransformGeneratorBase
   {
      public XYOutlierRemovalTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
         : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.XYOutlierRemoval)
      {
      }

      /// <summary>
      /// NumRegressionPoints is paired with its Specified flag set to true so it counts as present.
      /// Threshold is held as a string and is assigned directly, with no flag.
      /// </summary>
      protected override object? CreateTransformSettingsItem()
      {
         return new TransformSettingsXYOutlierRemoval()
         {
            NumRegressionPoints = 3,
            NumRegressionPointsSpecified = true,
            Threshold = "15"
         };
      }
   }
}
