/*
 * Pairs a watched folder with the process to launch as a serializable IProcessConfiguration whose
 * properties are read-only.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.External;

using System;

namespace NormeRex.Desktop.FolderPoll
{
   [Serializable]
   public class FolderPollConfiguration : IProcessConfiguration
   {
      public FolderPollConfiguration(
         WatchedFolder folder,
         ProcessToLaunch process)
      {
         Folder = folder;
         Process = process;
      }

      /// <summary>
      /// Returns a new instance on each read, pairing WatchedFolder.None with ProcessToLaunch.None.
      /// </summary>
      public static FolderPollConfiguration Empty =>
         new FolderPollConfiguration(
            WatchedFolder.None,
            ProcessToLaunch.None);

      public WatchedFolder Folder { get; }

      public ProcessToLaunch Process { get; }
   }
}
