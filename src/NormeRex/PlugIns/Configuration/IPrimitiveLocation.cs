/*
 * Describes a hierarchical key-value store: the indexer returns a child location by name, the
 * typed getters take a fallback value as the caller's default, and the setters and DeleteValue
 * each change a single key.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IPrimitiveLocation
    {
        IPrimitiveLocation this[string subFolder] { get; }
        string GetString( string key, string fallbackValue = "" );
        void SetString( string key, string value );
        int GetInt( string key, int fallbackValue = 0 );
        void SetInt( string key, int value );
        bool GetBool( string key, bool fallbackValue = false );
        void SetBool( string key, bool value );
        byte[] GetBinary( string key, byte[] fallbackValue = null );
        void SetBinary( string key, byte[] value );
        void DeleteValue(string key);

    }
}
