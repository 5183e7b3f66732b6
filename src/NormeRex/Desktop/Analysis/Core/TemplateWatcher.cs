using System;
using System.IO;

namespace NormeRex.Desktop.Analysis.Core
{
    /// <summary>
    /// Watches one file of a directory and raises Changed when it is written, created or renamed to;
    /// after StopWatching no more events are raised.
    /// </summary>
    public sealed class TemplateWatcher : IDisposable
    {
        private readonly FileSystemWatcher watcher;

        public TemplateWatcher(string directory, string fileName)
        {
            watcher = new FileSystemWatcher(directory, fileName)
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size
            };
            watcher.Changed += OnFileChanged;
            watcher.Created += OnFileChanged;
            watcher.Renamed += OnFileChanged;
            watcher.EnableRaisingEvents = true;
        }

        public event EventHandler Changed;

        public void StopWatching()
        {
            watcher.EnableRaisingEvents = false;
        }

        public void Dispose()
        {
            StopWatching();
            watcher.Dispose();
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
