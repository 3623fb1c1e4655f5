/*
 * Routes a request to an action class chosen by name. The action name and its parameters come from
 * the query string on GET and from the posted form otherwise, and the string returned by the
 * matching type's Execute is written straight into the response body.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.HttpActions;

namespace SelfEvaluation
{
    public partial class HttpActionHandler : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string action = string.Empty;

            if (Request.RequestType == "GET")
                action = Request.QueryString["action"];
            else
                action = Request.Form["action"];

            int i = 0;
            bool hasExecuted = false;
            string result = string.Empty;
            var types = Assembly.GetExecutingAssembly().GetExportedTypes();

            // Stops at the first exported type in SelfEvaluation.HttpActions whose simple name
            // equals the action. If nothing matches, or action is null, result stays empty and an
            // empty body is written.
            while (!hasExecuted && i < types.Length)
            {
                Type type = types[i];
                if (type.Namespace == "SelfEvaluation.HttpActions" && type.Name == action)
                {
                    hasExecuted = true;
                    IHttpAction actionObj = (IHttpAction)Activator.CreateInstance(type);
                    if (Request.RequestType == "GET")
                        result = actionObj.Execute(Request.QueryString);
                    else
                        result = actionObj.Execute(Request.Form);
                }
                i++;
            }

            Response.Write(result);
        }
    }
}
