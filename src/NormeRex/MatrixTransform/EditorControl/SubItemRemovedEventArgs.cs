/*
 * Event data naming the removed child's z-index and, through the base class, the z-index of its
 * parent.
 */
namespace NormeRex.MatrixTransform.EditorControl
{
   public class SubItemRemovedEventArgs : SubItemEventArgsBase
   {
      public SubItemRemovedEventArgs( int parentZIndex, int zIndex )
         : base( parentZIndex )
      {
         ZIndex = zIndex;
      }

      public int ZIndex { get; }
   }
}
