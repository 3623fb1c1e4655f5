/*
 * Generic data access for entities. Every method opens its own SelfEvalDb connection, binds a new
 * SqlCommand to it, and hands the SQL work to a query object or to the entity itself. Reads go
 * through single, list or paged query objects. Writes call the entity's own Save or Delete with
 * the command. Each call uses a separate connection that closes on return, so nothing here groups
 * several calls into one transaction, and query objects must finish reading their results before
 * they return.
 */
using System.Collections.Generic;
using System.Configuration;
using Microsoft.Data.SqlClient;
using SelfEvaluation.Domain.Queries;

namespace SelfEvaluation.Domain
{
    public class EntityRepository<T> where T : IEntity
    {
        public T GetOne(ISingleEntityQuery<T> query)
        {
            T result = default(T);
            {
                using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString))
                {
                    sqlConnection.Open();

                    using (SqlCommand sqlCommand = new SqlCommand())
                    {
                        sqlCommand.Connection = sqlConnection;
                        // Whatever the query returns, including null or a default value, goes
                        // straight back to the caller.
                        result = query.Execute(sqlCommand);
                    }
                }
            }
            return result;
        }
        
        public List<T> GetList(IEntityListQuery<T> query)
        {
            List<T> result = new List<T>();

            using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString))
            {
                sqlConnection.Open();

                using (SqlCommand sqlCommand = new SqlCommand())
                {
                    sqlCommand.Connection = sqlConnection;
                    // The query's own list replaces the empty list created above, so a null from
                    // the query reaches the caller as null.
                    result = query.Execute(sqlCommand);
                }
            }

            return result;
        }

        public PagedList<T> GetPagedList(IPagedEntityListQuery<T> query, int startRow, int pageSize, string sortColumn)
        {
            PagedList<T> result = new PagedList<T>();

            using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString))
            {
                sqlConnection.Open();

                using (SqlCommand sqlCommand = new SqlCommand())
                {
                    sqlCommand.Connection = sqlConnection;
                    // Paging and sorting arguments are passed on as given. The query is left to
                    // check their ranges and whether the sort column is valid.
                    result = query.Execute(sqlCommand, startRow, pageSize, sortColumn);
                }
            }

            return result;
        }

        public void Save(T entity)
        {
            using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString))
            {
                sqlConnection.Open();

                using (SqlCommand sqlCommand = new SqlCommand())
                {
                    sqlCommand.Connection = sqlConnection;
                    // The entity writes itself using the supplied command, and the connection
                    // closes as soon as Save returns.
                    entity.Save(sqlCommand);
                }
            }
        }

        public void Delete(T entity)
        {
            using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString))
            {
                sqlConnection.Open();

                using (SqlCommand sqlCommand = new SqlCommand())
                {
                    sqlCommand.Connection = sqlConnection;
                    entity.Delete(sqlCommand);
                }
            }
        }
    }
}
