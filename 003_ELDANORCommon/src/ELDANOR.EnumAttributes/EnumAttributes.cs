using System;
using ELDANOR.Common;
using ELDANOR.Licenses;

namespace ELDANOR.EnumAttributes
{
    /// <summary>
    /// The ELDANOR programs an admin system value can run.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AllowedELDANORProgramsAttribute : Attribute
    {
        public AllowedELDANORProgramsAttribute(params ELDANORPrograms[] programs)
        {
            Programs = programs;
        }

        public ELDANORPrograms[] Programs { get; }
    }

    /// <summary>
    /// The user types an admin system value can deliver.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AllowedUserTypesAttribute : Attribute
    {
        public AllowedUserTypesAttribute(params UserTypes[] userTypes)
        {
            UserTypes = userTypes;
        }

        public UserTypes[] UserTypes { get; }
    }

    /// <summary>
    /// The licences an enum value needs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AllowedLicenseTypeAttribute : Attribute
    {
        public AllowedLicenseTypeAttribute(LicenseTypes[] licenseTypes)
        {
            LicenseTypes = licenseTypes;
        }

        public LicenseTypes[] LicenseTypes { get; }
    }
}
