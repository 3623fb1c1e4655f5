using System;
using ELDANOR.Licenses;

namespace ELDANOR.Data.Models.LicenseManager
{
    /// <summary>One licensed module of a licence key and the day it expires.</summary>
    public class License
    {
        public LicenseTypes LicenseType { get; set; }
        public DateTime ExpiresOn { get; set; }
    }

    /// <summary>A customer's licence key as stored in LicenseKeys.</summary>
    public class CustomerLicense
    {
        public string LicenseKey { get; set; }
        public int CustomerID { get; set; }
        public string CompanyName { get; set; }
        public string license { get; set; }
        public string LicenseText { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int Version { get; set; }
    }
}
