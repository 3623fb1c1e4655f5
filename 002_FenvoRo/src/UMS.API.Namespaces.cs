// Namespaces of the UMS API that Global.asax.SamlAndLogin.cs and the log-in page import without using a type of them.
namespace UMS.API.Controllers { }
namespace UMS.API.ControllersV2 { }
namespace UMS.API.Helper { }
namespace UMS.API.Models.ExternalAPIModels.Entities { }
namespace UMS.API.Models.ExternalAPIModels.QueryParams { }
namespace UMS.API.Models.ExternalAPIModels.Responses { }
