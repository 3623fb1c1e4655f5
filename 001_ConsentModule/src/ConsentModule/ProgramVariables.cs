using System.Text.Json;

namespace ConsentModule
{
    public static class ProgramVariables
    {
        // The server reads the posted models with System.Text.Json's defaults: property names as declared.
        public static JsonSerializerOptions jsonOptions = new() { PropertyNamingPolicy = null };
    }
}
