// The namespace of the site's API classes, which the attendance export imports without calling any of its members.
namespace FenvoRo.API
{
}
