using System;

namespace Spaces
{
    /// <summary>
    /// One entry of a CacheEntity: the cached value and when it was put there.
    /// </summary>
    public class CachedObject<T>
    {
        private DateTime created;
        private T data;

        public CachedObject(T data)
        {
            this.data = data;
            this.created = DateTime.Now;
        }

        public DateTime Created
        {
            get { return created; }
        }

        public T Data
        {
            get { return data; }
        }
    }
}
