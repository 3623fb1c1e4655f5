/*
 * Pairs a title's text with a TitleType string under the IEntity contract. Its Save and Delete
 * bodies are empty and run no SQL.
 */
using Microsoft.Data.SqlClient;
using FluentNHibernate.Mapping;

namespace SelfEvaluation.Domain.Entities
{
    public class Title : IEntity
    {
        public virtual int Id { get; set; }
        public virtual string Text { get; set; }
        public virtual string TitleType { get; set; }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }
    }
}
