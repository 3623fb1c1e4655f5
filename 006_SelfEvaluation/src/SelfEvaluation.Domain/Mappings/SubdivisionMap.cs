/*
 * Maps the Subdivisions table; DivisionId here is the same column that DivisionMap's Subdivisions
 * collection keys on, and that collection is not inverse.
 */
using FluentNHibernate.Mapping;

using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class SubdivisionMap : ClassMap<Subdivision>
    {
        public SubdivisionMap()
        {
            this.Table("Subdivisions");
            this.Id(x => x.Id);
            this.Map(x => x.Name);
            this.References(x => x.Division).Column("DivisionId");
        }
    }
}
