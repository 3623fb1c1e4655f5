namespace ELDANOR.Data.Models
{
    /// <summary>The kind of directory object a row of the user-program log (AddUserLog.ObjectType) is about.</summary>
    public enum COM_SearchObjectType
    {
        person = 0,
        gruppe = 1
    }
}
