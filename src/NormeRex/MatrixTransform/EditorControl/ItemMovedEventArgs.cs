/*
 * Event data recording an item's z-index before and after a move; both values are stored unchecked
 * and are read-only afterwards.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class ItemMovedEventArgs : EventArgs
   {
      public ItemMovedEventArgs( int oldZIndex, int newZIndex )
      {
         OldZIndex = oldZIndex;
         NewZIndex = newZIndex;
      }

      public int OldZIndex { get; }
      public int NewZIndex { get; }
   }
}
