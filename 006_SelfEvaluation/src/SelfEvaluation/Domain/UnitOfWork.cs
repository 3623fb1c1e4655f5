/*
 * Ties one NHibernate transaction to the current HTTP request through HttpContext.Current.Items.
 * Start builds the instance, which takes the session already stored under "NHibernateSession" and
 * begins a transaction on it, then records itself in the request slot. Commit commits that
 * transaction. Disposing rolls back anything still uncommitted and clears the slot so another unit
 * can start. Callers wrap Start in a using block and call Commit before the block ends.
 */
using System;
using System.Web;
using NHibernate;

namespace SelfEvaluation.Domain
{
    public class UnitOfWork : IDisposable
    {
        private static UnitOfWork currentUnitOfWork
        {
            // Outside a request there is no context, so this returns null; the setter has no such
            // guard.
            get { return HttpContext.Current == null ? null : (UnitOfWork)HttpContext.Current.Items["UnitOfWork"]; }
            set { HttpContext.Current.Items["UnitOfWork"] = value; }
        }

        /// <summary>
        /// Current UnitOfWork
        /// </summary>
        public static UnitOfWork Current
        {
            get
            {
                return currentUnitOfWork;
            }
        }

        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>The session.</value>
        public ISession Session
        {
            get
            {
                return session;
            }
        }

        /// <summary>
        /// Initializes a new instance of the UnitOfWork class.
        /// </summary>
        private UnitOfWork()
        {
            // The session must already be in Items; if it is absent, the cast yields null and
            // BeginTransaction throws a NullReferenceException.
            session = (ISession)HttpContext.Current.Items["NHibernateSession"];
            transaction = session.BeginTransaction();
        }

        /// <summary>
        /// Starts this UnitOfWork
        /// </summary>
        public static UnitOfWork Start()
        {
            // Only one unit of work per request at a time; a nested Start throws until the earlier
            // one is disposed.
            if (currentUnitOfWork != null)
            {
                throw new InvalidOperationException("You cannot start more than one unit of work at the same time.");
            }

            currentUnitOfWork = new UnitOfWork();
            return currentUnitOfWork;
        }

        /// <summary>
        /// Commits this UnitOfWork
        /// </summary>
        public void Commit()
        {
            // Throws if the transaction is no longer active, for example after an earlier commit
            // or rollback.
            if (!transaction.IsActive)
                throw new InvalidOperationException("No active transaction");

            transaction.Commit();
        }


        /// <summary>
        /// "Rollsback" all changes made to all objects in this UnitOfWork
        /// </summary>
        public void Rollback()
        {
            if (transaction.IsActive)
                transaction.Rollback();
        }

        void IDisposable.Dispose()
        {
            if (transaction.IsActive)
                transaction.Rollback();

            transaction.Dispose();
            transaction = null;
            // Clearing the slot lets a later Start succeed in the same request.
            currentUnitOfWork = null;
        }

        private ISession session;
        private ITransaction transaction;
    }
}
