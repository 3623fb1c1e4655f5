/*
 * Carries one report row made of a response id with the user's display name and email. Save and
 * Delete do nothing with the command.
 */
using System;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Entities
{
    public class CustomReportItem : IEntity
    {
        public int ResponseId { get; set; }
        public String UserDisplayName { get; set; }
        public String UserEmail { get; set; }

        public void Save(SqlCommand command)
        {
        }

        public void Delete(SqlCommand command)
        {
        }
    }
}
