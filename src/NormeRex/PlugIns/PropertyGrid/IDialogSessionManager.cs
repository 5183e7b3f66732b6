/*
 * Factory contract whose single method returns a dialog session.
 */
namespace NormeRex.PlugIns.PropertyGrid
{
    public interface IDialogSessionManager
    {
        IDialogSession CreateSession();
    }
}
