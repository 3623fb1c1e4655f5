/*
 * Loads every assessment written by one user, across all responses. Execute sets the SQL and the
 * @userId parameter on the caller's command. It reads rows until the reader runs out, maps each
 * one to an Assessment with stub Response and User objects, and closes the reader before
 * returning.
 */
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using NHibernate.Util;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class AssessmentFromUserQuery : IEntityListQuery<Assessment>
    {
        private int _userId = 0;

        public AssessmentFromUserQuery(int userId)
        {
            _userId = userId;
        }

        public List<Assessment> Execute(SqlCommand command)
        {
            // Created before reading, so callers get an empty list rather than null when nothing
            // matches.
            List<Assessment> list = new List<Assessment>();
            command.CommandText =   "SELECT ";
            command.CommandText +=  "    Id, ResponseId, UserId, AnswerToQuestion01, AnswerToQuestion02, AnswerToQuestion03, CreatedOn, ModifiedOn ";
            command.CommandText +=  "FROM ";
            command.CommandText +=  "    [priraria].Assessments ";
            command.CommandText +=  "WHERE ";
            // There is no ORDER BY, so the list follows whatever order the database returns.
            command.CommandText +=  "    UserId = @userId ";
            command.Parameters.Add("@userId", System.Data.SqlDbType.Int).Value = _userId;

            SqlDataReader dataReader = command.ExecuteReader();
            while (dataReader.Read())
            {
                Assessment responseAssessment = new Assessment();
                // Id, ResponseId and UserId use .Value, which assumes those columns are never
                // NULL, while the two dates stay nullable.
                responseAssessment.Id = DBValue.ToNullableInt(dataReader["Id"]).Value;
                responseAssessment.Response = new Response() { Id = DBValue.ToNullableInt(dataReader["ResponseId"]).Value };
                responseAssessment.User = new User() { Id = DBValue.ToNullableInt(dataReader["UserId"]).Value };
                responseAssessment.AnswerToQuestion01 = dataReader["AnswerToQuestion01"].ToString();
                responseAssessment.AnswerToQuestion02 = dataReader["AnswerToQuestion02"].ToString();
                responseAssessment.AnswerToQuestion03 = dataReader["AnswerToQuestion03"].ToString();
                responseAssessment.CreatedOn = DBValue.ToNullableDateTime(dataReader["CreatedOn"]);
                responseAssessment.ModifiedOn = DBValue.ToNullableDateTime(dataReader["ModifiedOn"]);
                list.Add(responseAssessment);
            }
            dataReader.Close();

            return list;
        }
    }
}
