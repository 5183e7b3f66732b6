/*
 * Builds a skeleton Transform for one class name and leaves the settings item and report content
 * to overridable hooks. Create reads the transform's registered description to size empty input
 * and output matrix arrays. It then calls CreateTransformSettingsItem and
 * CreateTransformReportContent, which subclasses override to supply defaults. The constructor
 * rejects null context objects, and GetCurrentNumberOfContainers gives subclasses a container
 * count.
 */
#nullable enable
using System;
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal abstract class TransformGeneratorBase
   {  
      protected TransformGeneratorBase(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supportedMeasurements, ICommonSettings commonSettings, ClassName transformClassName)
      {
         SampleTypes = sampleTypes ?? throw new ArgumentNullException(nameof(sampleTypes));
         ExternalContext = externalContext ?? throw new ArgumentNullException(nameof(externalContext));
         SupportedMeasurements = supportedMeasurements ?? throw new ArgumentNullException(nameof(supportedMeasurements));
         CommonSettings = commonSettings ?? throw new ArgumentNullException(nameof(commonSettings));
         TransformClassName = transformClassName;
      }

      protected IReadOnlyList<int> SampleTypes { get; }

      protected IExternalContext? ExternalContext { get; }

      protected SupportedMeasurements SupportedMeasurements { get; }

      protected ICommonSettings CommonSettings { get; }

      protected ClassName TransformClassName { get; }

      public Transform Create()
      {
         // The lookup assumes TransformsInformation holds an entry for this class name.
         var transform = TransformsInformation.DictionaryInfo[TransformClassName];

         // Each array gets one slot per declared matrix type. For example, two input types give an
         // Input array of length 2. The slots are left at their default values for the editor to
         // fill.
         return new Transform()
         {
            ClassName = TransformClassName,
            Matrices = new TransformMatrices()
            {
               Input = new InputMatrix[transform.InputMatrixTypes.Count],
               Output = new OutputMatrix[transform.OutputMatrixTypes.Count]
            },
            Settings = new TransformSettings()
            { 
               Item = CreateTransformSettingsItem()
            },
            ReportContent = CreateTransformReportContent()
         };
      }

      /// <summary>
      /// By default the item is a blank instance of the settings type registered for the class,
      /// built through its parameterless constructor.
      /// </summary>
      protected virtual object? CreateTransformSettingsItem()
      {
         return Activator.CreateInstance(TransformInformationHelper.GetTransformInformation(TransformClassName).SettingsType);
      }

      /// <summary>
      /// There is no report content unless a subclass overrides this.
      /// </summary>
      protected virtual TransformReportContent? CreateTransformReportContent()
      {
         return null;
      }

      /// <summary>
      /// Returns 1 when there is no context or the context reports no containers, so callers get a
      /// usable count without checking for null.
      /// </summary>
      protected int GetCurrentNumberOfContainers()
      {
         return ExternalContext?.GetContainers()?.NumContainers ?? 1;
      }
   }
}
