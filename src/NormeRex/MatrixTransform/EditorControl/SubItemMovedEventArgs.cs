/*
 * Event data for a child moved within the parent at ParentZIndex, giving the child's z-index
 * before and after the move; all values are stored unchecked.
 */
namespace NormeRex.MatrixTransform.EditorControl
{
   public class SubItemMovedEventArgs : SubItemEventArgsBase
   {
      public SubItemMovedEventArgs( int parentZIndex, int oldZIndex, int newZIndex )
         : base( parentZIndex )
      {
         OldZIndex = oldZIndex;
         NewZIndex = newZIndex;
      }

      public int OldZIndex { get; }
      public int NewZIndex { get; }
   }
}
