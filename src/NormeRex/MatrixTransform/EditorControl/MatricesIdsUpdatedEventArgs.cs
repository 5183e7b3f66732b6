/*
 * Event data wrapping a read-only string-to-string dictionary of updated matrix ids; a null
 * dictionary throws ArgumentNullException, so subscribers always receive one, though it may be
 * empty.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class MatricesIdsUpdatedEventArgs : EventArgs
   {
      public MatricesIdsUpdatedEventArgs( IReadOnlyDictionary<string, string> updatedMatricesIds )
      {
         UpdatedMatricesIds = updatedMatricesIds ?? throw new ArgumentNullException( nameof( updatedMatricesIds ) );
      }

      public IReadOnlyDictionary<string, string> UpdatedMatricesIds { get; }
   }
}
