/*
 * Turns an unhandled exception into log entries, an optional stop-icon message box and a Choice
 * returned to the caller. Handle first logs the whole inner-exception chain, then unwraps wrapper
 * exceptions, maps the result to a MessageRequest in FormatUserError, and shows that message only
 * when it is non-empty. The injected message box manager and log are the only state, and the
 * constructor rejects null for either.
 */
namespace App.PackageSignatures
{
   using System;
   using NormeRex.PlugIns.Desktop;
   using NormeRex.PlugIns.Logging;

   internal class ApplicationErrorHandler
   {
      private readonly NormeRex.PlugIns.Desktop.IMessageBoxManager messageBoxManager;
      private readonly ILog log;
      private const string ExceptionTitle = "Application Error";

      public ApplicationErrorHandler(NormeRex.PlugIns.Desktop.IMessageBoxManager messageBoxManager, ILog log)
      {
         this.messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));
         this.log = log ?? throw new ArgumentNullException(nameof(log));
      }

      private IMessageBoxManager MessageBoxManager => this.messageBoxManager;

      private NormeRex.PlugIns.Logging.ILog Log => this.log;

      public Choice Handle(Exception ex)
      {
         // Logging happens before unwrapping, so the wrapper exceptions and every inner exception
         // are recorded, not just the one the user sees.
         this.LogExceptionStack(ex, "HandleApplicationError");
         ex = GetBaseException(ex);

         var error = this.FormatUserError(ex);

         // A null message, as returned for render-thread and invalid-handle failures, suppresses
         // the dialog, but the Choice is still returned.
         if (!string.IsNullOrEmpty(error.Message))
         {
            this.ShowError(error.Message, error.Title);
         }

         return error.Behavior;
      }

      private MessageRequest FormatUserError(Exception ex)
      {
            // Checks run in order and only the first match counts. Because the type branches are
            // chained with else, a COM or IO exception whose message lacks the handle text skips
            // every later check and falls through to the critical-error result.
            if (ex.Message.Contains("UCEERR_RENDERTHREADFAILURE"))
            {
               return new MessageRequest(Choice.Third, null, StringHolder.Value);
            }
         else
            if (ComExceptionFilter.As(ex) != null)
            {
                if (ex.Message.Contains("The handle is invalid. (Exception from HRESULT: 0x80070006 (E_HANDLE))"))
                {
                   return new MessageRequest(Choice.Third, null, StringHolder.Value);
                }
            }
         else
            if (IOExceptionCast.As(ex) != null)
            {
                if (ex.Message.Contains("The handle is invalid."))
                {
                   return new MessageRequest(Choice.Third, null, StringHolder.Value);
                }
            }
         else
            if (AuthenticationStateCorruptedExceptionCast.As(ex) != null)
            {
                return new MessageRequest(Choice.Second, ex.Message, StringHolder.Value);
            }
         else
            if (AuthenticationServiceCallExceptionCast.As(ex) != null)
            {
                return new MessageRequest(Choice.Second, "Connection to the service was lost. Please log in again...", "Session Connection Lost");
            }
         else
            if (SecurityManagerLoadExceptionCast.As(ex) != null)
            {
                return new MessageRequest(Choice.Second, ex.Message, StringHolder.Value);
            }
         else
            if (RecoverableExceptionFilter.As(ex) != null)
            {
                return new MessageRequest(Choice.Third, ex.Message, StringHolder.Value);
            }

         // Fallback for every exception that no earlier branch returned for.
         return new MessageRequest(Choice.First, "Critical error occurred in the application. Please contact support for more detail.", StringHolder.Value);
      }

      private void LogExceptionStack(Exception ex, string source)
      {
         this.Log.Fatal("LogExceptionStack called (" + source + ").");

         for (var exception = ex; exception != null; exception = exception.InnerException)
         {
            this.Log.Fatal("Next exception:.", exception);
         }
      }

      private static Exception GetBaseException(Exception ex)
      {
         // Recurses only while an inner exception exists and the current one passes a wrapper
         // check. For example, a wrapper around a wrapper around an IOException yields the
         // IOException, while an IOException that holds an inner exception is returned unchanged.
         if (ex.InnerException != null && (TargetInvocationExceptionCast.As(ex) != null || AggregateExceptionFilter.As(ex) != null))
         {
            return GetBaseException(ex.InnerException);
         }
         else
         {
            return ex;
         }
      }

      private void ShowError(string message, string title)
      {
         if (title == null)
         {
            title = ExceptionTitle;
         }

         var result = this.MessageBoxManager.Show(message, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
      }
   }
}
