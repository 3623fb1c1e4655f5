// Namespaces of the UMS libraries that the grade pages import without using a type of them.
namespace Utilities.CommonTasks.Shared.Classes { }
namespace Utilities.CommonTasks.Shared.Functions { }
namespace UserManagement.ELDANOR_SmartElements { }
