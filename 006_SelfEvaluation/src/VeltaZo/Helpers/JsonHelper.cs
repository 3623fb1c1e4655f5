/*
 * Wraps Newtonsoft.Json with the same base settings in both directions: reference loops are
 * dropped instead of throwing, and an NHibernateContractResolver is used.
 */
namespace SelfEvaluation.Helpers;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

public class JsonHelper
{
    public static string Serialize(object value)
    {
        var converters = new List<JsonConverter>();

        var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, ContractResolver = new NHibernateContractResolver() };
        settings.Converters = converters;

        // Output is indented and uses no extra converters.
        return JsonConvert.SerializeObject(value, Formatting.Indented, settings);
    }

    public static T Deserialize<T>(string value)
    {
        var converters = new List<JsonConverter>();
        // Only reading registers converters; JavaScriptDateTimeConverter accepts dates written in
        // JavaScript new Date(...) form.
        converters.Add(new JavaScriptDateTimeConverter());
        converters.Add(new JsonBooleanConverter());

        var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, ContractResolver = new NHibernateContractResolver() };
        settings.Converters = converters;

        return JsonConvert.DeserializeObject<T>(value, settings);
    }
}
