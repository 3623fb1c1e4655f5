/*
 * Maps the ResponseValues table: one value row tied to a response, field, form object and
 * evaluation, with bool, int, choice, string, date-time and file slots for what it stores.
 */
using FluentNHibernate.Mapping;

using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Mappings
{
    public class ResponseValueMap : ClassMap<ResponseValue>
    {
        public ResponseValueMap()
        {
            this.Table("ResponseValues");
            this.Id(x => x.Id);
            this.References(x => x.Response).Column("ResponseId");
            this.References(x => x.Field).Column("FieldId");
            this.References(x => x.Object).Column("FormObjectId");
            this.References(x => x.Evaluation).Column("EvaluationId");
            this.Map(x => x.BoolValue);
            this.Map(x => x.IntValue);
            this.References(x => x.Choice).Column("ChoiceId");
            // StringClob maps the string to a large-text column rather than a length-limited one.
            this.Map(x => x.StringValue).CustomType("StringClob");
            this.Map(x => x.DateTimeValue);
            this.HasOne(x => x.FileValue).Cascade.All().LazyLoad();
        }
    }
}
