/*
 * Supplies the horizontal XY outlier removal transform's starting settings to the base class's
 * Create, which sizes the matrix slots from that transform's registered information and leaves
 * report content null.
 */
#nullable enable

using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   /// <summary>
   /// Starts horizontal outlier removal removing one outlier at a PCV threshold of "15".
   /// </summary>
   internal class XYOutlierRemovalForHorizontalTransformGenerator : TransformGeneratorBase
   {
      /// <summary>
      /// The fixed class name decides which registry entry Create reads.
      /// </summary>
      public XYOutlierRemovalForHorizontalTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
         : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.XYOutlierRemovalForHorizontal)
      {
      }

      protected override object? CreateTransformSettingsItem()
      {
         // OutliersToRemoveSpecified is set together with the count so the count is marked as
         // supplied.
         return new MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemovalForHorizontal() 
         {
            OutliersToRemove = 1,
            OutliersToRemoveSpecified = true,
            PCVThreshold = "15"
         };
      }
   }
}
