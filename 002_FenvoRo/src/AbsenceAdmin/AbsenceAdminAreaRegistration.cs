/*
 * Registers the AbsenceAdmin MVC area and its single default route for URLs under the AbsenceAdmin
 * prefix.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace FenvoRo.Areas.AbsenceAdmin
{
    public class AbsenceAdminAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "AbsenceAdmin";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Action defaults to Index and id is optional, so AbsenceAdmin/Overview reaches Index;
            // controller has no default and must appear in the URL.
            context.MapRoute(
                "AbsenceAdmin_default",
                "AbsenceAdmin/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
    
}
