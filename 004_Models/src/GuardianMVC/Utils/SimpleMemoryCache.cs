using System;
using System.Runtime.Caching;

namespace GuardianMVC.Utils
{
    /// <summary>Keeps what a key's factory made for a while, so repeated pages do not read it again.</summary>
    public class SimpleMemoryCache<TItem>
    {
        private static readonly TimeSpan LifeTime = TimeSpan.FromMinutes(10);
        private readonly MemoryCache cache = new MemoryCache(typeof(TItem).Name);

        public TItem GetOrCreate(object key, Func<TItem> createItem)
        {
            var k = key.ToString();
            if (cache.Get(k) is TItem item)
            {
                return item;
            }
            item = createItem();
            if (item != null) cache.Set(k, item, DateTimeOffset.Now.Add(LifeTime));
            return item;
        }
    }
}
