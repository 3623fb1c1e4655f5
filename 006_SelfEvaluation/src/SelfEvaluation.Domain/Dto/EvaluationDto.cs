/*
 * Two flat transport objects: one for an Evaluation with its year, status and department id, one
 * for a Response with only its own id and its user's id.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Dto
{
    public class EvaluationDto
    {
        public int Id { get; set; }

        public int Year { get; set; }

        public string Status { get; set; }

        public int LastFormScopeUniqueId { get; set; }

        public int DepartmentId { get; set; }

        public EvaluationDto()
        {
        }

        /// <summary>
        /// Year.Value and Department.Id need a non-null Year and a loaded Department; either
        /// missing raises an exception here.
        /// </summary>
        public EvaluationDto(Evaluation evaluation)
        {
            Id = evaluation.Id;
            Year = evaluation.Year.Value;
            Status = evaluation.Status;
            LastFormScopeUniqueId = evaluation.LastFormScopeUniqueId;
            DepartmentId = evaluation.Department.Id;
        }
    }

    public class ResponseDto
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public ResponseDto()
        {
        }

        /// <summary>
        /// Requires response.User to be set, since only its Id is kept.
        /// </summary>
        public ResponseDto(Response response)
        {
            Id = response.Id;
            UserId = response.User.Id;
        }
    }
}
