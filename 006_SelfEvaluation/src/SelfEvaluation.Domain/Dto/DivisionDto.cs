/*
 * Copies a Division's Id and Name and flattens its department link to DepartmentId, which is 0
 * when no department is attached.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Dto
{
	public class DivisionDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int DepartmentId { get; set; }
		public DivisionDto(Division division)
		{
			Id = division.Id;
			Name = division.Name;
			DepartmentId = division.Department != null ? division.Department.Id : 0;
		}
	}
}
