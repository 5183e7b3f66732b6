/*
 * Generic event data pairing a z-index with a new value; a null value throws
 * ArgumentNullException, so subscribers can rely on NewValue being non-null.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class ItemValueChangedEventArgs<T> : EventArgs
   {
      public ItemValueChangedEventArgs( int zIndex, T newValue )
      {
         ZIndex = zIndex;
         NewValue = newValue ?? throw new ArgumentNullException(nameof(newValue));
      }

      public int ZIndex { get; }
      public T NewValue { get; }
   }
}
