// The directory object types the dashboard's change log counts (AddUserLog.ObjectType), under the name it uses.
global using ObjectType = ELDANOR.Common.ObjectTypes;

// Namespaces of the UMS libraries that the integration web services and the dashboard and admin pages import without
// using a type of them.
namespace MailSenderModule { }
namespace Utilities.CommonTasks.Shared.Functions { }
namespace UserManagement.ELDANOR_SmartElements { }
namespace ELDANOR.Data.Block { }
namespace System.Web.Mvc { }

// Classes the PaperCut page imports with using static without using a member of them.
namespace FenvoRo { internal static class HttpHandlers { } }
namespace UserManagement { internal static class UserManagementRoutines { } }
namespace ELDANOR.Common { internal static class Utilities { } internal static class Enums { } }
namespace ELDANOR.Data.Controllers { internal static class Account { } }
namespace ELDANOR.Data.XmlConversionModels.TimeTableModels { }
namespace ELDANOR.Common { internal static class LanguageTranslation { } }
namespace FenvoRo.App_Start { }
namespace FenvoRo.LoggedIn { }
