/*
 * Base for sub-item event data holding the parent's z-index; its protected constructor permits
 * creation only through derived classes.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class SubItemEventArgsBase : EventArgs
   {
      protected SubItemEventArgsBase( int parentZIndex )
      {
         ParentZIndex = parentZIndex;
      }

      public int ParentZIndex { get; }
   }
}
