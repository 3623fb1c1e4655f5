/*
 * An empty static class in ELDANOR.Common with no members.
 */
namespace ELDANOR.Common
{
    public static class EnumExtansions
    {
    }
}
