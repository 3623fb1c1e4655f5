/*
 * Links a User to a Department, Division and Subdivision under the IEntity contract. Save and
 * Delete take a SqlCommand but leave it untouched and run no SQL.
 */
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class AdministratorAssignment : IEntity
    {
        public virtual int Id { get; set; }
        public virtual User User { get; set; }

        public virtual Department Department { get; set; }
        public virtual Division Division { get; set; }
        public virtual Subdivision Subdivision { get; set; }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }
    }
}
