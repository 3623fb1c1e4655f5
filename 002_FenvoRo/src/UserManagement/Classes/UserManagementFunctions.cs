/*
 * Declares an empty static class that holds no members and does nothing.
 */
namespace UserManagement.Classes
{
    public static class UserManagementFunctions
    {
    }
}
