using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.External;
using NormeRex.PlugIns.Logging;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace FolderPoll
{
   internal class FolderPollLauncher
   {
      private const string ExecutableName = "FolderPoll.Manager.exe";

      private readonly IProductLocations _locations;
      private readonly ILog _log;

      public FolderPollLauncher(
         IFolderPollLocations locations, ILog log)
      {
         _locations = locations ??
            throw new ArgumentNullException(nameof(locations));

         _log = log ?? throw new ArgumentNullException(nameof(log));
      }

      private IProductLocations Locations => _locations;

      private string ExecutablePath => Path.Combine(
         Locations.InstallationFolder, ExecutableName);

      private ILog Log => _log;

      /// <summary>
      /// Starts the manager without arguments and returns at once; the process exit code is never
      /// read.
      /// </summary>
      public void LaunchFolderPoll()
      {
         if (!VerifyExecutablePath()) return;

         Log.Debug(
            $"Launching Folder Poll without arguments to review changes.",
            ExceptionHolder.StoredException);

         // Do not wait for a result, this is called from an event handler
         // and is not typically run in the context of a task.
         Process _ = Process.Start(ExecutablePath);
      }

      /// <summary>
      /// Never throws: UAC refusal and any other failure are turned into failed responses.
      /// </summary>
      public async Task<Response> LaunchFolderPollAsync(
         string commandLineArguments)
      {
         try
         {
            return await MonitorExitCode(commandLineArguments);
         }
         catch (Win32Exception w32)
         {
            // User must answer the UAC prompt to launch the executable.
            Log.Error("Failed to launch Folder Poll application. UAC access failed.", w32);
            return FolderPollErrorResponses.AccessDeniedResponse;
         }
         catch (Exception e)
         {
            Log.Error("Failed to launch Folder Poll application. Unexpected exception occurred.", e);
            return Response.CreateFailed("Failed to launch Folder Poll application, see logs for more information.");
         }
      }

      /// <summary>
      /// Monitor the exit code for the invoked process and wait for execution
      /// to complete to return a response based on the process exit code.
      /// </summary>
      /// <param name="commandLineArguments">The command line options
      /// supplied to the Folder Poll executable.</param>
      /// <returns>A valid response if the process exited with code zero.</returns>
      /// <exception cref="Win32Exception">Thrown if the
      /// current user does not permit UAC.</exception>
      private async Task<Response> MonitorExitCode(
         string commandLineArguments)
      {
         // A missing executable is reported as an invalid version rather than thrown.
         if (!VerifyExecutablePath()) return FolderPollErrorResponses.InvalidVersionResponse;

         Process process = CreateProcess(commandLineArguments);

         var source = new TaskCompletionSource<bool>();
         // The handler is attached before Start so an exit that happens quickly is not missed.
         RegisterExitEventHandler(process, source);

         // With "runas" the shell performs the launch, so Start may return false without giving a
         // process.
         if (!process.Start()) return FolderPollErrorResponses.InvalidVersionResponse;

         // Completes only when Exited fires; if the process never exits, this await never returns.
         bool result = await source.Task;
         // Only exit code zero counts as success; any other code yields the damaged response.
         return result ? Response.Valid : FolderPollErrorResponses.DamagedResponse;
      }

      private Process CreateProcess(string commandLineArguments)
      {
         var startInfo = new ProcessStartInfo()
         {
            FileName = ExecutablePath,
            Arguments = commandLineArguments,
            Verb = "runas"
         };

         return new Process()
         {
            StartInfo = startInfo,
            EnableRaisingEvents = true
         };
      }

      private void RegisterExitEventHandler(
         Process process, TaskCompletionSource<bool> source)
      {          
         process.Exited +=
            (o, e) =>
            {
               Log.Debug($"Process exited. Has Exited: {process.HasExited}; Exit Code: {process.ExitCode}", ExceptionHolder.StoredException);
               // Exited fires once per process, so SetResult is called only once.
               source.SetResult(process.ExitCode == 0);
            };
      }

      private bool VerifyExecutablePath()
      {
         if (File.Exists(ExecutablePath)) return true;

         Log.Error(
            "Failed to locate Folder Poll executable at " +
               $"{ExecutablePath}.",
            ExceptionHolder.StoredException);

         return false;
      }
   }
}
