/*
 * Queries User entities for login, listing, filtering and organisational roles. Most methods use
 * NHibernate Criteria and join in delegates and organisational units. Several match users either
 * through their own department, division and subdivision columns or through their
 * AdministratorAssignments collection. GetAliasesForFacultyAdministrator instead runs native SQL
 * that pairs an administrator's assignments with chair and chief users in the same department,
 * division and subdivision.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class UserRepository : NHiberanteRepository<User>
    {
        public UserRepository() { }
        public UserRepository(ISession session) : base(session) { }

        /// <summary>
        /// Matches the login exactly and loads both delegates plus department, division and
        /// subdivision in one query. Null when the login is unknown.
        /// </summary>
        public User GetByLogin(string login)
        {
            return Session.CreateCriteria<User>()
                .Add(Restrictions.Eq("Login", login))
                .SetFetchMode("PrimaryDelegate", FetchMode.Join)
                .SetFetchMode("SecondaryDelegate", FetchMode.Join)
                .SetFetchMode("Department", FetchMode.Join)
                .SetFetchMode("Division", FetchMode.Join)
                .SetFetchMode("Subdivision", FetchMode.Join)
                .UniqueResult<User>();
        }

        /// <summary>
        /// Sorted by LastName ascending, with department, primary division and both delegates
        /// joined in.
        /// </summary>
        public override List<User> GetAll()
        {
            return Session.CreateCriteria<User>()
                .AddOrder(new Order("LastName", true))
                .SetFetchMode("Department", FetchMode.Join)
                .SetFetchMode("PrimaryDivision", FetchMode.Join)
                 .SetFetchMode("PrimaryDelegate", FetchMode.Join)
                .SetFetchMode("SecondaryDelegate", FetchMode.Join)
                .List<User>().ToList();
        }

        /// <summary>
        /// Each non-null argument adds one condition, and the conditions are ANDed. A condition
        /// holds when either the user's own column or an AdministratorAssignment row matches. The
        /// left outer join keeps users with no assignments, whose aa columns are null. For example,
        /// departmentId 4 alone returns users in department 4 plus users holding an assignment
        /// there. A user with several assignments appears once per joined row until
        /// DistinctRootEntity collapses them.
        /// </summary>
        public List<User> GetAll(int? departmentId, int? divisionId, int? subdivisionId, string name)
        {
            var criteria = Session.CreateCriteria<User>()
                .CreateAlias("AdministratorAssignments", "aa", NHibernate.SqlCommand.JoinType.LeftOuterJoin);

            if (departmentId.HasValue)
                criteria.Add(Restrictions.Or(
                    Restrictions.Eq("Department.Id", departmentId),
                    Restrictions.Eq("aa.Department.Id", departmentId)));

            if (divisionId.HasValue)
                criteria.Add(Restrictions.Or(
                    Restrictions.Or(
                        Restrictions.Eq("PrimaryDivision.Id", divisionId),
                        Restrictions.Eq("SecondaryDivision.Id", divisionId)),
                    Restrictions.Eq("aa.Division.Id", divisionId)));

            if (subdivisionId.HasValue)
                criteria.Add(Restrictions.Or(
                    Restrictions.Or(
                        Restrictions.Eq("PrimarySubdivision.Id", subdivisionId),
                        Restrictions.Eq("SecondarySubdivision.Id", subdivisionId)),
                    Restrictions.Eq("aa.Subdivision.Id", subdivisionId)));

            // Prefix match on LastName: "Sm" becomes LIKE 'Sm%'. A null or empty name adds no
            // condition.
            if (!string.IsNullOrEmpty(name))
                criteria.Add(Restrictions.Like("LastName", name + "%"));

            return criteria.AddOrder(new Order("LastName", true))
                .SetFetchMode("Department", FetchMode.Join)
                .SetFetchMode("PrimaryDivision", FetchMode.Join)
                .SetFetchMode("PrimaryDelegate", FetchMode.Join)
                .SetFetchMode("SecondaryDelegate", FetchMode.Join)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<User>().ToList();
        }



        /// <summary>
        /// Compares the UserType text exactly with "Department Chair". Null when the department has
        /// no such user, and UniqueResult throws if it has more than one.
        /// </summary>
        public User GetDepartmentChair(int departmentId)
        {
            return Session.CreateCriteria<User>()
                .Add(Restrictions.And(
                    Restrictions.Eq("Department.Id", departmentId),
                    Restrictions.Eq("UserType", "Department Chair")))
                 .SetFetchMode("PrimaryDelegate", FetchMode.Join)
                 .SetFetchMode("SecondaryDelegate", FetchMode.Join)
                .UniqueResult<User>();
        }

        /// <summary>
        /// Only the user's own Department column is checked; administrator assignments are not.
        /// </summary>
        public List<User> GetUsersInDepartment(int departmentId)
        {
            return Session.CreateCriteria<User>()
                .Add(Restrictions.Eq("Department.Id", departmentId))
                 .SetFetchMode("PrimaryDelegate", FetchMode.Join)
                 .SetFetchMode("SecondaryDelegate", FetchMode.Join)
                .List<User>().ToList();
        }

        /// <summary>
        /// The alias is an inner join, so only users with an assignment in this division are
        /// returned. There is no distinct transform, so a user with two such assignments appears
        /// twice.
        /// </summary>
        public List<User> GetFacultyAdministratorsForDivision(int divisionId)
        {
            return Session.CreateCriteria<User>()
                .CreateAlias("AdministratorAssignments", "aa")
                .Add(Restrictions.Eq("aa.Division.Id", divisionId))
                .List<User>().ToList();
        }

        /// <summary>
        /// Works like the division lookup, keyed on the assignment's subdivision.
        /// </summary>
        public List<User> GetFacultyAdministratorsForSubdivision(int subdivisionId)
        {
            return Session.CreateCriteria<User>()
                .CreateAlias("AdministratorAssignments", "aa")
                .Add(Restrictions.Eq("aa.Subdivision.Id", subdivisionId))
                .List<User>().ToList();
        }

        /// <summary>
        /// Returns chair and chief users whose department, primary division and primary subdivision
        /// equal those of one of this user's administrator assignments. DISTINCT drops repeats when
        /// several assignments match the same user. AddEntity maps the u.* columns onto User, so
        /// those column names must fit the User mapping.
        /// </summary>
        public List<User> GetAliasesForFacultyAdministrator(int userId)
        {
            List<User> users = null;
            var sql = new System.Text.StringBuilder();
            sql.Append("SELECT DISTINCT ");
            sql.Append("    u.* ");
            sql.Append("FROM ");
            sql.Append("    [priraria].AdministratorAssignments aa ");
            sql.Append("    INNER JOIN [priraria].Users u ON aa.DepartmentId = u.DepartmentId ");
            // ISNULL(...,0) on both sides makes two NULLs compare equal. An assignment with no
            // division then matches users whose PrimaryDivisionId is also NULL, which a plain =
            // would never match.
            sql.Append("        AND ISNULL(aa.DivisionId, 0) = ISNULL(u.PrimaryDivisionId, 0) ");
            sql.Append("        AND ISNULL(aa.SubdivisionId, 0) = ISNULL(u.PrimarySubdivisionId, 0) ");
            sql.Append("WHERE ");
            sql.Append("    aa.UserId = :userId ");
            sql.Append("    AND (u.UserType = 'Department Chair' ");
            sql.Append("        OR u.UserType = 'Division Chief' ");
            sql.Append("        OR u.UserType = 'Subdivision Chief') ");

            users = Session.CreateSQLQuery(sql.ToString())
                .AddEntity("user", typeof(User))
                .SetParameter("userId", userId)
                .List<User>().ToList();

            return users ?? new List<User>();
        }
    }
}
