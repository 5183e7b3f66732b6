/*
 * Runs delegates on a WPF dispatcher: the one owning a given object, else the current thread's,
 * the application's, or a dedicated one. The constructor starts that dedicated thread with its own
 * message loop. Both Invoke and BeginInvoke run the delegate directly when the chosen dispatcher
 * belongs to the calling thread. Disposing or finalizing ends the dedicated loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using NormeRex.Desktop.Internal;
using NormeRex.PlugIns.Desktop;
namespace NormeRex.Desktop.Threading;

public class Dispatcher : IDispatcher, IDisposable
{
    /// <summary>
    /// Comes from the running WPF application when there is one, else from the shared fallback
    /// slot, so it may still be null.
    /// </summary>
    readonly System.Windows.Threading.Dispatcher mainDispatcher =
        Application.Current?.Dispatcher ?? DispatcherHolder.FallbackDispatcher;

    readonly System.Windows.Threading.Dispatcher altDispatcher;

    public Dispatcher() =>
        altDispatcher = CreateAltDispatcher();


    System.Windows.Threading.Dispatcher MainDispatcher => mainDispatcher;

    System.Windows.Threading.Dispatcher AltDispatcher => altDispatcher;

    System.Windows.Threading.Dispatcher CreateAltDispatcher()
    {
        var dispatcher = DispatcherHolder.FallbackDispatcher;
        var readyEvent = new AutoResetEvent(false);

        // A foreground thread, so it keeps the process alive until InvokeShutdown ends its loop.
        var thread = new Thread(() =>
        {
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            readyEvent.Set();
            System.Windows.Threading.Dispatcher.Run();
        })
        { IsBackground = false };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();

        // Needed because the lambda assigns the captured variable; returning earlier would yield
        // the fallback value.
        readyEvent.WaitOne();

        return dispatcher;
    }

    public object Invoke(Priority priority, Delegate d, params object[] args) =>
        Invoke(null, priority, d, args);

    public object Invoke(object dispatcherObject, Priority priority, Delegate d, params object[] args)
    {
        var objectDispatcher = GetDispatcher(dispatcherObject);
        var dispatcher = objectDispatcher ?? GetDefaultDispatcher();
        return InvokeOn(dispatcher, priority, d, args);
    }

    /// <summary>
    /// Same-thread calls skip the queue and ignore the priority, and exceptions surface wrapped in
    /// TargetInvocationException.
    /// </summary>
    object InvokeOn(System.Windows.Threading.Dispatcher dispatcher,
        Priority priority, Delegate d, params object[] args) =>
        dispatcher.Thread != Thread.CurrentThread ? dispatcher.Invoke(d,
            ToDispatcherPriority(priority),
            args) : d.DynamicInvoke(args);

    public Task BeginInvoke(Priority priority, Delegate d, params object[] args) =>
        BeginInvoke(null, priority, d, args);

    public Task BeginInvoke(object dispatcherObject, Priority priority, Delegate d, params object[] args)
    {
        var objectDispatcher = GetDispatcher(dispatcherObject);
        var dispatcher = objectDispatcher ?? GetDefaultDispatcher();
        return BeginInvokeOn(dispatcher,
            priority,
            d,
            args);
    }

    /// <summary>
    /// On the owning thread the delegate runs at once and an exception reaches the caller rather
    /// than faulting the task.
    /// </summary>
    Task BeginInvokeOn(System.Windows.Threading.Dispatcher dispatcher, Priority priority,
        Delegate d, params object[] args) =>
        dispatcher.Thread != Thread.CurrentThread
            ? dispatcher.BeginInvoke(d, ToDispatcherPriority(priority),
                args).Task
            : Task.FromResult(d.DynamicInvoke(args));

    static System.Windows.Threading.Dispatcher GetDispatcher(object dispatcherObject) =>
        dispatcherObject is System.Windows.Threading.DispatcherObject dispatcherObj ? dispatcherObj.Dispatcher : null;

    System.Windows.Threading.Dispatcher GetDefaultDispatcher()
    {
        // Example: with no dispatcher on this thread, no application and an empty fallback slot,
        // the dedicated thread's dispatcher is used.
        return System.Windows.Threading.Dispatcher.FromThread(Thread.CurrentThread) ?? MainDispatcher ?? AltDispatcher;
    }

    DispatcherPriority ToDispatcherPriority(Priority priority)
    {
        // Render maps to Send and Background to ApplicationIdle; any unlisted value becomes
        // DispatcherPriority.Background.
        var result = priority switch
        {
            Priority.Background => DispatcherPriority.ApplicationIdle,
            Priority.Loaded => DispatcherPriority.Loaded,
            Priority.Normal => DispatcherPriority.Normal,
            Priority.Render => DispatcherPriority.Send,
            _ => DispatcherPriority.Background,
        };
        return result;
    }

    void ShutdownAltDispatcher()
    {
        AltDispatcher?.InvokeShutdown();
    }

    // ReSharper disable once GCSuppressFinalizeForTypeWithoutDestructor
#pragma warning disable S3971 // "GC.SuppressFinalize" should not be called
    public void Dispose()
    {
        ShutdownAltDispatcher();
        GC.SuppressFinalize(this);
    }
#pragma warning restore S3971 // "GC.SuppressFinalize" should not be called


    /// <summary>
    /// Covers instances never disposed; Dispose suppresses this so shutdown is not requested twice.
    /// </summary>
    ~Dispatcher() => ShutdownAltDispatcher();
}
