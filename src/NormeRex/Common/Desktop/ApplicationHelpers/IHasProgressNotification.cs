/*
 * Exposes an IProgressNotification for code that shows visual progress.
 */
namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    public interface IHasProgressNotification
    {
        IProgressNotification ProgressNotification { get; }
    }
}
