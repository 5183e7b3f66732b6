/*
 * Replaces an old report id with a new one inside the comma-separated table id lists kept on each
 * matrix of the analysis model. Correct picks SampleTableIds for a SampleTableReport and
 * MatrixTableIds for a MatrixTableReport, returns at once for other report types, and skips
 * matrices without report contents. UpdateTableIdsCsv performs the substitution on each list.
 */
using System;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.Data.Xml;
using System.Linq;

namespace NormeRex.MatrixTransform.EditorControl
{
   internal class MatrixReportContentCorrector
   {
      public MatrixReportContentCorrector( MatrixTransformAnalysis mtaModel )
      {
         MtaModel = mtaModel;
      }

      public MatrixTransformAnalysis MtaModel { get; }

      public void Correct( ReportItemBase reportItem, string oldReportId, string newReportId )
      {
         if ( !( reportItem is SampleTableReport || reportItem is MatrixTableReport ) )
         {
            return;
         }

         foreach ( var matrix in this.MtaModel.Matrices )
         {
            if ( matrix.ReportContents != null )
            {
               if ( reportItem is SampleTableReport )
               {
                  matrix.ReportContents.SampleTableIds = UpdateTableIdsCsv( matrix.ReportContents.SampleTableIds, oldReportId, newReportId );
               }
               else
               {
                  matrix.ReportContents.MatrixTableIds = UpdateTableIdsCsv( matrix.ReportContents.MatrixTableIds, oldReportId, newReportId );
               }
            }
         }
      }

      private string UpdateTableIdsCsv( string tableIdsCsv, string oldTableId, string newTableId )
      {
         // The substring test is only a quick exit: "T1" is contained in "T10,T2", so the exact
         // match below makes the final decision.
         if ( string.IsNullOrEmpty( tableIdsCsv )
              || !tableIdsCsv.Contains( oldTableId ) )
         {
            return tableIdsCsv;
         }

         var tableIds = tableIdsCsv.Split( new[] { "," }, StringSplitOptions.None );
         int index = tableIds.GetIndexOf( id => ( id == oldTableId ) );
         if ( index < 0 )
         {
            return tableIdsCsv;
         }
         tableIds[ index ] = newTableId;

         // Empty entries are dropped on rejoin, so "A,,B" with A renamed to C becomes "C,B", and
         // an empty new id removes the entry.
         return string.Join( ",",
            tableIds.Where( id => !string.IsNullOrEmpty( id ) ) );
      }
   }
}
