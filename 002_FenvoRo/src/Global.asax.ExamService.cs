namespace FenvoRo
{
    public partial class Global_asax
    {
        /// <summary>A log-in name without its domain: "DOMAIN\user" and "user@domain" give "user".</summary>
        public static string StripDomainFromLoginName(string loginName)
        {
            if (string.IsNullOrEmpty(loginName))
                return loginName ?? "";
            string name = loginName.Substring(loginName.LastIndexOf('\\') + 1);
            int at = name.IndexOf('@');
            return at >= 0 ? name.Substring(0, at) : name;
        }
    }
}
