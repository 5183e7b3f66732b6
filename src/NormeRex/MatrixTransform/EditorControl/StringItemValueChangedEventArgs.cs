/*
 * Fixes the value type to string, so a null new value still throws in the base constructor.
 */
namespace NormeRex.MatrixTransform.EditorControl
{
   public class StringItemValueChangedEventArgs : ItemValueChangedEventArgs<string>
   {
      public StringItemValueChangedEventArgs( int zIndex, string newValue )
         : base( zIndex, newValue )
      {
      }
   }
}
