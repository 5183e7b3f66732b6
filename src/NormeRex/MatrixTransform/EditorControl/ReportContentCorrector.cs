/*
 * Shifts the transform numbers stored on curve-overlay report curves after a transform is inserted
 * into or removed from the analysis. Correct does nothing when the model has no report items.
 * Otherwise each curve with a specified TransformNum above fromIndex is moved up by one when a
 * transform was added, or down by one when one was removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class ReportContentCorrector
   {
      public ReportContentCorrector( MatrixTransformAnalysis mtaModel )
      {
         MtaModel = mtaModel ?? throw new ArgumentNullException( nameof( mtaModel ) );
      }

      private MatrixTransformAnalysis MtaModel { get; }

      public void Correct( int fromIndex, bool transformAdded )
      {
         if ( MtaModel?.Report?.Items == null )
         {
            return;
         }

         this.CorrectCurveOverlayReports( fromIndex: fromIndex, transformAdded );
      }

      private void CorrectCurveOverlayReports( int fromIndex, bool transformAdded )
      {
         foreach ( var curve in this.EnumerateReportCurves( fromIndex ) )
         {
            if ( transformAdded )
            {
               this.IncrementCurveTransformIndex( curve );
            }
            else
            {
               this.DecrementCurveTransformIndex( curve );
            }
         }
      }

      private IEnumerable<CurveOverlayReportCurve> EnumerateReportCurves( int fromIndex )
      {
         return MtaModel.Report.Items.OfType<CurveOverlayReport>()
            .Where( x => true )
            .SelectMany( x => x.Curves )
            .Where( x => x.TransformNumSpecified && ( x.TransformNum >= fromIndex + 1 ) );
      }

      private void IncrementCurveTransformIndex( CurveOverlayReportCurve curve )
      {
         curve.TransformNum = curve.TransformNum + 1;
      }

      private void DecrementCurveTransformIndex( CurveOverlayReportCurve curve )
      {
         curve.TransformNum = curve.TransformNum - 1;
      }
   }
}
