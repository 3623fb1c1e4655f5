/*
 * Keeps the set of ResponsePrivilege values granted for a response, with Add, Remove and Has as
 * the only access to it. Save and Delete do nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using FluentNHibernate.Mapping;

namespace SelfEvaluation.Domain.Entities
{
    public class ResponsePrivileges : IEntity
    {
        private HashSet<ResponsePrivilege> _permissionList = new HashSet<ResponsePrivilege>();

        /// <summary>
        /// Adding a privilege that is already present changes nothing; HashSet.Add would also
        /// ignore the duplicate.
        /// </summary>
        public void Add(ResponsePrivilege privilege)
        {
            if (!_permissionList.Contains(privilege))
            {
                _permissionList.Add(privilege);
            }
        }

        /// <summary>
        /// Removing a privilege that is absent is a no-op.
        /// </summary>
        public void Remove(ResponsePrivilege privilege)
        {
            if (_permissionList.Contains(privilege))
            {
                _permissionList.Remove(privilege);
            }
        }

        public bool Has(ResponsePrivilege privilege)
        {
            return _permissionList.Contains(privilege);
        }

        public void Save(SqlCommand command)
        {
        }

        public void Delete(SqlCommand command)
        {
        }
    }
}
