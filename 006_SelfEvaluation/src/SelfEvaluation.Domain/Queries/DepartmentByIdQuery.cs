/*
 * Loads one department with its divisions through a single LEFT OUTER JOIN query. The join yields
 * one row per division, or one row with NULL division columns when the department has none. The
 * read loop folds those rows into one Department object.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Queries
{
    public class DepartmentByIdQuery : ISingleEntityQuery<Department>
    {
        private int _departmentId = 0;

        public DepartmentByIdQuery(int departmentId)
        {
            _departmentId = departmentId;
        }

        public Department Execute(SqlCommand command)
        {
            Department department = null;

            #region SQL
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT ");
            sql.Append(" dept.Id AS DepartmentId, dept.Name DepartmentName, ");
            sql.Append(" div.Id AS DivisionId, div.Name AS DivisionName ");
            sql.Append("FROM ");
            sql.Append("    [priraria].Departments dept");
            sql.Append("    LEFT OUTER JOIN [priraria].Divisions div ON div.DepartmentId = dept.Id ");
            sql.Append("WHERE ");
            sql.Append("    dept.Id = @departmentId ");
            #endregion
            command.CommandText = sql.ToString();
            command.Parameters.Add("@departmentId", System.Data.SqlDbType.Int).Value = _departmentId;
            using (IDataReader dataReader = command.ExecuteReader())
            {
                while (dataReader.Read())
                {
                    // The department is built from the first row only, since later rows repeat the
                    // same department columns. For example, three divisions give three rows, one
                    // Department and three AddDivision calls.
                    if (department == null)
                    {
                        department = new Department();
                        department.Id = Convert.ToInt32(dataReader["DepartmentId"]);
                        department.Name = dataReader["DepartmentName"].ToString();
                    }
                    // Skips the NULL division columns that the join produces for a department with
                    // no divisions, so such a department comes back with no divisions added.
                    if (dataReader["DivisionId"] != System.DBNull.Value)
                    {
                        Division division = new Division();
                        division.Id = Convert.ToInt32(dataReader["DivisionId"]);
                        division.Name = dataReader["DivisionName"].ToString();
                        department.AddDivision(division);
                    }
                }
            }
            // Null when no department has that id, because the loop body never runs.
            return department;
        }
    }
}
