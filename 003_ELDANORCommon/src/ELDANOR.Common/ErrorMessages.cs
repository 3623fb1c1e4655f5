namespace ELDANOR.Common
{
    /// <summary>The error messages (ErrorMessages.ID) the group-folder pages send to the error page.</summary>
    public enum ErrorMessages
    {
        ERROR_MESSAGE_NO_LICENSE_GC = 6,
        CREATE_GROUPFOLDEREXE_FAILED = 7,
        NO_RIGHTS_GROUP_FOLDERS = 23,
        EMPTY_UMSINSTALLLOCATION = 24,
        GROUP_ALREADY_EXIST = 25,
        NOT_ENOUGH_MEMBERS = 10
    }
}
