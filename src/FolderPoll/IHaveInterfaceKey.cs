namespace FolderPoll
{
   /// <summary>
   /// Marks the argument parsers of the Folder Poll launch options that are found by their key.
   /// </summary>
   internal interface IHaveInterfaceKey
   {
   }
}
