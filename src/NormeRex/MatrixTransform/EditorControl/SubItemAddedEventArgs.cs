/*
 * Event data pairing a parent's z-index with an added child item; a null item throws
 * ArgumentNullException, while the index is stored unchecked.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class SubItemAddedEventArgs<T> : SubItemEventArgsBase
   {
      public SubItemAddedEventArgs( int parentZIndex, T addedItem )
         : base( parentZIndex )
      {
         AddedItem = addedItem ?? throw new ArgumentNullException(nameof(addedItem));
      }

      public T AddedItem { get; }
   }
}
