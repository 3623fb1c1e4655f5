namespace ELDANOR.Data.Models
{
    /// <summary>A web site of the school (a row of its general settings) as the SSO set-up lists the sites using an SSO setting.</summary>
    public class ELDANORWebsites
    {
        public int id { get; set; }
        public string WebsiteName { get; set; }
    }
}
