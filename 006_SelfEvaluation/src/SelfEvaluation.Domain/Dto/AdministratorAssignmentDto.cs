/*
 * Flattens an AdministratorAssignment into plain integer ids, replacing each linked user,
 * department, division and subdivision object with its Id.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Dto
{
    public class AdministratorAssignmentDto
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public int DepartmentId { get; set; }

        public int DivisionId { get; set; }

        public int SubdivisionId { get; set; }

        public AdministratorAssignmentDto()
        {
        }

        /// <summary>
        /// Each missing link becomes 0 rather than null, so an assignment with only a department
        /// set yields DivisionId 0 and SubdivisionId 0.
        /// </summary>
        public AdministratorAssignmentDto(AdministratorAssignment assignment)
        {
            Id = assignment.Id;
            UserId = assignment.User != null ? assignment.User.Id : 0;
            DepartmentId = assignment.Department != null ? assignment.Department.Id : 0;
            DivisionId = assignment.Division != null ? assignment.Division.Id : 0;
            SubdivisionId = assignment.Subdivision != null ? assignment.Subdivision.Id : 0;
        }
    }
}
