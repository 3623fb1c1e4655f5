/*
 * Caches the unexpired dashboard API keys from the DashboardApiKeys table in a static list and
 * checks incoming keys against it. LoadKeys fills the cache once per process. It checks the cache
 * before and after a one-slot semaphore, so concurrent first callers run the query only once.
 * ValidateKey loads on demand and throws when no cached key matches and is still in date. Keys
 * added to the database after the first load are not seen until keys is reset to null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// One row of DashboardApiKeys; ExpirationDate defaults to today, and Description and Key
    /// default to empty strings.
    /// </summary>
    public class DashboardKeys
    {
        private string _createdBy;
        private string _description = "";
        private DateTime _expirationDate = DateTime.Today;
        private int _id;
        private string _key = "";

        public string CreatedBy
        {
            get => _createdBy;
            set => _createdBy = value;
        }

        public string Description
        {
            get => _description;
            set => _description = value;
        }

        public DateTime ExpirationDate
        {
            get => _expirationDate;
            set => _expirationDate = value;
        }

        public int ID
        {
            get => _id;
            set => _id = value;
        }

        public string Key
        {
            get => _key;
            set => _key = value;
        }
    }

    public class UMSDashboardKeyValidator
    {
        /// <summary>
        /// Null until the first successful load; setting it back to null makes the next LoadKeys
        /// query again.
        /// </summary>
        public static List<DashboardKeys> keys;

        private static readonly SemaphoreSlim KeysAsyncLock = new SemaphoreSlim(1);

        public static async Task LoadKeys()
        {
            // This fast path skips the lock once the cache is loaded; the second check inside the
            // lock covers callers that waited while another caller loaded.
            if (keys != null)
            {
                return;
            }

            await KeysAsyncLock.WaitAsync();
            try
            {
                if (keys != null)
                {
                    return;
                }

                List<DashboardKeys> loadedKeys = new List<DashboardKeys>();

                // The DATEDIFF filter keeps keys whose expiration date is after today: a key
                // expiring tomorrow gives -1 and is loaded, and one expiring today gives 0 and is
                // not.
                string strSQL = @"
  Select DashboardApiKeys.ID, Description, ApiKey, ExpirationDate, CreatedBy From DashboardApiKeys
  Where DATEDIFF(day, ExpirationDate, GETDATE()) < 0
";

                using (SqlConnection localSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
                {
                    SqlDataReader sqlReader = await new SqlCommand(strSQL, localSQLDBConnection).ExecuteReaderAsync();

                    while (sqlReader.Read())
                    {
                        loadedKeys.Add(
                            new DashboardKeys()
                            {
                                ID = Convert.ToInt32(sqlReader["ID"]),
                                Description = Convert.ToString(sqlReader["Description"]),
                                Key = Convert.ToString(sqlReader["ApiKey"]),
                                ExpirationDate = Convert.ToDateTime(sqlReader["ExpirationDate"]),
                                CreatedBy = Convert.ToString(sqlReader["CreatedBy"])
                            });
                    }
                }

                // Assigned only after all rows are read, so other threads never see a partly
                // filled list; if the query throws, keys stays null and the next call retries.
                keys = loadedKeys;
            }
            finally
            {
                // Released in finally so an exception during loading does not leave later callers
                // waiting forever.
                KeysAsyncLock.Release();
            }
        }

        public static async Task ValidateKey(string ApiKey)
        {
            if (ApiKey == null)
                throw new ArgumentNullException(nameof(ApiKey));

            await LoadKeys();

            // A key passes only when the strings match exactly and its expiration date is at least
            // one day after today, so a key expiring today fails even if it is still cached from
            // an earlier day.
            if (keys.Where(x => (x.Key ?? "") == (ApiKey ?? "") && (x.ExpirationDate.Date - DateTime.Today).TotalDays > 0).Count() <= 0)
            {
                throw new Exception("Key not found!");
            }
        }
    }
}
