/*
 * Extension methods that let Web API and MVC controllers read the caller's login data, access
 * level, language texts and absence display settings. The ApiController helpers that read login
 * data get it from the current request through AbsenceTokenManager, and nothing is stored between
 * calls. The access checks build on GetAccessLevel, and CheckIfAllowed builds on
 * GetLoginVariables. The language helpers and GetScopedSliId read HttpContext or the MVC session
 * instead of the token.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Http;
using AbsenceService;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models;
using FenvoRo.Areas.AbsenceAdmin.Providers;
using FenvoRo.Services;
using FenvoRo.Utilities;

namespace FenvoRo
{
    public static class ControllerExtensions
    {

        /// <summary>
        /// Copies the lesson length and default calculation view from the given user variables'
        /// absence settings into a new LessonsSettings object.
        /// </summary>
        public static LessonsSettings GetLessonsSettings(this ApiController controller, UserVariables userVariables)
        {
            GetAccessLevel(controller);
            
            return new LessonsSettings
            {
                LessonLenght = userVariables.Absence.AbsenceLessonLength,
                DefaultCalculationView = userVariables.Absence.AbsenceDefaultCalculationView
            };
        }

        public static (UserVariables Variables, AbsenceTokenManager.AbsenceLoginInfo) GetLoginVariables(this ApiController controller)
        {
            return AbsenceTokenManager.GetLoginVariables(controller.Request);
        }

        public static T GetLoginVariable<T>(this ApiController controller, string Variable)
        {
            return AbsenceTokenManager.GetLoginVariable<T>(controller.Request, Variable);
        }

        /// <summary>
        /// Builds an anonymous object of localized absence status names, per-site visibility flags
        /// and status colours. Status names are resolved in LanguageCode, which stays null when not
        /// given. The colour list must hold at least four entries, since indexes 0 to 3 are read.
        /// </summary>
        public static object GetSettings(this ApiController controller, int webSiteId, ELDANOR.Common.LanguageCodes? LanguageCode = null)
        {

            GetAccessLevel(controller);
            var ws = FenvoRo.Global_asax.WebSiteSettings[webSiteId];
            var AbsColor = FenvoRo.Global_asax.AbsenceSettings.AbsenceColor;
            
            return new
            {
                AbsencePresenceCodeText = FenvoRo.Global_asax.GetAbsenceStatusName(ELDANOR.Common.Absence.AbsenceCodes.AbsencePresenceCode, LanguageCode),
                AbsenceLegalCodeText = FenvoRo.Global_asax.GetAbsenceStatusName(ELDANOR.Common.Absence.AbsenceCodes.AbsenceLegalCode, LanguageCode),
                AbsenceIllegalCodeText = FenvoRo.Global_asax.GetAbsenceStatusName(ELDANOR.Common.Absence.AbsenceCodes.AbsenceIllegalCode, LanguageCode),
                AbsenceLateCodeText = FenvoRo.Global_asax.GetAbsenceStatusName(ELDANOR.Common.Absence.AbsenceCodes.AbsenceLate, LanguageCode),
                AbsenceLegalActive = ws.Absence_ShowLegal,
                AbsenceIllegalActive = ws.Absence_ShowIllegal,
                AbsenceLateActive = ws.Absence_ShowLate,
                PresenceColorHex =  AbsColor[0].htmlcolour,
                LegalColorHex =  AbsColor[1].htmlcolour,
                IllegalColoHex = AbsColor[3].htmlcolour ,
                LateColorHex = AbsColor[2].htmlcolour
            };
        }

        /// <summary>
        /// Passes when the caller's level satisfies at least one requested level under
        /// AbsenceAccess.HasAccess. With no levels given, Any returns false, so the call denies.
        /// </summary>
        public static bool EnsureAccess(this ApiController controller, params ELDANOR.Common.Absence.AccessLevel[] levels)
        {
            var userAcccesLevel = controller.GetAccessLevel();

            // Check if user have atleast one of the needed accesslevels
            return levels.Any(requiredLevel => AbsenceAccess.HasAccess(requiredLevel, userAcccesLevel));
        }

        /// <summary>
        /// Follows the same rule as EnsureAccess, but checks with the consent generator's HasAccess
        /// against the consent enum.
        /// </summary>
        public static bool ConsentEnsureAccess(this ApiController controller, params global::Dallefen.ConsentGenerator.AccessLevel[] levels)
        {
            var userAcccesLevel = controller.ConsentGetAccessLevel();

            // Check if user have atleast one of the needed accesslevels
            return levels.Any(requiredLevel => global::Dallefen.ConsentGenerator.ConsentGenerator.HasAccess(requiredLevel, userAcccesLevel));
        }

        /// <summary>
        /// The login info carries one numeric access level, and this method and
        /// ConsentGetAccessLevel cast that same value into two different enums.
        /// </summary>
        public static ELDANOR.Common.Absence.AccessLevel GetAccessLevel(this ApiController controller)
        {
            return (ELDANOR.Common.Absence.AccessLevel)AbsenceTokenManager.GetAbsenceLoginInfo(controller.Request).AccessLevel;
        }

        public static global::Dallefen.ConsentGenerator.AccessLevel ConsentGetAccessLevel(this ApiController controller)
        {
            return (global::Dallefen.ConsentGenerator.AccessLevel)AbsenceTokenManager.GetAbsenceLoginInfo(controller.Request).AccessLevel;
        }

        public static string GetUsername(this ApiController controller)
        {
            return AbsenceTokenManager.GetAbsenceLoginInfo(controller.Request).Username;
        }
        public static string GetUsernameDomain(this ApiController controller)
        {
            return AbsenceTokenManager.GetAbsenceLoginInfo(controller.Request).Domain;
        }

        /// <summary>
        /// Extension on a plain int, which is cast to the admin area's ObjectController enum to get
        /// its text from AbsenceAdminProvider.
        /// </summary>
        public static string SetLanguage(this int ObjectController)
        {

            // Segments[1] is the first path segment with its trailing slash; for example, the path
            // /absenceadmin/users gives segments "/", "absenceadmin/" and "users", which matches
            // because case is ignored. Outside that area the result is an empty string.
            if (HttpContext.Current.Request.Url.Segments.Count() > 1 && HttpContext.Current.Request.Url.Segments[1].IndexOf("AbsenceAdmin/", StringComparison.CurrentCultureIgnoreCase) > -1)
            {
                return AbsenceAdminProvider.SetLanguage((Areas.AbsenceAdmin.Providers.ObjectController)ObjectController);
            }
            else
            {
                return "";
            }
        }

        public enum ObjectControllerUtils
        {
            SessionNotificationWarning,
            SessionContinue
        }

        public static string SetLanguageUtils(this ObjectControllerUtils ObjectController)
        {
            // Falls back to English when the session holds no UserVariables, and any language
            // other than Dansk also gets the English text.
            UserVariables userVariables = (UserVariables)HttpContext.Current.Session["UserVariables"];
            ELDANOR.Common.LanguageTypes langType = ELDANOR.Common.LanguageTypes.English;
            if(userVariables != null)
            {
                langType = userVariables.LanguageID;
            }
            switch (ObjectController)
            {
                case ObjectControllerUtils.SessionNotificationWarning:
                    if (langType == ELDANOR.Common.LanguageTypes.Dansk)
                    {
                        return "Din session udløber snart.";
                    }
                    else
                    {
                        return "Your session will expire soon.";
                    }
                case ObjectControllerUtils.SessionContinue:
                    if (langType == ELDANOR.Common.LanguageTypes.Dansk)
                    {
                        return "Forsæt";
                    }
                    else
                    {
                        return "Continue";
                    }
                default:
                    return "";

            }
            
        }

        /// <summary>
        /// Throws AbsClientAccessForbidden when a teacher-group user asks about a student or
        /// activity outside their allowed set; users not in that group pass without any check. Each
        /// lookup is awaited only when its flag is set, and both lookups can run when both flags
        /// are true.
        /// </summary>
        public async static System.Threading.Tasks.Task CheckIfAllowed(this ApiController controller, string searchObject, bool CheckStudent = false, bool CheckActivity = false)
        {
            var (UserVariablesObject, LoginInfo) = GetLoginVariables(controller);

            if (UserVariablesObject.AbsenceStatTeacherGroup)
            {
                // Is user updating himself, that always allowed
                if (UserVariablesObject.UserName.Equals(searchObject, StringComparison.OrdinalIgnoreCase)) return;

                if (CheckStudent && !await Services.AllowedAbsenceEntitiesService.IsAllowedAbsenceObject(UserVariablesObject, ELDANOR.Common.ObjectTypes.Elev, searchObject))
                {
                    throw new ELDANOR.UMSException(ELDANOR.UMSExceptionCode.AbsClientAccessForbidden);
                }
                else if (CheckActivity && !await Services.AllowedAbsenceEntitiesService.IsAllowedAbsenceObject(UserVariablesObject, ELDANOR.Common.ObjectTypes.Activity, searchObject))
                {
                    throw new ELDANOR.UMSException(ELDANOR.UMSExceptionCode.AbsClientAccessForbidden);
                }

            }
        }

        /// <summary>
        /// Global admins get 0, and other users get their SLI_ID, or 0 when it is null.
        /// UserVariables must be in the MVC session; without it the cast yields null and reading
        /// GlobalAdmin throws.
        /// </summary>
        public static long GetScopedSliId(this System.Web.Mvc.Controller controller)
        {
            var userVariables = (UserVariables)controller.Session["UserVariables"];

            return userVariables.GlobalAdmin ? 0 : userVariables.SLI_ID ?? 0;
        }

        public static global::System.Globalization.CultureInfo GetCulture()
        {
            return Global_asax.GetCulture();
        }

    }
}
