/*
 * Returns the divisions of one department as JSON. They are loaded through the generic entity
 * repository using a list query limited to that department.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Newtonsoft.Json;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Queries;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation.HttpActions
{
    public class GetDivisionsInDepartment : IHttpAction
    {
        public string Execute(NameValueCollection requestParams)
        {
            // If ToNullableInt returns null, .Value throws InvalidOperationException.
            int departmentId = FormValue.ToNullableInt(requestParams, "departmentId").Value;

            EntityRepository<Division> divisionRepository = new EntityRepository<Division>();
            List<Division> divisions = divisionRepository.GetList(new DivisionsInDepartmentQuery(departmentId));

            // Default serializer settings keep PascalCase property names, unlike the camel-cased
            // custom report output.
            return JsonConvert.SerializeObject(divisions);
        }
    }
}
