/*
 * Holds one user's answers to three assessment questions on a Response, with each question
 * reference paired with its answer string, plus nullable creation and modification times. Save and
 * Delete accept a SqlCommand but their bodies are empty, so nothing is written or removed through
 * them.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Web;
using SelfEvaluation.Domain.ValueTypes;
using FluentNHibernate.Mapping;

namespace SelfEvaluation.Domain.Entities
{
    public class Assessment : IEntity
    {
        public virtual int Id { get; set; }
        public virtual Response Response { get; set; }
        public virtual User User { get; set; }
        /// <summary>
        /// Each question slot is typed by the IAssessmentQuestion interface, so any implementation
        /// of it can fill a slot.
        /// </summary>
        public virtual IAssessmentQuestion Question01 { get; set; }
        public virtual string AnswerToQuestion01 { get; set; }
        public virtual IAssessmentQuestion Question02 { get; set; }
        public virtual string AnswerToQuestion02 { get; set; }
        public virtual IAssessmentQuestion Question03 { get; set; }
        public virtual string AnswerToQuestion03 { get; set; }
        public virtual DateTime? CreatedOn { get; set; }
        public virtual DateTime? ModifiedOn { get; set; }

        public virtual void Save(SqlCommand command)
        {

        }

        public virtual void Delete(SqlCommand command)
        {

        }
    }
}
