/*
 * Names a division, points back to its Department and owns an insertion-ordered set of
 * subdivisions, which the constructor creates empty. Unlike Department, it has no add helper that
 * sets Subdivision.Division when a subdivision joins the set.
 */
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Web;
using FluentNHibernate.Mapping;
using Iesi.Collections.Generic;

namespace SelfEvaluation.Domain.Entities
{
    public class Division : IEntity
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual Department Department { get; set; }
        public virtual ISet<Subdivision> Subdivisions { get; set; }

        public Division()
        {
            Subdivisions = new LinkedHashSet<Subdivision>();
        }

        public virtual void Save(SqlCommand command)
        {

        }

        public virtual void Delete(SqlCommand command)
        {

        }
    }
}
