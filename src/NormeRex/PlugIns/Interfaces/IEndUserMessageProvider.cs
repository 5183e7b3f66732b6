/*
 * Lets plug-ins show an error message to the end user, with an optional caption.
 */
namespace NormeRex.PlugIns.Interfaces
{
    public interface IEndUserMessageProvider
    {
        void ShowErrorMessage(string message, string caption = null);
    }
}
