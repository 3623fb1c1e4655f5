/*
 * Lists the users whose PrimaryDelegateId points at a given user. Execute builds the SQL with a
 * StringBuilder and binds @userId. It maps every returned row to a full User with stub references,
 * then closes the reader before returning the list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class DirectlyRelatedUsersQuery : IEntityListQuery<User>
    {
        private int _userId = 0;

        public DirectlyRelatedUsersQuery(int userId)
        {
            _userId = userId;
        }
        public List<User> Execute(SqlCommand command)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT ");
            sql.Append("    u.* ");
            sql.Append("FROM ");
            sql.Append("    [priraria].Users u ");
            sql.Append("WHERE ");
            // An equality test never matches NULL, so every returned row has a non-NULL
            // PrimaryDelegateId equal to the given id.
            sql.Append("    u.PrimaryDelegateId = @userId ");
            command.CommandText = sql.ToString();
            command.Parameters.Add("@userId", System.Data.SqlDbType.Int).Value = _userId;
            SqlDataReader dataReader = command.ExecuteReader();
            // Created before reading, so an id with no matches gives an empty list, not null.
            List<User> relatedUserList = new List<User>();
            while (dataReader.Read())
            {
                User user = new User();
                // Id, department and primary division are read with .Value, which assumes those
                // columns are filled.
                user.Id = DBValue.ToNullableInt(dataReader["Id"]).Value;
                user.Login = dataReader["Login"].ToString();
                user.FirstName = dataReader["FirstName"].ToString();
                user.LastName = dataReader["LastName"].ToString();
                user.Email = dataReader["Email"].ToString();
                user.Department = new Department() { Id = DBValue.ToNullableInt(dataReader["DepartmentId"]).Value };
                user.PrimaryDivision = new Division() { Id = DBValue.ToNullableInt(dataReader["PrimaryDivisionId"]).Value };
                // Unlike the optional references below, this one needs no DBNull check, because
                // the WHERE clause guarantees the column holds the requested id.
                user.PrimaryDelegate = new User() { Id = DBValue.ToNullableInt(dataReader["PrimaryDelegateId"]).Value };
                // Secondary division and alter ego may be NULL, and in that case they stay null
                // instead of becoming stubs.
                user.SecondaryDivision = dataReader["SecondaryDivisionId"] == System.DBNull.Value ? null : new Division() { Id = DBValue.ToNullableInt(dataReader["SecondaryDivisionId"]).Value };
                user.UserType = dataReader["UserType"].ToString();
                user.ExcludeFromWorkflow = DBValue.ToBool(dataReader["ExcludeFromWorkflow"]);
                user.TorrelioRank = dataReader["TorrelioRank"].ToString();
                user.HospitalEffectiveDate = DBValue.ToNullableDateTime(dataReader["HospitalEffectiveDate"]);
                user.HospitalInactiveDate = DBValue.ToNullableDateTime(dataReader["HospitalInactiveDate"]);
                // Text columns are read with ToString, so NULL values arrive as empty strings.
                user.MedicalSchoolTitlePrefix = dataReader["MedicalSchoolTitlePrefix"].ToString();
                user.MedicalSchoolTitle = dataReader["MedicalSchoolTitle"].ToString();
                user.MedicalSchoolEffectiveDate = DBValue.ToNullableDateTime(dataReader["MedicalSchoolEffectiveDate"]);
                user.MedicalSchoolInactiveDate = DBValue.ToNullableDateTime(dataReader["MedicalSchoolInactiveDate"]);
                user.YearsInRank = DBValue.ToNullableInt(dataReader["YearsInRank"]);
                user.AlterEgo = dataReader["AlterEgoId"] == System.DBNull.Value ? null : new User() { Id = DBValue.ToNullableInt(dataReader["AlterEgoId"]).Value };
                relatedUserList.Add(user);
            }
            dataReader.Close();
            return relatedUserList;
        }
    }
}
