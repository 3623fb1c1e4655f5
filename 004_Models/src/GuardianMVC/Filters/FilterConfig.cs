/*
 * Registers HandleErrorAttribute for every action, so unhandled action exceptions get its error
 * handling.
 */
using System.Web.Mvc;

namespace GuardianMVC.Filters
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
