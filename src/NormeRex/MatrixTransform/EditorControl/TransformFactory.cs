/*
 * Turns a ClassName into a fresh Transform by choosing a generator and calling its Create method.
 * The four context objects given to the constructor are checked for null, held, and passed
 * unchanged to whichever generator is built on each call. Class names listed in the lookup table
 * get their own generator type, built by reflection. Every other name falls back to
 * DefaultTransformGenerator, which also receives the class name itself.
 */
#nullable enable

using System;
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class TransformFactory
   {
      /// <summary>
      /// All four arguments are required. A null in any of them throws ArgumentNullException here
      /// rather than later inside a generator.
      /// </summary>
      public TransformFactory(IReadOnlyList<int> sampleTypes, IExternalContext externalContext, SupportedMeasurements supportedMeasurements, ICommonSettings commonSettings)
      {
         SampleTypes = sampleTypes ?? throw new ArgumentNullException(nameof(sampleTypes));
         ExternalContext = externalContext ?? throw new ArgumentNullException(nameof(externalContext));
         SupportedMeasurements = supportedMeasurements ?? throw new ArgumentNullException(nameof(supportedMeasurements));
         CommonSettings = commonSettings ?? throw new ArgumentNullException(nameof(commonSettings));
      }

      private IReadOnlyList<int> SampleTypes { get; }

      private IExternalContext ExternalContext { get; }

      private SupportedMeasurements SupportedMeasurements { get; }

      private ICommonSettings CommonSettings { get; }

      /// <summary>
      /// A new generator is built on every call, so each returned Transform is independent and no
      /// generator state carries over between calls.
      /// </summary>
      public Transform Create(ClassName className)
      {
         return GetTransformGenerator(className).Create();
      }

      private TransformGeneratorBase GetTransformGenerator(ClassName className)
      {
         // Any ClassName absent from the table goes to the default generator. It needs the class
         // name passed in because, unlike the mapped generators, it has no fixed name of its own.
         if (!TransformGeneratorTypes.ContainsKey(className))
         {
            return new DefaultTransformGenerator(SampleTypes, ExternalContext, SupportedMeasurements, CommonSettings, className);
         }

         var transformGeneratorType = TransformGeneratorTypes[className];
         // Activator.CreateInstance looks for a public constructor that matches these four
         // arguments by type, as the XY generators declare. A mapped type without one makes this
         // call throw MissingMethodException. The class name is not passed because each mapped
         // generator hands its own to the base constructor.
         return (TransformGeneratorBase)Activator.CreateInstance(transformGeneratorType, SampleTypes, ExternalContext, SupportedMeasurements, CommonSettings);
      }

      /// <summary>
      /// Maps each class name to the generator type that fills in its default settings. Giving a
      /// transform custom defaults means adding an entry here, and the type must derive from
      /// TransformGeneratorBase or the cast above throws InvalidCastException. A repeated key would
      /// make this initializer throw when the factory is constructed, since the table is an
      /// instance field built per factory.
      /// </summary>
      private readonly Dictionary<ClassName, Type> TransformGeneratorTypes = new Dictionary<ClassName, Type>
      {
         { ClassName.AutoFlag, typeof(AutoFlagTransformGenerator) },
         { ClassName.BlankCorrection, typeof(BlankCorrectionTransformGenerator) },
         { ClassName.ClusterAnalysis, typeof(ClusterAnalysisTransformGenerator) },
         { ClassName.DilutionFactors, typeof(DilutionFactorsTransformGenerator) },
         { ClassName.DoseResponseCurves, typeof(DoseResponseCurvesTransformGenerator) },
         { ClassName.DualMatrixExpression, typeof(DualMatrixExpressionTransformGenerator) },
         { ClassName.ExpressionBySampleReplicates, typeof(ExpressionBySampleReplicatesTransformGenerator) },
         { ClassName.ExpressionBySampleType, typeof(ExpressionBySampleTypeTransformGenerator) },
         { ClassName.Factor, typeof(FactorTransformGenerator) },
         { ClassName.GeneralCurveFit, typeof(GeneralCurveFitTransformGenerator) },
         { ClassName.MatrixExpression, typeof(MatrixExpressionTransformGenerator) },
         { ClassName.Percentage, typeof(PercentageTransformGenerator) },
         { ClassName.PositionExpression, typeof(PositionExpressionTransformGenerator) },
         { ClassName.ScanBlankCorrection, typeof(ScanBlankCorrectionTransformGenerator) },
         { ClassName.StandardCurveFit, typeof(StandardCurveFitTransformGenerator) },
         { ClassName.StandardCurveFitFromLibrary, typeof(StandardCurveFitFromLibraryTransformGenerator) },
         { ClassName.XYBaselineCorrection, typeof(XYBaselineCorrectionTransformGenerator) },
         { ClassName.XYBlankCorrection, typeof(XYBlankCorrectionTransformGenerator) },
         { ClassName.XYOutlierRemoval, typeof(XYOutlierRemovalTransformGenerator) },
         { ClassName.XYOutlierRemovalForHorizontal, typeof(XYOutlierRemovalForHorizontalTransformGenerator) },
         { ClassName.XYReductionFitParameter, typeof(XYReductionFitParameterTransformGenerator) },
         { ClassName.XYReductionXAtY, typeof(XYReductionXAtYTransformGenerator) },
         { ClassName.XYReductionYAtX, typeof(XYReductionYAtXTransformGenerator) },
         { ClassName.XYReductionXBetweenY, typeof(XYReductionXBetweenYTransformGenerator) }
      };
   }
}
