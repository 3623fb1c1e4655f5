/*
 * Names a subdivision and points back to its parent Division. Save and Delete do nothing with the
 * command.
 */
using Microsoft.Data.SqlClient;
using System.Web;

namespace SelfEvaluation.Domain.Entities
{
    public class Subdivision : IEntity
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual Division Division { get; set; }

        public virtual void Save(SqlCommand command)
        {

        }

        public virtual void Delete(SqlCommand command)
        {

        }
    }
}
