/*
 * Lists the divisions that belong to one department, sorted by name. The query selects every
 * column, but each row is mapped to a Division carrying only Id and Name.
 */
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class DivisionsInDepartmentQuery : IEntityListQuery<Division>
    {
        private int _departmentId = 0;

        public DivisionsInDepartmentQuery(int departmentId)
        {
            _departmentId = departmentId;
        }

        public List<Division> Execute(SqlCommand command)
        {
            // Returned empty rather than null when the department has no divisions or does not
            // exist.
            List<Division> divisionList = new List<Division>();

            command.CommandText += "SELECT ";
            command.CommandText += "    div.* ";
            command.CommandText += "FROM";
            command.CommandText += "    [priraria].Divisions div ";
            command.CommandText += "WHERE ";
            command.CommandText += "    div.DepartmentId = @departmentId ";
            command.CommandText += "ORDER BY ";
            command.CommandText += "    div.Name ASC ";
            command.Parameters.Add("@departmentId", System.Data.SqlDbType.Int).Value = _departmentId;
            // The using wraps only the while loop, so the reader is disposed once reading ends and
            // before the list is returned.
            using (SqlDataReader dataReader = command.ExecuteReader())
            while (dataReader.Read())
            {
                Division division = new Division();
                division.Id = DBValue.ToNullableInt(dataReader["Id"]).Value;
                division.Name = dataReader["Name"].ToString();
                divisionList.Add(division);
            }
            return divisionList;
        }
    }
}
