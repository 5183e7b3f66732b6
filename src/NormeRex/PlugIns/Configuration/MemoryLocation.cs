/*
 * Stores settings only in memory, in dictionaries. One dictionary maps keys to boxed values of any
 * type, and another caches child locations made on first request. Each key holds one value
 * whatever setter wrote it, and each getter falls back when the key is missing or holds another
 * type.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Configuration
{
    [Serializable]
    internal class MemoryLocation
          : IPrimitiveLocation
    {
        private Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
        private Dictionary<string, IPrimitiveLocation> SubLocations { get; } = new Dictionary<string, IPrimitiveLocation>();

        public MemoryLocation() { }

        public IPrimitiveLocation this[string subFolder] => GetLocation( subFolder );

        /// <summary>
        /// A missing key, a stored null or a value of another type all give fallbackValue; for
        /// example, after SetInt("k", 5), GetString("k") returns "".
        /// </summary>
        public string GetString( string key, string fallbackValue = "" )
        => this.GetValue( key ) as string ?? fallbackValue;

        public void SetString( string key, string value )
               => this.Values[ key ] = value;

        public int GetInt( string key, int fallbackValue = 0 )
        {
            // The as-cast gives null when the key is absent or holds another type, so a stored
            // string "5" returns fallbackValue, not 5.
            int? val = this.GetValue( key ) as int?;

            return !val.HasValue ? fallbackValue : val.GetValueOrDefault();
        }

        public void SetInt( string key, int value )
               => this.Values[ key ] = value;

        public bool GetBool( string key, bool fallbackValue = false )
        {
            bool? val = this.GetValue( key ) as bool?;

            return !val.HasValue ? fallbackValue : val.GetValueOrDefault();
        }

        public void SetBool( string key, bool value )
               => this.Values[ key ] = value;

        public byte[] GetBinary( string key, byte[] fallbackValue = null )
               => this.GetValue( key ) as byte[] ?? fallbackValue;

        public void SetBinary( string key, byte[] value )
               => this.Values[ key ] = value;

        /// <summary>
        /// Returns null for a missing key instead of throwing, and each getter treats that as a
        /// miss; a null key still throws ArgumentNullException from the dictionary.
        /// </summary>
        private object GetValue( string key )
        {
            if ( !this.Values.ContainsKey( key ) )
            {
                return null;
            }

            return this.Values[ key ];
        }

        /// <summary>
        /// Creates and stores an empty child on first access, so later calls with the same name
        /// return the same instance and keep its values.
        /// </summary>
        private IPrimitiveLocation GetLocation( string key )
        {
            if ( !this.SubLocations.ContainsKey( key ) )
            {
                this.SubLocations[ key ] = new MemoryLocation();
            }

            return this.SubLocations[ key ];
        }

        public void DeleteValue(string key)
        {
			bool val = this.Values.Remove(key);
        }
    }
}
