// A namespace that Absence/Web/ControllerExtensions.cs imports without using a type of it.
namespace FenvoRo.Utilities { }
