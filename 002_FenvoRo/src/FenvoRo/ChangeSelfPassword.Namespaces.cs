// Names the password pages import with using (static) without using a member of them.
namespace UMS.UI { }
namespace UMS_Web.App_Stuff { }

namespace ELDANOR
{
    internal static class GlobalDBMessages { }
    internal static class Utilities { }
}

namespace ELDANOR.Common.Claims { }

namespace ELDANOR.Common
{
    internal static class ContactPersonHelper { }
}

namespace ELDANOR.Common.AppSettings { }

namespace FenvoRo.Asset.Controls { }
