// The namespaces the MVC area and app API files use without a using of their own (the implicit usings of their projects).
global using System;
global using System.Collections.Generic;
global using System.Data;
global using System.Linq;
global using System.Threading.Tasks;
global using System.Web;

// Namespaces the area files import without using a type of them.
namespace FenvoRo.Models.AdmissionFilter { }
namespace FenvoRo.Areas.STILRoles.Models { }
namespace FenvoRo.Areas.STILRoles.Models.UNIC { }
namespace ELDANOR.Data.Models.AccountModels { }
namespace FenvoRo.Areas.Schedule.Statics { }
namespace FenvoRo.SchedulingDev { }
namespace FenvoRo.Areas.Admin.Controllers { }
