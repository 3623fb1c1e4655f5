/*
 * Finds the user whose UserType is 'Department Chair' within a given department and maps that row
 * to a full User. The SQL text is appended onto the command's CommandText and the department id is
 * bound as a parameter. Only the first returned row is read.
 */
using System;
using Microsoft.Data.SqlClient;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class DepartmentChairForDepartmentQuery : ISingleEntityQuery<User>
    {

        private int _departmentId = 0;

        public DepartmentChairForDepartmentQuery(int departmentId)
        {
            _departmentId = departmentId;
        }

        public User Execute(SqlCommand command)
        {
            User user = null;

            command.CommandText += "SELECT ";
            command.CommandText += "    usr.* ";
            command.CommandText += "FROM ";
            command.CommandText += "    [priraria].Users usr ";
            command.CommandText += "WHERE ";
            command.CommandText += "    usr.UserType = 'Department Chair' AND usr.DepartmentId = @departmentId ";
            command.Parameters.Add("@departmentId", System.Data.SqlDbType.Int).Value = _departmentId;
            // The using statement covers only the if block that follows it, so the reader is
            // disposed before the user is returned.
            using (SqlDataReader dataReader = command.ExecuteReader())
            if (dataReader.Read())
            {
                // If several chairs match, this still yields one user, the first row the database
                // returns. With no match, user stays null.
                user = new User();
                user.Id = DBValue.ToNullableInt(dataReader["Id"]).Value;
                user.Login = dataReader["Login"].ToString();
                user.FirstName = dataReader["FirstName"].ToString();
                user.LastName = dataReader["LastName"].ToString();
                user.Email = dataReader["Email"].ToString();
                // Department and primary division are stubs that hold only an Id, read with .Value
                // on the assumption that those columns are filled.
                user.Department = new Department() { Id = DBValue.ToNullableInt(dataReader["DepartmentId"]).Value };
                user.PrimaryDivision = new Division() { Id = DBValue.ToNullableInt(dataReader["PrimaryDivisionId"]).Value };
                // The optional references (delegate, secondary division and alter ego) are checked
                // against DBNull first and set to null rather than to a stub.
                user.PrimaryDelegate = dataReader["PrimaryDelegateId"] == System.DBNull.Value ? null : new User() { Id = DBValue.ToNullableInt(dataReader["PrimaryDelegateId"]).Value };
                user.SecondaryDivision = dataReader["SecondaryDivisionId"] == System.DBNull.Value ? null : new Division() { Id = DBValue.ToNullableInt(dataReader["SecondaryDivisionId"]).Value };
                user.UserType = dataReader["UserType"].ToString();
                // ExcludeFromWorkflow goes through DBValue.ToBool, and YearsInRank is kept as a
                // nullable int.
                user.ExcludeFromWorkflow = DBValue.ToBool(dataReader["ExcludeFromWorkflow"]);
                user.TorrelioRank = dataReader["TorrelioRank"].ToString();
                user.HospitalEffectiveDate = DBValue.ToNullableDateTime(dataReader["HospitalEffectiveDate"]);
                user.HospitalInactiveDate = DBValue.ToNullableDateTime(dataReader["HospitalInactiveDate"]);
                user.MedicalSchoolTitle = dataReader["MedicalSchoolTitle"].ToString();
                user.MedicalSchoolEffectiveDate = DBValue.ToNullableDateTime(dataReader["MedicalSchoolEffectiveDate"]);
                user.MedicalSchoolInactiveDate = DBValue.ToNullableDateTime(dataReader["MedicalSchoolInactiveDate"]);
                user.YearsInRank = DBValue.ToNullableInt(dataReader["YearsInRank"]);
                user.AlterEgo = dataReader["AlterEgoId"] == System.DBNull.Value ? null : new User() { Id = DBValue.ToNullableInt(dataReader["AlterEgoId"]).Value };
            }
            return user;
        }
    }
}
