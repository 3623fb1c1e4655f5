/*
 * Holds one pending password reset: the user and contact details, the Guid a caller presents to
 * find it, and its expiry time.
 */
using System;
using System.Collections.Generic;

namespace FenvoRo
{
    [Serializable]
    public class ChangePasswordRequest
    {
        public string UserName { get; set; }
        public Guid Guid { get; set; }
        /// <summary>
        /// Local time, compared against DateTime.Now.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public string PhoneNumber { get; set; }
        public string UserDomain { get; set; }
        public List<SMSActions.RecordType> RecordTypes { get; set; }
        public ELDANOR.Common.LanguageTypes LanguageID { get; set; }
    }
}
