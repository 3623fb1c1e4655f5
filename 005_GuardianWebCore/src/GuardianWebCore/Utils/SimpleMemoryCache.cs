using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace GuardianWebCore.Utils
{
    /// <summary>Keeps what a key's factory made for a while, so repeated pages do not read it again.</summary>
    public class SimpleMemoryCache<TItem>
    {
        private static readonly TimeSpan LifeTime = TimeSpan.FromMinutes(10);
        private readonly MemoryCache cache = new MemoryCache(new MemoryCacheOptions());

        public async Task<TItem> GetOrCreate(object key, Func<Task<TItem>> createItem)
        {
            if (!cache.TryGetValue(key, out TItem item))
            {
                item = await createItem();
                cache.Set(key, item, LifeTime);
            }
            return item;
        }
    }
}
