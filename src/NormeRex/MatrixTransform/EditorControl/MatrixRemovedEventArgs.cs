/*
 * Event data carrying only a removed matrix's id, stored unchecked and read-only.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class MatrixRemovedEventArgs : EventArgs
   {
      public MatrixRemovedEventArgs( string id )
      {
         Id = id;
      }

      public string Id { get; }
   }
}
