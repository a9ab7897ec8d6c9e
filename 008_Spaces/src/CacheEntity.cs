using System;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// A dictionary of single entities kept in IFCache under cacheName, so every instance made
    /// with the same name shares the same entries. Entries older than EntityCachedMinutes count as
    /// missing; CacheJob removes them.
    /// </summary>
    public class CacheEntity<TKey, TValue>
    {
        private Dictionary<TKey, CachedObject<TValue>> dict;
        private int entityCachedMinutes = 30;

        public CacheEntity(string cacheName)
        {
            dict = IFCache.Get(cacheName) as Dictionary<TKey, CachedObject<TValue>>;
            if (dict == null)
            {
                lock (typeof(CacheEntity<TKey, TValue>))
                {
                    dict = IFCache.Get(cacheName) as Dictionary<TKey, CachedObject<TValue>>;
                    if (dict == null)
                    {
                        dict = new Dictionary<TKey, CachedObject<TValue>>();
                        IFCache.Max(cacheName, dict);
                    }
                }
            }
        }

        /// <summary>
        /// The entity cache of blog posts, shared with the data providers.
        /// </summary>
        public static CacheEntity<int, WeblogPost> GetBlogEntityCache()
        {
            return new CacheEntity<int, WeblogPost>(IFCache.KeyWords.WeblogListKey);
        }

        public int EntityCachedMinutes
        {
            get { return entityCachedMinutes; }
        }

        /// <summary>
        /// A copy of the entries, so a caller may remove entries while it walks it.
        /// </summary>
        public Dictionary<TKey, CachedObject<TValue>> Dict
        {
            get
            {
                lock (dict)
                {
                    return new Dictionary<TKey, CachedObject<TValue>>(dict);
                }
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (dict)
            {
                CachedObject<TValue> co;
                return dict.TryGetValue(key, out co) && !IsExpired(co);
            }
        }

        /// <summary>
        /// Returns the default value (null for classes) when the key is missing or expired.
        /// </summary>
        public TValue Get(TKey key)
        {
            lock (dict)
            {
                CachedObject<TValue> co;
                if (dict.TryGetValue(key, out co) && !IsExpired(co))
                    return co.Data;
                return default(TValue);
            }
        }

        /// <summary>
        /// Adding a key that is already there replaces its entry.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            lock (dict)
            {
                dict[key] = new CachedObject<TValue>(value);
            }
        }

        public void Remove(TKey key)
        {
            lock (dict)
            {
                dict.Remove(key);
            }
        }

        public TValue this[TKey key]
        {
            get { return Get(key); }
            set { Add(key, value); }
        }

        private bool IsExpired(CachedObject<TValue> co)
        {
            return co.Created.AddMinutes(entityCachedMinutes) < DateTime.Now;
        }
    }
}
