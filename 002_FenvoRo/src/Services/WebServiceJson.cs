using System;
using System.Web;
using System.Web.Services;
using Newtonsoft.Json;

namespace FenvoRo
{
    /// <summary>The JSON answer of the site's script services that write their own response.</summary>
    public static class WebServiceJson
    {
        /// <summary>Answers the request with the value made as JSON, and nothing after it.</summary>
        public static void WriteJsonResponse<T>(this WebService service, Func<T> value)
        {
            var response = service.Context.Response;
            var json = JsonConvert.SerializeObject(value());
            response.Clear();
            response.ContentType = "application/json; charset=utf-8";
            response.Write(json);
            response.Flush();
            response.SuppressContent = true;
            service.Context.ApplicationInstance?.CompleteRequest();
        }
    }
}
