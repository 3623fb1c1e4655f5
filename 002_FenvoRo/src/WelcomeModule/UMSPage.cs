namespace ELDANOR.Common
{
    /// <summary>
    /// The base of the welcome portal's wizard: a page of the site that checks the log-in itself (it hands a visitor
    /// without a session the log-in page). The site's pages make no check of the web site, so ignoreWebSiteMatch
    /// changes nothing here.
    /// </summary>
    public partial class UMSPage : FenvoRo.Global_asax.UMSPage
    {
        public UMSPage(bool ignoreWebSiteMatch) : base(false)
        {
        }
    }
}

namespace Dallefen.Common
{
}

namespace TimeTable
{
}
