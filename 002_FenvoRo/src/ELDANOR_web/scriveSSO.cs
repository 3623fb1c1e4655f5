/*
 * Keeps pending Scrive transactions in an in-memory list keyed by Guid, with a three-minute
 * lifetime each. Every public method first calls CleanUp to drop expired entries, then takes the
 * static semaphore around its own list access. Callers get back the same object that is stored, so
 * fields they set, such as Username, are seen by later GetRequest calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR;
using ELDANOR.Common;
using FenvoRo.Scrive.Models;
using static System.Net.WebRequestMethods;

namespace FenvoRo
{
    public class ScriveTransactionsService
    {
        readonly List<ScriveTransactionRequest> ScriveTransactionRequests = new List<ScriveTransactionRequest>();
        /// <summary>
        /// Initial count 1 makes this a non-reentrant mutex. CleanUp acquires it itself, so it has
        /// to be awaited before a method takes the lock, never while holding it.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim RequestAsyncLock = new System.Threading.SemaphoreSlim(1);

        public async Task<ScriveTransactionRequest> AddRequest(Guid Guid, ELDANORPrograms ELDANORProgram, Provider Provider, LanguageCodes LanguageCode, bool EmployeeLogin = false)
        {
            await CleanUp();
            // ExpirationDate is fixed here and never extended, so GetRequest fails three minutes
            // after AddRequest whatever the request's progress.
            var Request = new ScriveTransactionRequest
            {
                Guid = Guid,
                ExpirationDate = DateTime.Now.AddMinutes(3),
                Provider = Provider,
                LanguageCode = LanguageCode,
                EmployeeLogin = EmployeeLogin,
                ELDANORProgram = ELDANORProgram
            };


            await RequestAsyncLock.WaitAsync();
            try
            {
                ScriveTransactionRequests.Add(Request);
            }
            finally
            {
                RequestAsyncLock.Release();
            }

            return Request;
        }
        public async Task<ScriveTransactionRequest> GetRequest(Guid guid)
        {
            await CleanUp();

            // An empty Guid is rejected before any lookup.
            if (guid == default)
            {
                throw new ArgumentNullException($"{nameof(guid)} can't be null.");

            }

            ScriveTransactionRequest foundRequest;
            await RequestAsyncLock.WaitAsync();
            try
            {
                foundRequest = ScriveTransactionRequests.FirstOrDefault(x => x.Guid == guid);
            }
            finally
            {
                RequestAsyncLock.Release();
            }
            if (foundRequest != null)
            {
                return foundRequest;
            }

            // A missing and an expired request look the same to callers: both end here, because
            // CleanUp already removed expired entries.
            throw new ELDANORException("Scrive Request not found", ELDANORExceptionCode.Transaction_RequestNotFound);
        }
        public async Task DeleteRequest(Guid guid)
        {
            await CleanUp();
            await RequestAsyncLock.WaitAsync();
            try
            {
                // Deleting an unknown or already expired guid is a no-op.
                var FoundRequest = ScriveTransactionRequests.FirstOrDefault(x => x.Guid == guid);
                if (FoundRequest != null)
                {
                    ScriveTransactionRequests.Remove(FoundRequest);
                }
            }
            finally
            {
                RequestAsyncLock.Release();
            }
        }
        public async Task CleanUp()
        {
            await RequestAsyncLock.WaitAsync();
            try
            {
                ScriveTransactionRequests.RemoveAll(x => x.ExpirationDate < DateTime.Now);
            }
            finally
            {
                RequestAsyncLock.Release();
            }
        }
    }

    [Serializable]
    public class ScriveTransactionRequest
    {
        /// <summary>
        /// Filled in only on the mobile-app path, for the app to collect later.
        /// </summary>
        public string Username { get; set; }
        public Guid Guid { get; set; }
        public bool EmployeeLogin { get; set; }
        public DateTime ExpirationDate { get; set; }
        public Provider Provider { get; set; }
        public ELDANORPrograms ELDANORProgram { get; set; }
        public LanguageCodes LanguageCode { get; set; }
        /// <summary>
        /// Set when no username is found, and read back by the CPR form.
        /// </summary>
        public TransactionMitIdCompletionData TransactionMitIdCompletionData { get; set; }
    }
}
