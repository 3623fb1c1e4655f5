/*
 * Keeps one static cache of username-to-sliId values shared by the whole process, filled on demand
 * through Global_asax.GetSLIFromUsername, with methods to overwrite, drop or empty entries.
 */
using System;
using System.Threading.Tasks;
using FenvoRo.Caching;

namespace FenvoRo.Services
{
    public static class SliService
    {
        // To be able to lookup a sliId using a username without a query every time
        private static readonly SimpleMemoryCache<int> Cache = new SimpleMemoryCache<int>(TimeSpan.FromHours(6), TimeSpan.FromHours(12));

        public static async Task<int> GetSliId(string username)
        {
            // The lambda captures username, so the lookup only runs if GetOrCreate invokes it.
            return await Cache.GetOrCreate(username, () => Global_asax.GetSLIFromUsername(username));
        }

        public static void UpdateSliId(string username, int sliId)
        {
            // Overwrites the cached value so later GetSliId calls see the new id.
            Cache.InsertEntry(username, sliId);
        }

        public static void RemoveUsername(string username)
        {
            Cache.RemoveEntry(username);
        }

        public static void ClearCache()
        {
            Cache.Clear();
        }
    }
}
