/*
 * Supplies default settings for new XY reduction X-between-Y transforms, pointing them at cursor
 * "1".
 */
#nullable enable

using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class XYReductionXBetweenYTransformGenerator : TransformGeneratorBase
   {
      public XYReductionXBetweenYTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
         : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.XYReductionXBetweenY)
      {
      }

      /// <summary>
      /// Replaces the blank settings instance the base class would build, so Cursor starts out
      /// filled in. The cursor is a string, like the other reductions' cursors.
      /// </summary>
      protected override object? CreateTransformSettingsItem()
      {
         return new TransformSettingsXYReductionXBetweenY()
         {
            Cursor = "1"  
         };
      }
   }
}
