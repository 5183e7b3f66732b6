/*
 * Event data for a changed child value: the parent z-index, the child z-index and the new string,
 * which, unlike in ItemValueChangedEventArgs, may be null.
 */
namespace NormeRex.MatrixTransform.EditorControl
{
   public class SubItemValueChangedEventArgs : SubItemEventArgsBase
   {
      public SubItemValueChangedEventArgs( int parentZIndex, int zIndex, string updatedValue )
         : base( parentZIndex )
      {
         ZIndex = zIndex;
         UpdatedValue = updatedValue;
      }

      public int ZIndex { get; }
      public string UpdatedValue { get; }
   }
}
