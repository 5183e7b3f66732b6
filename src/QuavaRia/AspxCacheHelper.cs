using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using DLogs;

namespace QuavaRia
{
    public static class AspxCacheHelper
    {
        /// <summary>
        /// Make thing not removable to increase speed.
        /// </summary>
        public static void AddToCacheAsNotRemovable(string key, object value)
        {
            // remove any existing key - is for bug fix - it stops it adding dupes to the cache!
            // which causes "An item with the same key has already been added" to be thrown
            object ret = HttpContext.Current.Cache.Remove(key);

            // Insert the lookup into cache
            HttpContext.Current.Cache.Insert(key, value, null, DateTime.MaxValue, Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null );
        }

        /// <summary>
        /// Never returns null: a missing key or a value of another type both reach writeError,
        /// which always throws.
        /// </summary>
        public static T GetNonRemovableClassItemFromCache<T>(string key) where T : class
        {
            T value = HttpContext.Current.Cache[key] as T;
            if (value == null)
            {
                
                writeError(key);                
            }
            return value;
        }

        public static T GetNonRemovableStructItemFromCache<T>(string key) where T : struct
        {
            object value = HttpContext.Current.Cache[key];
            if (value == null)
            {
                writeError(key);
            }
            // A missing key throws ArgumentException; a value boxed as another type throws
            // InvalidCastException here.
            return (T)value;
        }

        private static void writeError(string key)
        {
            string strErrorOut = string.Format("Key='{0}' not found in Aspx cache {1} items.", key, HttpContext.Current.Cache.Count);
            EventLogger.WriteError(strErrorOut);
            EventLogger.WriteStackTrace();
            throw new ArgumentException(strErrorOut);
        } 
    }
}
