/*
 * Loads every response a given user owns, together with the evaluation and department each
 * response belongs to, by running one joined SQL statement on a caller-supplied SqlCommand. Each
 * result row becomes a Response holding a new Evaluation, which in turn holds a new Department,
 * and the user is attached as a User with only Id set. The command's text is overwritten and a
 * @userId parameter is added to its collection, so the command should not already carry that
 * parameter.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class ResponsesFromUserQuery : IEntityListQuery<Response>
    {
        private int _userId = 0;

        public ResponsesFromUserQuery(int userId)
		{
            _userId = userId;
        }

        public List<Response> Execute(SqlCommand command)
        {
            List<Response> responses = new List<Response>();
            
            command.CommandText = "SELECT ";
            command.CommandText += "    r.Id, r.UserId, r.Status, r.CvFileName, e.Id AS EvaluationId, e.Year AS EvaluationYear, e.Status AS EvaluationStatus, ";
            command.CommandText += "    e.Id AS EvaluationId, e.Year AS EvaluationYear, e.Status AS EvaluationStatus, ";
            command.CommandText += "    d.Id AS DepartmentId, d.Name AS DepartmentName ";
            command.CommandText += "FROM ";
            command.CommandText += "    [priraria].Responses r ";
            // The INNER JOINs drop any response whose evaluation or department row is missing.
            command.CommandText += "    INNER JOIN [priraria].Evaluations e ON r.EvaluationId = e.Id ";
            command.CommandText += "    INNER JOIN [priraria].Departments d ON e.DepartmentId = d.Id ";
            command.CommandText += "WHERE ";
            command.CommandText += "    r.UserId = @userId  ";
            command.Parameters.Add("@userId", SqlDbType.Int).Value = _userId;

            SqlDataReader sqlReader = command.ExecuteReader();
            while (sqlReader.Read())
			{
                Response response = new Response();

                // The id columns are read through .Value, so if the conversion yields null for a
                // row, .Value throws instead of producing a default.
                response.Id = DBValue.ToNullableInt(sqlReader["Id"]).Value;
                response.Status = DBValue.ToNonNullString(sqlReader["Status"]);
                response.CvFileName = DBValue.ToNonNullString(sqlReader["CvFileName"]);

                Evaluation evaluation = new Evaluation();
                evaluation.Id = DBValue.ToNullableInt(sqlReader["EvaluationId"]).Value;
                evaluation.Year = DBValue.ToNullableInt(sqlReader["EvaluationYear"]);
                evaluation.Status = sqlReader["EvaluationStatus"].ToString();

                Department department = new Department();
                department.Id = DBValue.ToNullableInt(sqlReader["DepartmentId"]).Value;
                department.Name = DBValue.ToNonNullString(sqlReader["DepartmentName"]);

                evaluation.Department = department;
                response.Evaluation = evaluation;
                // Only the user's Id is filled in; every other User field stays at its default.
                response.User = new User { Id = DBValue.ToNullableInt(sqlReader["UserId"]).Value };

                responses.Add(response);
            }

            // The reader is closed before returning so the connection can run another command.
            sqlReader.Close();

            return responses;
        }
     }
}
