/*
 * Registers the STILRoles MVC area with one route, STILRoles/{controller}/{action}/{id}; action
 * defaults to Index and id is optional, but the controller has no default and must appear in the
 * URL.
 */
using System.Web;
using System.Web.Mvc;

namespace FenvoRo.Areas.STILRoles
{
    public class STILRolesAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "STILRoles";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "STILRoles_default",
                "STILRoles/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
