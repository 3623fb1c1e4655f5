// The namespace of the site's app API (UMS.API): pages import it; its classes join with the app API.
namespace UMS.API
{
}
