/*
 * Supplies default settings for new XY reduction Y-at-X transforms, pointing them at cursor "1".
 */
#nullable enable

using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class XYReductionYAtXTransformGenerator : TransformGeneratorBase
   {
      public XYReductionYAtXTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
         : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.XYReductionYAtX)
      {
      }

      /// <summary>
      /// Overrides the base reflection path so the new settings item starts with Cursor set to the
      /// string "1" instead of being left unset.
      /// </summary>
      protected override object? CreateTransformSettingsItem()
      {
         return new TransformSettingsXYReductionYAtX() 
         {
            Cursor = "1"  
         };
      }
   }
}
