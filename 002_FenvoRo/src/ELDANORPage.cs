namespace FenvoRo
{
    /// <summary>
    /// The base of the ELDANOR pages of the site: a UMSPage whose flag says whether the page is only for a user
    /// who has logged in.
    /// </summary>
    public class ELDANORPage : Global_asax.UMSPage
    {
        public ELDANORPage(bool authorizeAccessGroupId) : base(authorizeAccessGroupId)
        {
        }
    }
}
