// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// the AJAX manager, panels and script blocks. Pages post back as a whole; the manager hands
// the scripts the code queues to the browser with the response.
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadAjaxManager : Control
    {
        public List<string> ResponseScripts { get; } = new List<string>();

        public static RadAjaxManager GetCurrent(Page page) =>
            page == null ? null : (RadAjaxManager)page.Items[typeof(RadAjaxManager)];

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            Page.Items[typeof(RadAjaxManager)] = this;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (ResponseScripts.Count == 0) return;
            writer.Write("<script type=\"text/javascript\">");
            foreach (var script in ResponseScripts) writer.WriteLine(script);
            writer.Write("</script>");
        }
    }

    public class RadAjaxPanel : Panel { }

    public class RadAjaxLoadingPanel : Panel
    {
        protected override void Render(HtmlTextWriter writer) { }
    }

    public class RadCodeBlock : PlaceHolder { }

    public class RadScriptBlock : PlaceHolder { }

    public class RadScriptManager : ScriptManager { }
}
