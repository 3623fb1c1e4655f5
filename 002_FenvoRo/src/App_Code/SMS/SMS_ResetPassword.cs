/*
 * Keeps pending SMS password-reset requests in memory, each with a random Guid and a ten-minute
 * expiry. Every public method first runs CleanUp to drop expired entries, then touches the list
 * only while holding the semaphore. AddRequest removes the user's earlier request before storing a
 * new one, and GetRequest looks requests up by Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRo
{
    public class SMS_ResetPassword
    {
        /// <summary>
        /// Each instance has its own list, but the semaphore below is static, so all instances
        /// share one lock.
        /// </summary>
        private readonly List<ChangePasswordRequest> SMSResetPasswordRequests = new List<ChangePasswordRequest>();
        /// <summary>
        /// An initial count of 1 lets one caller in at a time. Each WaitAsync is paired with a
        /// Release in a finally block, so an exception cannot leave the lock held.
        /// </summary>
        private static readonly SemaphoreSlim SMSResetPasswordRequestsAsyncLock = new SemaphoreSlim(1);

        public async Task<ChangePasswordRequest> AddRequest(string UserName, string PhoneNumber, string UserDomain, ELDANOR.Common.LanguageTypes LanguageID, List<SMSActions.RecordType> RecordTypes)
        {
            await CleanUp();

            if (string.IsNullOrEmpty(UserName))
            {
                throw new ArgumentNullException("UserName can't be null.");
            }

            // Runs before the new entry is added, so a previous request under the same user name
            // is removed and the newest Guid replaces it.
            await DeleteRequest(UserName);

            ChangePasswordRequest SMSRequest = new ChangePasswordRequest
            {
                UserName = UserName,
                Guid = Guid.NewGuid(),
                ExpirationDate = DateTime.Now.AddMinutes(10),
                PhoneNumber = PhoneNumber,
                UserDomain = UserDomain,
                LanguageID = LanguageID,
                RecordTypes = RecordTypes
            };
            await SMSResetPasswordRequestsAsyncLock.WaitAsync();
            try
            {
                SMSResetPasswordRequests.Add(SMSRequest);
            }
            finally
            {
                SMSResetPasswordRequestsAsyncLock.Release();
            }
            return SMSRequest;
        }

        public async Task<ChangePasswordRequest> GetRequest(Guid guid)
        {
            await CleanUp();

            // The empty Guid is rejected before any search.
            if (guid == default(Guid))
            {
                throw new ArgumentNullException("guid can't be null.");
            }

            ChangePasswordRequest FoundRequest;
            await SMSResetPasswordRequestsAsyncLock.WaitAsync();
            try
            {
                FoundRequest = SMSResetPasswordRequests.FirstOrDefault(x => x.Guid == guid);
            }
            finally
            {
                SMSResetPasswordRequestsAsyncLock.Release();
            }
            // An unknown or already expired Guid throws instead of returning null.
            return FoundRequest ?? throw new Exception("Request not found");
        }

        public async Task DeleteRequest(Guid guid)
        {
            await CleanUp();

            await SMSResetPasswordRequestsAsyncLock.WaitAsync();
            try
            {
                ChangePasswordRequest FoundRequest = SMSResetPasswordRequests.FirstOrDefault(x => x.Guid == guid);

                if (FoundRequest != null)
                {
                    SMSResetPasswordRequests.Remove(FoundRequest);
                }
            }
            finally
            {
                SMSResetPasswordRequestsAsyncLock.Release();
            }
        }

        public async Task DeleteRequest(string UserName)
        {
            await CleanUp();

            await SMSResetPasswordRequestsAsyncLock.WaitAsync();
            try
            {
                // Null and empty user names compare as equal, and only the first match is removed.
                ChangePasswordRequest FoundRequest = SMSResetPasswordRequests.FirstOrDefault(x => (x.UserName ?? "") == (UserName ?? ""));

                if (FoundRequest != null)
                {
                    SMSResetPasswordRequests.Remove(FoundRequest);
                }
            }
            finally
            {
                SMSResetPasswordRequestsAsyncLock.Release();
            }
        }

        public async Task CleanUp()
        {
            await SMSResetPasswordRequestsAsyncLock.WaitAsync();
            try
            {
                // The comparison is strictly earlier than now, so an entry exactly at its expiry
                // time survives this pass.
                SMSResetPasswordRequests.RemoveAll(x => x.ExpirationDate < DateTime.Now);
            }
            finally
            {
                SMSResetPasswordRequestsAsyncLock.Release();
            }
        }
    }
}
