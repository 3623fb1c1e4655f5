/*
 * Registers the "WebRights" MVC area with one route "WebRights/{controller}/{action}/{id}", so a
 * URL like "WebRights/Home" runs action Index with no id.
 */
using System.Web.Mvc;

namespace FenvoRo.Areas.WebRights
{
    public class WebRigthsAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "WebRights";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "WebRights_default",
                "WebRights/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
