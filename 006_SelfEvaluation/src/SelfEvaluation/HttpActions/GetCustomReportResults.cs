/*
 * Builds a custom report for the logged-in user. It reads the department, division, subdivision,
 * secondary-exclusion flag and filter expressions from the request, and passes them to the
 * administration plugin, which produces the report rows. The rows are returned as compact JSON
 * with camel-cased property names.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SelfEvaluation.Domain.ValueTypes;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Queries;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation.HttpActions
{
    public class GetCustomReportResults : IHttpAction
    {
        public string Execute(NameValueCollection requestParams)
        {
            int? departmentId = FormValue.ToNullableInt(requestParams, "departmentId");
            int? divisionId = FormValue.ToNullableInt(requestParams, "divisionId");
            int? subdivisionId = FormValue.ToNullableInt(requestParams, "subdivisionId");
            bool excludeSecondary = FormValue.ToBool(requestParams, "excludeSecondary");
            string reviewType = requestParams["reviewType"];
            // Filter expressions arrive as a JSON array and are read with the same camel-case
            // resolver used for the output.
            List<CustomReportQueryExpression> expressions = JsonConvert.DeserializeObject<List<CustomReportQueryExpression>>(requestParams["expressions"], new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });

            IAdministrationPlugin administrationPlugin = PluginLoader.GetAdministrationPlugin();

            // departmentId is required: if the form value is null, .Value throws
            // InvalidOperationException. Division and subdivision may stay null.
            List<CustomReportItem> customReportItems = administrationPlugin.GetCustomReportItems(UserSession.Current.LoginUser, departmentId.Value, divisionId, subdivisionId, excludeSecondary, expressions);

            return JsonConvert.SerializeObject(customReportItems, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }
    }
}
