/*
 * Event data wrapping a read-only string-to-string dictionary of updated matrix names; a null
 * dictionary throws ArgumentNullException, so subscribers always receive one, though it may be
 * empty.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class MatricesNamesUpdatedEventArgs : EventArgs
   {
      public MatricesNamesUpdatedEventArgs( IReadOnlyDictionary<string, string> updatedMatricesNames )
      {
         UpdatedMatricesNames = updatedMatricesNames ?? throw new ArgumentNullException( nameof( updatedMatricesNames ) );
      }

      public IReadOnlyDictionary<string, string> UpdatedMatricesNames { get; }
   }
}
