/*
 * Registers the FutureAbsence MVC area, mapping FutureAbsence/{controller}/{action}/{id} with
 * Index as the default action and id optional; there is no default controller, so a URL must name
 * one.
 */
using System.Web.Mvc;

namespace FenvoRo.Areas.FutureAbsence
{
    public class FutureAbsenceAreaRegistration : AreaRegistration
    {
        public override string AreaName => "FutureAbsence";

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "FutureAbsence_default",
                "FutureAbsence/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
