/*
 * Returns a user together with that user's superiors in one SQL batch sent through a
 * caller-supplied SqlCommand. The batch creates a temporary #Superiors table, runs the stored
 * procedure SuperiorsForUser, adds the user's own row at RelativeLevel 0, then joins the table to
 * Users ordered by RelativeLevel and drops it. Each result row is mapped to a User whose
 * department, divisions and delegate are new objects carrying only an id.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class UserByIdAndSuperiorsQuery : IEntityListQuery<User>
    {
        private int _userId = 0;


        public UserByIdAndSuperiorsQuery(int userId)
		{
            _userId = userId;
        }


        public List<User> Execute(SqlCommand command)
        {
            List<User> users = new List<User>();

            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append("CREATE TABLE #Superiors (UserId INT, SubordinateId INT, RelativeLevel INT) ");
            sqlBuilder.Append("EXEC [priraria].SuperiorsForUser @userId ");
            // Here the user's own level-0 row is added only after SuperiorsForUser has run, the
            // reverse of the subordinates query, so when the procedure starts the freshly created
            // table is still empty.
            sqlBuilder.Append("INSERT INTO #Superiors (UserId, SubordinateId, RelativeLevel) VALUES (@userId, NULL, 0) ");
            sqlBuilder.Append("SELECT ");
            sqlBuilder.Append("    usr.* ");
            sqlBuilder.Append("FROM ");
            sqlBuilder.Append("    [priraria].Users usr ");
            sqlBuilder.Append("    INNER JOIN #Superiors s ON usr.Id = s.UserId ");
            sqlBuilder.Append("ORDER BY ");
            sqlBuilder.Append("    s.RelativeLevel ASC ");
            // Dropping #Superiors in the same batch lets the next use of the connection create it
            // again without a name clash.
            sqlBuilder.Append("DROP TABLE #Superiors ");

            command.CommandText = sqlBuilder.ToString();
            command.Parameters.Add("@userId", SqlDbType.Int).Value = _userId;

            SqlDataReader sqlReader = command.ExecuteReader();
            while (sqlReader.Read())
            {
                User user = new User();

                user.Id = DBValue.ToNullableInt(sqlReader["Id"]).Value;
                user.Login = sqlReader["Login"].ToString();
                user.FirstName = sqlReader["FirstName"].ToString();
                user.LastName = sqlReader["LastName"].ToString();
                user.Email = sqlReader["Email"].ToString();
                // Each foreign id is checked against DBNull and falls back to 0, so a user with no
                // department, for example, gets a Department with Id 0 rather than an exception.
                user.Department = new Department { Id = sqlReader["DepartmentId"] != DBNull.Value ? Convert.ToInt32(sqlReader["DepartmentId"]) : 0 };
                user.PrimaryDivision = new Division { Id = sqlReader["PrimaryDivisionId"] != DBNull.Value ? Convert.ToInt32(sqlReader["PrimaryDivisionId"]) : 0 };
                user.PrimaryDelegate = new User { Id = sqlReader["PrimaryDelegateId"] != DBNull.Value ? Convert.ToInt32(sqlReader["PrimaryDelegateId"]) : 0 };
                user.SecondaryDivision = new Division { Id = sqlReader["SecondaryDivisionId"] != DBNull.Value ? Convert.ToInt32(sqlReader["SecondaryDivisionId"]) : 0 };
                user.UserType = sqlReader["UserType"].ToString();
                user.ExcludeFromWorkflow = DBValue.ToBool(sqlReader["ExcludeFromWorkflow"]);
                user.HmsRank = sqlReader["HmsRank"].ToString();
                user.HospitalEffectiveDate = DBValue.ToNullableDateTime(sqlReader["HospitalEffectiveDate"]);
                user.HospitalInactiveDate = DBValue.ToNullableDateTime(sqlReader["HospitalInactiveDate"]);
                user.MedicalSchoolTitlePrefix = sqlReader["MedicalSchoolTitlePrefix"].ToString();
                user.MedicalSchoolTitle = sqlReader["MedicalSchoolTitle"].ToString();
                user.MedicalSchoolEffectiveDate = DBValue.ToNullableDateTime(sqlReader["MedicalSchoolEffectiveDate"]);
                user.MedicalSchoolInactiveDate = DBValue.ToNullableDateTime(sqlReader["MedicalSchoolInactiveDate"]);
                user.YearsInRank = DBValue.ToNullableInt(sqlReader["YearsInRank"]);
                // AlterEgo is null for a DBNull AlterEgoId, otherwise a User with only Id set.
                user.AlterEgo = sqlReader["AlterEgoId"] != DBNull.Value ? new User { Id = DBValue.ToNullableInt(sqlReader["AlterEgoId"]).Value } : null;

                users.Add(user);
            }

            return users;
        }
    }
}
