/*
 * Builds one MatrixSettings per output matrix of a transform, lazily as the caller enumerates. For
 * each output, GenerateMatrix looks up the settings of the matching input matrix in the analysis
 * model, unless the transform's class is in NonChangeableTransforms. It then creates settings
 * carrying the output id and optional numeric formatting. Finally it attaches report contents
 * built for the transform class, copying sample table replicates from that input matrix when one
 * was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class MatrixSettingsFactory
   {
      public MatrixSettingsFactory( MatrixTransformAnalysis mtaModel )
      {
         MtaModel = mtaModel ?? throw new ArgumentNullException( nameof( mtaModel ) );
      }

      private MatrixTransformAnalysis MtaModel { get; }

      public IEnumerable<MatrixSettings> Create( Transform transform )
      {
         // As an iterator, this body runs only when the result is enumerated, and
         // transform.Matrices.Output must be non-null at that point.
         for ( int index = 0; index < transform.Matrices.Output.Length; index++ )
         {
            var outputMatrix = transform.Matrices.Output[ index ];
            yield return GenerateMatrix( transform, index, outputMatrix.Id );
         }
      }

      private MatrixSettings GenerateMatrix( Transform transform, int outputMatrixIndex, string outputMatrixId )
      {
         var inputTransformMatrix = MatrixTransformAnalysisExtensions.NonChangeableTransforms.Contains( transform.ClassName )
            ? null
            : this.GetInputMatrixSettings( transform, outputMatrixIndex );

         var output = CreateMatrix( outputMatrixId, GetOutputFormatting( transform.ClassName, outputMatrixIndex ) );
         output.ReportContents = this.GetReportContents( transform.ClassName, inputTransformMatrix );
         return output;
      }

      private NumericalFormatting GetOutputFormatting( ClassName className, int outputMatrixIndex )
      {
         // Only the first output of a ClassIndexFilter transform gets general formatting with zero
         // precision; every other output gets null formatting.
         return
            ( className == ClassName.ClassIndexFilter
              && outputMatrixIndex == 0
            )
               ? new NumericalFormatting { Type = NumericalFormattingType.General, Precision = 0 }
               : null;
      }

      private MatrixSettings GetInputMatrixSettings( Transform transform, int outputMatrixIndex )
      {
         var anyTransformInputMatrices = transform.Matrices?.Input?.Any() ?? false;
         if ( !anyTransformInputMatrices )
         {
            return null;
         }

         // Inputs are paired with outputs by position, and surplus outputs reuse the last input:
         // with two inputs, output index 3 takes the id of input 1.
         var transformInputMatrixId = transform.Matrices.Input.Count() <= outputMatrixIndex
            ? transform.Matrices.Input.Last().Id
            : transform.Matrices.Input[ outputMatrixIndex ].Id;

         // Returns null when no matrix in the model has that id, which leaves the replicates at
         // their factory defaults.
         return MtaModel.Matrices.FirstOrDefault( x => ( x.Id == transformInputMatrixId ) );
      }

      private MatrixSettings CreateMatrix( string id, NumericalFormatting formatting )
      {
         return new MatrixSettings
         {
            Id = id,
            NumericalFormatting = formatting
         };
      }

      private MatrixReportContents GetReportContents( ClassName className, MatrixSettings inputTransformMatrix )
      {
         var output = MatrixTransformAnalysisFactory.CreateMatrixReportContents( className );
         if ( inputTransformMatrix != null )
         {
            output.SampleTableReplicates = inputTransformMatrix.ReportContents.SampleTableReplicates;
         }

         return output;
      }
   }
}
