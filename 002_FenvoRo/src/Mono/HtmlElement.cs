// Stands in for System.Web.UI.HtmlControls.HtmlElement (System.Web 4.5: the page's <html> element run at the server),
// which Mono's System.Web lacks: the log-in page declares its <html> with this type. Declared in the site itself, it
// takes the place of the reference assembly's type when the site is built (warning CS0436), so the page loads under
// Mono. In markup it is registered as <%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="FenvoRo" %>.
namespace System.Web.UI.HtmlControls
{
    public class HtmlElement : HtmlContainerControl
    {
        public HtmlElement() : base("html") { }
    }
}
