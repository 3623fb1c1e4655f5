// Namespaces the absence statistics' controllers and generators import without using a type of them.
namespace ELDANOR.Data.Models.Absence.Tendency { }
namespace ELDANOR.Data.Models.Absence.StudentAbsenceIndex { }
namespace ELDANOR.Common.UmsConstants { }
namespace FenvoRo.Data.Dallefen.Services { }
namespace FenvoRo.Filters { }
namespace FenvoRo.Helper { }
namespace FenvoRo.Dallefen.Graphs.Api { }
namespace FenvoRo.Dallefen.Graphs.Charts { }
