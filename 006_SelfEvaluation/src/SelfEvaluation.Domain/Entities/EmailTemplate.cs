/*
 * Stores an email template as a Key string paired with its Text, under an integer Id, implementing
 * IEntity with virtual members.
 */
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class EmailTemplate : IEntity
    {
        public virtual int Id { get; set; }
        public virtual string Key { get; set; }
        public virtual string Text { get; set; }

        public virtual void Save(SqlCommand command)
        {
            throw new System.NotImplementedException();
        }

        public virtual void Delete(SqlCommand command)
        {
            throw new System.NotImplementedException();
        }
    }
}
