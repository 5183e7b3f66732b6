/*
 * Event data holding only the z-index of a removed item, read-only after construction.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class ItemRemovedEventArgs : EventArgs
   {
      public ItemRemovedEventArgs( int zIndex )
      {
         ZIndex = zIndex;
      }

      public int ZIndex { get; }
   }
}
