using System.Text.Json;
using System.Text.Json.Serialization;

namespace ELDANOR.Data.Utilities.JsonStuffMS
{
    /// <summary>Options of System.Text.Json for the objects the site hands the absence apps.</summary>
    public static class JsonSerializationHelper
    {
        /// <summary>Options that leave out every property holding null or its type's initial value, to keep the text short.</summary>
        public static JsonSerializerOptions CreateOptionsIgnoringNullAndInitialValues()
        {
            return new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault };
        }
    }
}
