/*
 * Event data pairing an added item with its z-index; a null item throws ArgumentNullException,
 * while the index is stored unchecked.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class ItemAddedEventArgs<T> : EventArgs
   {
      public ItemAddedEventArgs( T addedItem, int zIndex )
      {
         AddedItem = addedItem ?? throw new ArgumentNullException(nameof(addedItem));
         ZIndex = zIndex;
      }

      public T AddedItem { get; }
      public int ZIndex { get; }
   }
}
