/*
 * Maps the session's UserVariables to the app-facing UserVariablesApp model. A fixed set of
 * permission, privacy, subscription, login and identity properties is copied one to one, and the
 * SchemaActive data table is turned into a typed list. Properties not listed here are not carried
 * over.
 */
using System.Collections.Generic;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.App;

namespace FenvoRo.Helpers
{
    public static class UserVariablesHelper
    {
        /// <summary>
        /// The input must not be null, since its properties are read directly. A new object is
        /// returned and the input is left unchanged.
        /// </summary>
        public static UserVariablesApp UserVariablesToUserVariablesApp(UserVariables userVariables)
        {
            var uv = new UserVariablesApp
            {
                AbsenceRegisterGroup = userVariables.AbsenceRegisterGroup,
                AbsenceAllowFutureRegistrationsGroup = userVariables.AbsenceAllowFutureRegistrationsGroup,
                UserName = userVariables.UserName,
                Domain = userVariables.Domain,
                ShowITRule = userVariables.ShowITRule,
                AcceptedITRule = userVariables.AcceptedITRule,
                smsSendCopyChecked = userVariables.smsSendCopyChecked,
                smsAllowReplyChecked = userVariables.smsAllowReplyChecked,
                SMSAlertLocations = userVariables.SMSAlertLocations,
                Subscription_SendNews = userVariables.Subscription_SendNews,
                Subscription_ShowGrades = userVariables.Subscription_ShowGrades,
                Subscription_ShowNews = userVariables.Subscription_ShowNews,
                Subscription_ShowTimeTable = userVariables.Subscription_ShowTimeTable,
                Subscription_ShowTimeTableChanges = userVariables.Subscription_ShowTimeTableChanges,
                Links = userVariables.Links,
                ShowPrivateMail = userVariables.ShowPrivateMail,
                ShowPrivateMobilePhone = userVariables.ShowPrivateMobilePhone,
                ShowWorkMobilePhone = userVariables.ShowWorkMobilePhone,
                ShowPrivatePhone = userVariables.ShowPrivatePhone,
                ShowWorkPhone = userVariables.ShowWorkPhone,
                ShowAllowNeverReceiveSMS = userVariables.ShowAllowNeverReceiveSMS,
                ShowPicturePrivacySetting = userVariables.ShowPicturePrivacySetting,
                HasParking = userVariables.HasParking,
                LoginFrom = userVariables.LoginFrom,
                LoginProvider = userVariables.LoginProvider,

                WebSiteID = userVariables.WebSiteID,
                FirstName = userVariables.FirstName,
                LastName = userVariables.LastName,
                ExternalLoginID = userVariables.ExternalLoginID,
                FullNameDisplay = userVariables.FullNameDisplay,
                DomainFromLogin = userVariables.DomainFromLogin,
                FoundInUMSDB = userVariables.FoundInUMSDB,
                ExternalID = userVariables.ExternalID
            };

            //Fill schema active
            if (userVariables.SchemaActive != null && userVariables.SchemaActive.Rows.Count > 0)
            {
                // The list is created only when the table exists and has rows; otherwise
                // SchemaActive is not assigned here and keeps the UserVariablesApp default.
                uv.SchemaActive = new List<ELDANOR.Data.Models.App.SchemaActive>();
                foreach (System.Data.DataRow dr in userVariables.SchemaActive.Rows)
                {
                    // Each row's LOGIN and DISPLAYNAME columns become one entry, in row order. A
                    // database null in either column becomes an empty string through ToString.
                    var sa = new ELDANOR.Data.Models.App.SchemaActive
                    {
                        Login = dr["LOGIN"].ToString(),
                        DisplayName = dr["DISPLAYNAME"].ToString()
                    };
                    uv.SchemaActive.Add(sa);
                }
            }

            return uv;
        }       
    }
}
