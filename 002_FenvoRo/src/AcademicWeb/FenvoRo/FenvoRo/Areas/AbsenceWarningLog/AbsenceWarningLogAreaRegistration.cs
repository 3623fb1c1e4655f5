/*
 * Registers the AbsenceWarningLog MVC area so that URLs under its prefix reach that area's
 * controllers.
 */
using System.Web.Mvc;

namespace FenvoRo.Areas.AbsenceWarningLog
{
    public class AbsenceWarningLogAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "AbsenceWarningLog";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // No controller default is set, so a URL must name one; the action falls back to Index
            // and id may be left out.
            context.MapRoute(
                "AbsenceWarningLog_default",
                "AbsenceWarningLog/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
