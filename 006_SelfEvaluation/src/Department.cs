/*
 * Names a department and owns its set of divisions, which LinkedHashSet keeps in insertion order.
 */
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Web;
using FluentNHibernate.Mapping;
using Iesi.Collections.Generic;

namespace SelfEvaluation.Domain.Entities
{
    public class Department : IEntity
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual ISet<Division> Divisions { get; set; }

        public Department()
        {
            Divisions = new LinkedHashSet<Division>();
        }

        /// <summary>
        /// Sets the back-reference before adding, so both sides of the department–division link
        /// agree. The set ignores a division that is already present.
        /// </summary>
        public virtual void AddDivision(Division division)
        {
            division.Department = this;
            Divisions.Add(division);
        }

        public virtual void Save(SqlCommand command)
        {

        }

        public virtual void Delete(SqlCommand command)
        {

        }
    }
}
