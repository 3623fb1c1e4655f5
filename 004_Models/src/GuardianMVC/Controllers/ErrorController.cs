/*
 * Shows an error view, passing an optional message to it through TempData when one is supplied.
 */
using System.Web.Mvc;

namespace GuardianMVC.Controllers
{

    public class ErrorController : Controller
    {
        // GET: Error
        public ActionResult Index(string ErrorMessage)
        {
            if (ErrorMessage != null)
            {
                TempData["ErrorMessage"] = ErrorMessage;
            }
            return View();
        }
    }
}
