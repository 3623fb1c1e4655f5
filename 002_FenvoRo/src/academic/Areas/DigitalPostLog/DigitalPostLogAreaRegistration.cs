/*
 * Registers the DigitalPostLog area with a route whose action defaults to Index and whose id is
 * optional.
 */
using System.Web.Mvc;

namespace FenvoRo.Areas.DigitalPostLog;

public class DigitalPostLogAreaRegistration : AreaRegistration
{
    public override string AreaName
    {
        get { return "DigitalPostLog"; }
    }

    public override void RegisterArea(AreaRegistrationContext context)
    {
        // The controller has no default value, so the URL must name one.
        context.MapRoute(
            "DigitalPostLog_default",
            "DigitalPostLog/{controller}/{action}/{id}",
            new { action = "Index", id = UrlParameter.Optional });
    }
}
