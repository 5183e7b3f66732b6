/*
 * External context exposing the user's font name and font size.
 */
namespace NormeRex.PlugIns.PropertyGrid
{
    public interface IUserSettingsContext : IExternalContext
    {
        string FontName { get; }
        double FontSize { get; }
    }
}
