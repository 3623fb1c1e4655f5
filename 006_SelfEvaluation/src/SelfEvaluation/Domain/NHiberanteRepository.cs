using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Web;
using NHibernate;
using NHibernate.Criterion;
using SelfEvaluation.Domain.Queries;

namespace SelfEvaluation.Domain
{
    public class NHiberanteRepository<T> where T : class, IEntity
    {
        protected ISession Session { get; set; }
        protected ITransaction Transaction { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NHiberanteRepository&lt;T&gt;"/> class.
        /// </summary>
        public NHiberanteRepository()
        {
            Session = (ISession)HttpContext.Current.Items["NHibernateSession"];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NHiberanteRepository&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        public NHiberanteRepository(ISession session)
        {
            Session = session;
        }

        /// <summary>
        /// Saves the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public virtual void Save(T item)
        {
            Session.SaveOrUpdate(item);
        }

        /// <summary>
        /// Deletes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public virtual void Delete(T item)
        {
            Session.Delete(item);
        }

        /// <summary>
        /// Refreshes the specified item.
        /// </summary>
        public virtual void Refresh(T item)
        {
            Session.Refresh(item);
        }

        /// <summary>
        /// Gets the by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public virtual T GetById(int id)
        {
            return Session.Get<T>(id);
        }

        /// <summary>
        /// Gets all entities.
        /// </summary>
        /// <returns></returns>
        public virtual List<T> GetAll()
        {
            return Session.CreateCriteria<T>().List<T>().ToList() ?? new List<T>();
        }

        /// <summary>
        /// Gets the one.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public T GetOne(ISingleEntityQuery2<T> query)
        {
            T result = default(T);
            result = query.Execute(Session);
            return result;
        }

        /// <summary>
        /// Gets the many.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public List<T> GetList(IMultipleEntityQuery<T> query)
        {
            List<T> result = null;

            result = query.Execute(Session);

            return result ?? new List<T>();
        }

        private static ICriteria AddCriterions(ICriteria criteria, ICriterion[] criterions)
        {
            if (criterions != null)
            {
                for (int index = 0; index < criterions.Length; index++)
                {
                    criteria = criteria.Add(criterions[index]);
                }
            }

            return criteria;
        }
    }
}
