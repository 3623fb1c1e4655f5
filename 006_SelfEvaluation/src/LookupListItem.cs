/*
 * Generic text/value pair for a selectable list, with IsDefault marking the preselected entry.
 * Inside the class, ValueType names the type parameter, not System.ValueType.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class LookupListItem<ValueType> : IEntity
    {
        public String Text { get; set; }
        public ValueType Value { get; set; }
        public Boolean IsDefault { get; set; }

        public void Save(SqlCommand command)
        {
        }

        public void Delete(SqlCommand command)
        {
        }
    }
}
