/*
 * Supplies default settings for new XY blank correction transforms, with blank group "1" and a
 * blank sample type taken from the layout's sample types.
 */
#nullable enable

using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class XYBlankCorrectionTransformGenerator : TransformGeneratorBase
   {
      public XYBlankCorrectionTransformGenerator(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supporterMeasurements, ICommonSettings pws)
         : base(sampleTypes, externalContext, supporterMeasurements, pws, ClassName.XYBlankCorrection)
      {
      }

      /// <summary>
      /// TransformInformationHelper works out the sample type from SampleTypes, with 3 (marked
      /// Blank) as the value asked for, and the result is narrowed to byte. BlankTypeSpecified is
      /// set so the type counts as present, while BlankGroup is a string and needs no flag.
      /// </summary>
      protected override object? CreateTransformSettingsItem()
      {
         return new TransformSettingsXYBlankCorrection()
         {
            BlankGroup = "1",
            BlankType = (byte)TransformInformationHelper.GetLayoutSampleTypeValueOrDefault(SampleTypes, 3 /* Blank */),
            BlankTypeSpecified = true
         };
      }
   }
}
