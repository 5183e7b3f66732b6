/*
 * Defines three values naming where wizard data comes from: Import, Manual or Generated.
 */
namespace NormeRex.Desktop.ProtocolWizard
{
    public enum DataOrigin
    {
        Import,
        Manual,
        Generated
    }
}
