/*
 * Holds the values the three launch argument parsers read and write.
 */
namespace FolderPoll
{
   internal class LaunchOptions
   {
      public string SnippetPath { get; set; }

      public bool NoAppWin { get; set; }

      public bool StartService { get; set; }
   }
}
