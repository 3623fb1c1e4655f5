// Namespaces that the timetable pages import without using a type of them.
namespace FenvoRo.Popups { }
namespace FenvoRo.UserControls { }
