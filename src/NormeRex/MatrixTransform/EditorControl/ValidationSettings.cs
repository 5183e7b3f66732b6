namespace NormeRex.MatrixTransform.EditorControl
{
   /// <summary>
   /// What a configuration XML check allows: the hub refuses changed script items unless scripts may be modified.
   /// Used by the data hub and the XML section.
   /// </summary>
   public class ValidationSettings
   {
      public ValidationSettings( bool canModifyScripts )
      {
         CanModifyScripts = canModifyScripts;
      }

      public bool CanModifyScripts { get; }
   }
}
