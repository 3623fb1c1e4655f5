/*
 * Keyed in-memory cache on a ConcurrentDictionary. Expiry is checked only when a key is read, so
 * an entry that is never read again stays in memory until it is overwritten, removed or cleared.
 * GetOrCreate checks for the key and only then creates, so two callers missing at the same moment
 * can both run create, and the last insert wins.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace FenvoRo.Caching
{
    /// <summary>
    /// Values kept in memory by key: an entry is dropped when it is older than the absolute expiration
    /// or has not been read within the sliding expiration.
    /// </summary>
    public class SimpleMemoryCache<T>
    {
        private class Entry
        {
            public T Value;
            public DateTime Created;
            public DateTime LastRead;
        }

        private readonly ConcurrentDictionary<string, Entry> entries = new ConcurrentDictionary<string, Entry>();
        private readonly TimeSpan absoluteExpiration;
        private readonly TimeSpan slidingExpiration;

        public SimpleMemoryCache(TimeSpan absoluteTtl, TimeSpan slidingTtl)
        {
            this.absoluteExpiration = absoluteTtl;
            this.slidingExpiration = slidingTtl;
        }

        private bool TryGet(string key, out T value)
        {
            value = default;
            if (!entries.TryGetValue(key, out var entry))
                return false;
            var now = DateTime.UtcNow;
            // Both limits use a strict >. For example, with 10 minutes absolute and 2 minutes
            // sliding, an entry created at 12:00 and read at 12:01 is still valid at 12:02:30. If
            // it is not read again before 12:05, it is removed then.
            if (now - entry.Created > absoluteExpiration || now - entry.LastRead > slidingExpiration)
            {
                entries.TryRemove(key, out _);
                return false;
            }
            // Each successful read pushes the sliding deadline forward. The absolute deadline
            // stays fixed at Created.
            entry.LastRead = now;
            value = entry.Value;
            return true;
        }

        /// <summary>
        /// Checking counts as a read, so it also extends the sliding expiration.
        /// </summary>
        public bool IsCached(string key) => TryGet(key, out _);

        public void InsertEntry(string key, T value)
        {
            var now = DateTime.UtcNow;
            // Overwriting a key resets both Created and LastRead.
            entries[key] = new Entry { Value = value, Created = now, LastRead = now };
        }

        public void RemoveEntry(string key) => entries.TryRemove(key, out _);

        public void Clear() => entries.Clear();

        public async Task<T> GetOrCreate(string key, Func<Task<T>> create)
        {
            if (TryGet(key, out var value))
                return value;
            // If create throws, nothing is cached and the exception reaches the caller. A null or
            // default result is cached like any other value.
            value = await create();
            InsertEntry(key, value);
            return value;
        }
    }
}
