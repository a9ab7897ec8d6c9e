/*
 * Scheduled job that evicts weblog list cache entries once they are older than the cache's
 * configured lifetime in minutes.
 */
using System;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// Expired cache cleaning
    /// </summary>
    public class CacheJob : IJob
    {
        public void Execute()
        {
            // Expired list cache
            CacheEntity<Int32, WeblogPost> wpce = new CacheEntity<int, WeblogPost>(IFCache.KeyWords.WeblogListKey);
            foreach (CachedObject<WeblogPost> co in wpce.Dict.Values)
            {
                // An entry created at 10:00 with a 30-minute lifetime is removed on the first run
                // after 10:30.
                if (co.Created.AddMinutes(wpce.EntityCachedMinutes) < DateTime.Now)
                {
                    wpce.Remove(co.Data.ID);
                }
            }
        }
    }
}
