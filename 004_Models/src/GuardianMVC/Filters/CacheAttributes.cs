using System;
using System.Web;
using System.Web.Mvc;

namespace GuardianMVC
{
    /// <summary>The answer is kept by no cache (the browser's back button asks the server again).</summary>
    public class NoCacheAttribute : ActionFilterAttribute
    {
        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            var cache = filterContext.HttpContext.Response.Cache;
            cache.SetCacheability(HttpCacheability.NoCache);
            cache.SetNoStore();
            cache.SetExpires(DateTime.UtcNow.AddDays(-1));
            base.OnResultExecuting(filterContext);
        }
    }

    /// <summary>The answer may be kept by the user's browser only, never by a shared cache.</summary>
    public class PrivateCacheAttribute : ActionFilterAttribute
    {
        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            filterContext.HttpContext.Response.Cache.SetCacheability(HttpCacheability.Private);
            base.OnResultExecuting(filterContext);
        }
    }
}
