using System;
using System.Windows.Threading;

namespace ContextMenuOperations
{
    /// <summary>
    /// The context menu's start: the shell runs it with a command and a file ("/delete" or "/duplicate", then the
    /// path). The handler runs on this thread's dispatcher, since its dialogs are WPF windows; the process ends
    /// once it is done.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            dispatcher.InvokeAsync(async () =>
            {
                try
                {
                    using (var handler = new ContextMenuHandler())
                    {
                        await handler.RunAsync(args);
                    }
                }
                finally
                {
                    dispatcher.InvokeShutdown();
                }
            });
            Dispatcher.Run();
        }
    }
}
