/*
 * Supplies default settings for new XY reduction X-at-Y transforms, pointing them at cursor "1".
 */
#nullable enable

using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class XYReductionXAtYTransformGenerator : TransformGeneratorBase
   {
      public XYReductionXAtYTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
         : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.XYReductionXAtY)
      {
      }

      /// <summary>
      /// Overrides the base reflection path so the new item does not start with an empty Cursor.
      /// The cursor is held as a string, not a number.
      /// </summary>
      protected override object? CreateTransformSettingsItem()
      {
         return new MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtY() { Cursor = "1"  };
      }
   }
}
