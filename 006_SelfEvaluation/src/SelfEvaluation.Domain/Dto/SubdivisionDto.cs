/*
 * Copies a Subdivision's Id and Name; although DivisionId is nullable, a subdivision without a
 * division gets 0, not null, from this constructor.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Dto
{
	public class SubdivisionDto
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int? DivisionId { get; set; }
		public SubdivisionDto(Subdivision subdivision)
		{
			Id = subdivision.Id;
			Name = subdivision.Name;
            DivisionId = subdivision.Division != null ? subdivision.Division.Id : 0;
		}
	}
}
