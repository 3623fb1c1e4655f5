// Stands in for System.Web.UI.HtmlControls.HtmlIframe (System.Web 4.5), which Mono's System.Web lacks: the pages
// declare their iframes with this type. Declared in the site itself, it takes the place of the reference
// assembly's type when the site is built (warning CS0436), so the site loads under Mono. In markup it is
// registered as <%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="FenvoRo" %>.
namespace System.Web.UI.HtmlControls
{
    public class HtmlIframe : HtmlContainerControl
    {
        public HtmlIframe() : base("iframe") { }

        public string Src
        {
            get => Attributes["src"] ?? "";
            set => Attributes["src"] = value;
        }
    }
}
