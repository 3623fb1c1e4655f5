/*
 * Error codes with explicit numbers: 1 and 4 for general failures, and 100 to 107 for data and
 * lookup errors. Zero names no member.
 */
namespace ELDANOR.Common.MIRETIA
{
    public enum ErrorCodes
    {
        Unknown = 1,
        Authentication_failed = 4,
        Missing_data = 100,
        User_allready_exists = 101,
        User_With_email_allready_exists = 102,
        Invalid_ValidFrom_ValidTo = 103,
        NoLicensePlateFound = 104,
        Groupname_Not_valid = 105,
        GroupId_Not_valid = 106,
        Invalid_number_of_plates = 107
    }
}
