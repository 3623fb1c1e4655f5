/*
 * Fetches the assessment that one user wrote for one response and maps its first matching row to
 * an Assessment, or returns null when there is none. The SQL is built by appending to CommandText,
 * both ids are bound as parameters, and the reader is closed before returning.
 */
using Microsoft.Data.SqlClient;
using NHibernate.Util;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class AssessmentFromUserForResponseQuery : ISingleEntityQuery<Assessment>
    {
        private int _userId = 0;
        private int _responseId = 0;


        public AssessmentFromUserForResponseQuery(int userId, int responseId)
        {
            _userId = userId;
            _responseId = responseId;
        }

        public Assessment Execute(SqlCommand command)
        {
            Assessment responseAssessment = null;
            command.CommandText =   "SELECT ";
            command.CommandText +=  "    Id, ResponseId, UserId, AnswerToQuestion01, AnswerToQuestion02, AnswerToQuestion03, CreatedOn, ModifiedOn ";
            command.CommandText +=  "FROM ";
            command.CommandText +=  "    [priraria].Assessments ";
            command.CommandText +=  "WHERE ";
            command.CommandText +=  "    ResponseId = @responseId AND UserId = @userId ";
            // SqlClient binds these parameters by name, so their order relative to the SQL text
            // does not matter.
            command.Parameters.Add("@userId", System.Data.SqlDbType.Int).Value = _userId;
            command.Parameters.Add("@responseId", System.Data.SqlDbType.Int).Value = _responseId;

            SqlDataReader dataReader = command.ExecuteReader();
            // With an empty result HasRows is false, so the code goes straight to Close and
            // responseAssessment stays null.
            if (!dataReader.IsClosed && dataReader.HasRows)
            {
                // Only the first row is used, and any further rows for the same user and response
                // are ignored.
                if (dataReader.Read())
                {
                    responseAssessment = new Assessment();
                    responseAssessment.Id = DBValue.ToNullableInt(dataReader["Id"]).Value;
                    responseAssessment.Response = new Response() { Id = DBValue.ToNullableInt(dataReader["ResponseId"]).Value };
                    responseAssessment.User = new User() { Id = DBValue.ToNullableInt(dataReader["UserId"]).Value };
                    // Each answer is read as text, so a NULL column becomes an empty string rather
                    // than null.
                    responseAssessment.AnswerToQuestion01 = dataReader["AnswerToQuestion01"].ToString();
                    responseAssessment.AnswerToQuestion02 = dataReader["AnswerToQuestion02"].ToString();
                    responseAssessment.AnswerToQuestion03 = dataReader["AnswerToQuestion03"].ToString();
                    responseAssessment.CreatedOn = DBValue.ToNullableDateTime(dataReader["CreatedOn"]);
                    responseAssessment.ModifiedOn = DBValue.ToNullableDateTime(dataReader["ModifiedOn"]);
                }
            }
            dataReader.Close();

            return responseAssessment;
        }
    }
}
