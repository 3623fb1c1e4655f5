// The class the picture handler imports with using static without using a member of it.
namespace ELDANOR.API { internal static class API { } }
