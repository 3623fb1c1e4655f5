/*
 * Copies a Department's Id and Name; the only constructor requires a Department instance.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Dto
{
    public class DepartmentDto
	{
        public int Id { get; set; }
        public string Name { get; set; }

        public DepartmentDto(Department department)
		{
            Id = department.Id;
            Name = department.Name;
		}
	}
}
