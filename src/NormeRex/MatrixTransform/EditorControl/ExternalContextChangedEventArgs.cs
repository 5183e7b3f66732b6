/*
 * Event data carrying four independent, read-only flags fixed at construction, so one notification
 * can mark any mix of sample types, sample tables, matrix tables and sample names as updated.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class ExternalContextChangedEventArgs : EventArgs
   {
      public ExternalContextChangedEventArgs( bool sampleTypesUpdated, bool sampleTablesUpdated, bool matrixTablesUpdated, bool sampleNamesUpdated )
      {
         SampleTypesUpdated = sampleTypesUpdated;
         SampleTablesUpdated = sampleTablesUpdated;
         MatrixTablesUpdated = matrixTablesUpdated;
         SampleNamesUpdated = sampleNamesUpdated;
      }

      public bool SampleTypesUpdated { get; }
      public bool SampleTablesUpdated { get; }
      public bool MatrixTablesUpdated { get; }
      public bool SampleNamesUpdated { get; }
   }
}
