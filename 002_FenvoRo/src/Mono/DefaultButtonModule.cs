// Mono's System.Web looks a form's DefaultButton up only from the form, where ASP.NET also looks it up from the page; so the
// pages' Form.DefaultButton = button.UniqueID (a form in a master page, the button in its content) made Mono refuse to render
// the page ("The DefaultButton of 'MasterForm' must be the ID of a control of type IButtonControl"). This module gives the
// form the button's name as seen from the form's naming container before the page renders, as ASP.NET finds it.
// Registered in Web.config (system.web/httpModules).
using System.Web;
using System.Web.UI;

namespace FenvoRo.Mono
{
    public class DefaultButtonModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.PreRequestHandlerExecute += (sender, e) =>
            {
                if (application.Context.Handler is Page page)
                {
                    page.PreRenderComplete += (s, a) =>
                    {
                        var form = page.Form;
                        if (form == null || string.IsNullOrEmpty(form.DefaultButton) || form.FindControl(form.DefaultButton) != null)
                            return;
                        var button = page.FindControl(form.DefaultButton);
                        var container = form.NamingContainer;
                        if (button != null && container != null && container != page && button.UniqueID.StartsWith(container.UniqueID + "$"))
                            form.DefaultButton = button.UniqueID.Substring(container.UniqueID.Length + 1);
                    };
                }
            };
        }

        public void Dispose()
        {
        }
    }
}
