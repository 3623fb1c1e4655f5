// The namespace of the school administration web service reference, which the app news editor imports without
// calling any of its members.
namespace FenvoRo.WS_SchoolAdmin
{
}
