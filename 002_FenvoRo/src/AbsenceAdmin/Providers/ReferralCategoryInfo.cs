/*
 * Holds a referral category's code and name as a plain data object with no behaviour; both
 * properties are settable and may be null.
 */
using System.Web;
using System.Data.SqlClient;
using Microsoft.Data.SqlClient;
using FenvoRo.Models.STIL;
using FenvoRo.Models.AdmissionFilter;
using FenvoRo.Areas.STILRoles.Models;
using System.Security.Claims;
using Graph.API;
using Microsoft.Graph;

namespace FenvoRo.Areas.AbsenceAdmin.Providers
{
    public class ReferralCategoryInfo
    {
        public string CategoryCode { get; set; }
        public string CategoryName { get; set; }
    }
}
