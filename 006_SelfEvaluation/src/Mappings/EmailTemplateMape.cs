/*
 * Maps email templates to the EmailTemplates table, with a key and text per row.
 */
using FluentNHibernate.Mapping;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Mappings
{
    public class EmailTemplateMape : ClassMap<EmailTemplate>
    {
        public EmailTemplateMape()
        {
            Table("EmailTemplates");

            Id(x => x.Id);

            // The brackets quote Key, a reserved SQL word.
            Map(x => x.Key).Column("[Key]");
            Map(x => x.Text);
        }
    }
}
