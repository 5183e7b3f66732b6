/*
 * Sends message requests to one SaamHostControl kept in a static field, which BindSaamHost must
 * set first. DisplaySaam wraps its arguments in SaamSettings and enqueues them on the host, while
 * Remove goes through ApplicationSafeInvoke to run on the host's dispatcher thread.
 */
using System;
using System.Threading;
using NormeRex.Common.Desktop.Saam;

namespace NormeRex.Desktop.Explorer.Helpers
{
    public static class SaamProvider
    {
        private static SaamHostControl saamHostControl;

        public static readonly Guid FolderPollNotInstalled = new Guid("E9CCCD0E-FF34-4959-8AB2-334A5A75DB41");

        /// <summary>
        /// Null is rejected, so once bound the field stays non-null, and a later call replaces the
        /// host.
        /// </summary>
        public static void BindSaamHost(SaamHostControl saamHostControl)
        {
            if (saamHostControl == null)
                throw new ArgumentNullException("saamHostControl");

            SaamProvider.saamHostControl = saamHostControl;
        }

        private static void EnqueueAddSaam(SaamSettings saamSettings)
        {
            saamHostControl.EnqueueAddSaam(saamSettings);
        }

        public static void DisplaySaam(
            Guid id,
            SaamMessageType type,
            bool canClose,
            bool canStopShowing,
            string message,
            string commandName = null,
            params Action<string>[] linkActions)
        {
            EnqueueAddSaam(
                new SaamSettings(id, type, canClose, canStopShowing, message, commandName, linkActions));
        }

        public static void Remove(string commandName)
        {
            ApplicationSafeInvoke(() => saamHostControl.RemoveByCommandName(commandName));
        }

        /// <summary>
        /// Does nothing before a host is bound. On the dispatcher's thread the action runs at once;
        /// from any other thread BeginInvoke queues it, and this call returns before it runs.
        /// </summary>
        private static void ApplicationSafeInvoke(Action codeToRun)
        {
            if (saamHostControl == null)
                return;

            if (saamHostControl.Dispatcher.Thread == Thread.CurrentThread)
                codeToRun();
            else
                saamHostControl.Dispatcher.BeginInvoke(codeToRun);
        }
    }
}
