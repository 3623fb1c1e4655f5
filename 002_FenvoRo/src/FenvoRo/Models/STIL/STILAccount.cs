using ELDANOR.Common;

namespace FenvoRo.Models.STIL
{
    /// <summary>A person with STIL institution roles (STILInstitutionRoles), with the institutions the roles are held at.</summary>
    public class STILAccount
    {
        public int? SLI_ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserName { get; set; }
        public UserTypes UserType { get; set; }
        public List<STILInstitution> STILinstitution { get; set; } = new List<STILInstitution>();
    }

    /// <summary>An institution (UNICAccountSettings) a person holds STIL roles at, or is excluded from.</summary>
    public class STILInstitution
    {
        public int UNICAccountSettings_ID { get; set; }
        public string InstitutionNumber { get; set; }
        public bool ExcludeFromInstitution { get; set; }
        public List<int> Roles { get; set; } = new List<int>();
    }
}
