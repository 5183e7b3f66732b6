/*
 * Exposes the string key that identifies a custom import method reference.
 */
namespace NormeRex.ImportMethods.Custom
{
    public interface ICustomImportMethodRef
    {
        string Key { get; }
    }
}
