/*
 * Declares AccessLevelUtils, a public class with no members.
 */
namespace FenvoRo
{
    public class AccessLevelUtils
    {
    }
}
