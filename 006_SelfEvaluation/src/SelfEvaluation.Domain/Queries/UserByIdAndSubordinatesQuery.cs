/*
 * Loads one user and the users beneath them from SQL Server as a list of User entities. Execute
 * sends a single batch that seeds a temp table with the requested user, calls a stored procedure
 * with the same id, joins Users to that table and drops it. Rows come back sorted by RelativeLevel
 * and each maps to a User whose related entities carry only their Id.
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
    public class UserByIdAndSubordinatesQuery : IEntityListQuery<User>
    {
        private int _userId = 0;


        public UserByIdAndSubordinatesQuery(int userId)
		{
            _userId = userId;
        }


        public List<User> Execute(SqlCommand command)
        {
            List<User> users = new List<User>();

            StringBuilder sqlBuilder = new StringBuilder();

            // The temp table is created in the same batch so the called procedure runs in the same
            // session and can see #Subordinates.
            sqlBuilder.Append("CREATE TABLE #Subordinates (UserId INT, DelegateId INT, RelativeLevel INT) ");
            // Seeding the requested user at level 0 puts them in the join result, so with
            // ascending order they come before rows with positive levels.
            sqlBuilder.Append("INSERT INTO #Subordinates (UserId, DelegateId, RelativeLevel) VALUES (@userId, NULL, 0) ");
            sqlBuilder.Append("EXEC [priraria].SubordinatesForUser @userId ");
            sqlBuilder.Append("SELECT ");

            sqlBuilder.Append("    usr.* ");
            sqlBuilder.Append("FROM ");
            sqlBuilder.Append("    [priraria].Users usr ");
            sqlBuilder.Append("    INNER JOIN #Subordinates s ON usr.Id = s.UserId ");
            sqlBuilder.Append("ORDER BY ");
            sqlBuilder.Append("    s.RelativeLevel ASC ");

            // Dropping inside the batch matters because a second CREATE TABLE #Subordinates on the
            // same session would fail if the table still existed.
            sqlBuilder.Append("DROP TABLE #Subordinates ");

            command.CommandText = sqlBuilder.ToString();
            command.Parameters.Add("@userId", SqlDbType.Int).Value = _userId;

            SqlDataReader sqlReader = command.ExecuteReader();
            while (sqlReader.Read())
            {
                User user = new User();
                
                // Id is treated as required: Nullable.Value throws if the conversion yields null.
                user.Id = DBValue.ToNullableInt(sqlReader["Id"]).Value;
                // DBNull.ToString returns an empty string, so null text columns become "" rather
                // than null.
                user.Login = sqlReader["Login"].ToString();
                user.FirstName = sqlReader["FirstName"].ToString();
                user.LastName = sqlReader["LastName"].ToString();
                user.Email = sqlReader["Email"].ToString();
                // Related objects are stubs holding only the foreign key Id, or null when the
                // column is DBNull.
                user.Department = sqlReader["DepartmentId"] != DBNull.Value ? new Department { Id = DBValue.ToNullableInt(sqlReader["DepartmentId"]).Value } : null;
                user.PrimaryDivision = sqlReader["PrimaryDivisionId"] != DBNull.Value ? new Division { Id = DBValue.ToNullableInt(sqlReader["PrimaryDivisionId"]).Value } : null;
                user.PrimaryDelegate = sqlReader["PrimaryDelegateId"] != DBNull.Value ? new User { Id = DBValue.ToNullableInt(sqlReader["PrimaryDelegateId"]).Value } : null;
                user.SecondaryDivision = sqlReader["SecondaryDivisionId"] != DBNull.Value ? new Division { Id = DBValue.ToNullableInt(sqlReader["SecondaryDivisionId"]).Value } : null;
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
                user.AlterEgo = sqlReader["AlterEgoId"] != DBNull.Value ? new User { Id = DBValue.ToNullableInt(sqlReader["AlterEgoId"]).Value } : null;
                
                users.Add(user);
            }

            return users;
        }
    }
}
