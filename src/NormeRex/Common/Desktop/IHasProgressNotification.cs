/*
 * Lets an implementing object expose a single progress notification for callers to run.
 */
namespace NormeRex.Common.Desktop {
    public interface IHasProgressNotification {
        IProgressNotification ProgressNotification { get; }
    }
}
