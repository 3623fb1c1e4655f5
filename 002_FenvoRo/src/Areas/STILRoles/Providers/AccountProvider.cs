/*
 * Keeps a shared in-memory cache of STIL role assignments, built from a join of
 * STILInstitutionRoles, SLI and UNICAccountSettings and grouped first by person, then by
 * institution. Every read or write method first makes sure the cache is loaded. Write methods
 * change STILInstitutionRoles through a "UMS Web" connection and then apply the same change to the
 * cached objects, so no reload is needed. A semaphore lets only one load query run at a time.
 * SetExcludeFromInstitution falls back to a forced reload when the cache has no matching entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using FenvoRo.Searches;
using FenvoRo.Models.STIL;

namespace FenvoRo.Areas.STILRoles.Providers
{
	public class AccountProvider
	{
		/// <summary>
		/// A SemaphoreSlim with count 1 acts as a mutex that, unlike lock, may be held across an
		/// await.
		/// </summary>
		private static readonly SemaphoreSlim PersonsAsyncLock = new SemaphoreSlim(1);
		/// <summary>
		/// Null means not loaded yet. Callers receive this same list and the same account objects
		/// that later write methods mutate.
		/// </summary>
		public static List<STILAccount> STILAccounts;

		/// <summary>
		/// Loads the cache once. ForceUpdate drops the current list so that the null check below
		/// triggers a fresh query.
		/// </summary>
		public static async Task LoadPersons(bool ForceUpdate = false)
		{
    		if (ForceUpdate)
    		{
    			// Clearing before nulling also empties the list for any caller still holding the
    			// reference returned earlier by GetAllAccounts.
    			STILAccounts?.Clear();
    			STILAccounts = null;
    		}

    		// Fast path that avoids waiting on the semaphore when the cache is already filled.
    		if (STILAccounts != null)
    			return;

			await PersonsAsyncLock.WaitAsync();
			try
			{
				// Second check inside the lock: another caller may have finished loading while
				// this one waited, so the query is skipped.
				if (STILAccounts != null)
					return;

				//Abfrage nach den Garvobex-Accounts
				UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

				// The list is built locally and assigned only at the end, so other callers see
				// null rather than a half-filled cache.
				List<STILAccount> LocalSTILAccounts = new List<STILAccount>();
				using (var TempDataset = new DataSet())
				{
					// Returns one row per role assignment. UserName comes from the employee or
					// student ID column, chosen by UserType, and is '' for any other type. The
					// ordering by SLI.ID and then UNICAccountSettings_ID is what the loop below
					// relies on, because it starts a new account or institution only when the ID
					// changes.
					var SQLStr = $@"
Select DISTINCT UNICAccountSettings.InstitutionNumber
, SLI.ID As SLI_ID, SLI.GivenName, SLI.SurName
, IsNull((Select Case 
	When STILInstitutionRoles.UserType = 0 Then SLI.SLI_ID_Employee
	When STILInstitutionRoles.UserType = 1 Then SLI.SLI_ID_Student
   End), '') as UserName
, STILInstitutionRoles.UNICAccountSettings_ID, STILInstitutionRoles.Role, STILInstitutionRoles.UserType
, STILInstitutionRoles.ExcludeFromInstitution
From STILInstitutionRoles
Join SLI On SLI.ID = STILInstitutionRoles.SLI_ID
Join UNICAccountSettings On UNICAccountSettings.ID = STILInstitutionRoles.UNICAccountSettings_ID
Order By SLI.ID, STILInstitutionRoles.UNICAccountSettings_ID
";
					// The adapter, command and connection are disposed in reverse order once Fill
					// completes.
					using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
						using (SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
							using (SqlDataAdapter SQLAdptr = new SqlDataAdapter(SQLCmd))
								SQLAdptr.Fill(TempDataset);

					if (TempDataset.Tables.Count > 0)
					{
						STILAccount LocalSTILAccount = null;
						int CurrentSLI_ID = 0;
						// Reset to -1 for each new person, so that person's first row always opens
						// an institution entry.
						int CurrentUNICAccountSettings_ID = -1;
						foreach (DataRow Row in TempDataset.Tables[0].Rows)
						{
							// Example rows (SLI 5, inst 2, role 1), (5, 2, 3), (5, 7, 1), (8, 2,
							// 4) yield account 5 with institution 2 holding [1,3] and institution
							// 7 holding [1], then account 8 with institution 2 holding [4].
							if (CurrentSLI_ID != (int)Row[nameof(STILAccount.SLI_ID)])
							{
								LocalSTILAccount = new STILAccount() 
									{
										FirstName = Convert.ToString(Row["GivenName"]),
										LastName = Convert.ToString(Row["SurName"]),
										UserName = Convert.ToString(Row[nameof(STILAccount.UserName)]),
										SLI_ID = Convert.ToInt32(Row[nameof(STILAccount.SLI_ID)]),
										UserType = (UserTypes)Convert.ToInt32(Row[nameof(STILAccount.UserType)])
									};
									
								LocalSTILAccounts.Add(LocalSTILAccount);

								CurrentSLI_ID = Convert.ToInt32(Row[nameof(STILAccount.SLI_ID)]);
								// Without this reset, a new person whose first institution ID
								// equals the previous person's last one would get no institution
								// entry.
								CurrentUNICAccountSettings_ID = -1;
							}

							if (CurrentUNICAccountSettings_ID != (int)Row[nameof(STILInstitution.UNICAccountSettings_ID)])
							{
								var LocalInstitution = new STILInstitution
								{
									InstitutionNumber = Convert.ToString(Row[nameof(STILInstitution.InstitutionNumber)]),
									UNICAccountSettings_ID = Convert.ToInt32(Row[nameof(STILInstitution.UNICAccountSettings_ID)]),
									ExcludeFromInstitution = Convert.ToBoolean(Row[nameof(STILInstitution.ExcludeFromInstitution)])
								};
								// Appends to the account opened for the current SLI_ID. Because
								// the rows are sorted, it is always the last account added.
								LocalSTILAccount.STILinstitution.Add(LocalInstitution);
								CurrentUNICAccountSettings_ID = LocalInstitution.UNICAccountSettings_ID;
							}

							// Rows marked excluded add no role, so an excluded institution stays
							// in the list with an empty Roles list.
							if (!(bool)Row[nameof(STILInstitution.ExcludeFromInstitution)])
								LocalSTILAccount.STILinstitution
								.Find(x => x.UNICAccountSettings_ID == (int)Row[nameof(STILInstitution.UNICAccountSettings_ID)])
								.Roles.Add((int)Row["Role"]);
						}
					}
				}

				STILAccounts = LocalSTILAccounts;
			}
			finally
			{
				// Released in finally, so a failed query or the early return above cannot leave
				// the semaphore held.
				PersonsAsyncLock.Release();
			}
		}

		/// <summary>
		/// Returns the cached list itself, so a caller that changes it changes the cache.
		/// </summary>
		public static async Task<List<STILAccount>> GetAllAccounts()
		{
			if (STILAccounts == null)
				await LoadPersons();

			return STILAccounts;
		}

		/// <summary>
		/// Keeps accounts that have any institution entry with this ID, excluded ones included. The
		/// result is a new list that holds the same account objects.
		/// </summary>
		public static async Task<List<STILAccount>> GetAllAccounts(int UNICAccountSettings_ID)
		{

			if (STILAccounts == null)
				await LoadPersons();

			return STILAccounts
			.Where(x => x.STILinstitution.FindIndex(y => y.UNICAccountSettings_ID == UNICAccountSettings_ID) >= 0)
			.ToList();
		}

		/// <summary>
		/// Returns null when no cached account has this SLI_ID.
		/// </summary>
		public static async Task<STILAccount> GetAccount(int SLI_ID)
		{
			if (STILAccounts == null)
				await LoadPersons();

			return STILAccounts.Find(x => x.SLI_ID == SLI_ID);
		}

		/// <summary>
		/// Deletes every row for the person at one institution, role rows and exclude marker alike.
		/// It then removes that institution from the cache and drops the account once it has no
		/// institutions left.
		/// </summary>
		public static async Task DeletePerson(int SLI_ID, int UNICAccountSettings_ID)
		{
			if (STILAccounts == null)
				await LoadPersons();

			UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

			string SQLStr = $@"
Delete STILInstitutionRoles
Where
UNICAccountSettings_ID = @UNICAccountSettings_ID
And SLI_ID = @SLI_ID
";
			using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
			using (SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
			{
				SQLCmd.Parameters.AddWithValue("SLI_ID", SLI_ID);
				SQLCmd.Parameters.AddWithValue("UNICAccountSettings_ID", UNICAccountSettings_ID);
				await SQLCmd.ExecuteNonQueryAsync();
			}

			STILAccounts.Find(x => x.SLI_ID == SLI_ID)?
				.STILinstitution.RemoveAll(y => y.UNICAccountSettings_ID == UNICAccountSettings_ID);
			STILAccounts.RemoveAll(x =>
				x.SLI_ID == SLI_ID &&
				x.STILinstitution.Count == 0
			);
		}

		public static async Task DeleteRoleFromPerson(int SLI_ID, int UNICAccountSettings_ID, List<int> roles)
		{
			if (STILAccounts == null)
				await LoadPersons();

			UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

			string SQLStr = $@"
Delete STILInstitutionRoles
Where
UNICAccountSettings_ID = @UNICAccountSettings_ID
And SLI_ID = @SLI_ID
And Role In (Select ID From @Roles)
";
			using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			using (SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
			{
				SQLCmd.Parameters.AddWithValue("SLI_ID", SLI_ID);
				SQLCmd.Parameters.AddWithValue("UNICAccountSettings_ID", UNICAccountSettings_ID);
				SQLCmd.Parameters.Add(SQL.ConvertToSQLParameter(roles, "Roles"));
				await SQLCmd.ExecuteNonQueryAsync();
			}

			STILAccounts
			.Find(x => x.SLI_ID == SLI_ID)
			.STILinstitution.Find(y => y.UNICAccountSettings_ID == UNICAccountSettings_ID)
			.Roles.RemoveAll(x => roles.Contains(x));

			// Once the institution has no roles left, its entry is removed. The account itself
			// stays cached even with zero institutions, unlike in DeletePerson.
			if (STILAccounts.Find(x => x.SLI_ID == SLI_ID)
			.STILinstitution.Find(y => y.UNICAccountSettings_ID == UNICAccountSettings_ID)
			.Roles.Count == 0)
			{
				STILAccounts
				.Find(x => x.SLI_ID == SLI_ID)
				.STILinstitution.RemoveAll(y => y.UNICAccountSettings_ID == UNICAccountSettings_ID);
			}
		}

		/// <summary>
		/// INSERT ... SELECT writes one non-excluded row per entry in roles, so an empty list
		/// inserts nothing.
		/// </summary>
		public static async Task AddRoleToPerson(int SLI_ID, int UNICAccountSettings_ID, List<int> roles, UserTypes UserType)
		{
			if (STILAccounts == null)
				await LoadPersons();

			UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

			string SQLStr = $@"
Insert Into STILInstitutionRoles (UNICAccountSettings_ID, SLI_ID, Role, UserType, ExcludeFromInstitution)
Select @UNICAccountSettings_ID, @SLI_ID, Roles.ID, @UserType, 0 As ExcludeFromInstitution
From (Select ID From @Roles) As Roles
";

			using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
			using (SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
			{
				SQLCmd.Parameters.AddWithValue("SLI_ID", SLI_ID);
				SQLCmd.Parameters.AddWithValue("UNICAccountSettings_ID", UNICAccountSettings_ID);
				SQLCmd.Parameters.AddWithValue("UserType", UserType);
				SQLCmd.Parameters.Add(SQL.ConvertToSQLParameter(roles, "Roles"));
				await SQLCmd.ExecuteNonQueryAsync();
			}

			//Add to local list STILAccounts
			bool Exists = false;
			// Exists records whether the account is already cached, so it is added to STILAccounts
			// at most once, further below.
			STILAccount currentSTILAccount = STILAccounts.Find(x => x.SLI_ID == SLI_ID);
			STILInstitution CurrentInstitution = null;

			if (currentSTILAccount != null)
			{
				Exists = true;
				CurrentInstitution = currentSTILAccount.STILinstitution
				.Find(y => y.UNICAccountSettings_ID == UNICAccountSettings_ID);
			}
			else
			{
				Student student = null;
				Employee employee = null;
				// Person details for an uncached account come from the search service, picking the
				// employee or student lookup by UserType.
				if (UserType == UserTypes.Employee)
					employee = await Global_asax.Search.GetEmployee(SLI_ID);
				else
					student = await Global_asax.Search.GetStudent(SLI_ID);

				// If neither lookup returns a person, this blank account, with default field
				// values, is the one kept.
				currentSTILAccount = new STILAccount();
				if (student != null)
					currentSTILAccount = new STILAccount()
					{
						FirstName = student.GivenName,
						LastName = student.Surname,
						UserName = student.Username,
						SLI_ID = student.SLI_ID,
						UserType = student.UserType
					};

				if (employee != null)
					currentSTILAccount = new STILAccount()
					{
						FirstName = employee.GivenName,
						LastName = employee.Surname,
						UserName = employee.Username,
						SLI_ID = employee.SLI_ID,
						UserType = employee.UserType
					};

				// Accounts built here start with no institutions, so a fresh list is assigned
				// before one is added.
				currentSTILAccount.STILinstitution = new List<STILInstitution>();

			}

			if (CurrentInstitution != null)
				CurrentInstitution.Roles.AddRange(roles);
			else
			{
				// The institution number is taken from the session's STIL_Groups entry that has
				// the same UNICAccountSettings_ID.
				var stilGroup = UserVariablesObject.STIL_Groups.Find(x => x.UNICAccountSettings_ID == UNICAccountSettings_ID);
				// Roles holds the caller's list instance, so later changes the caller makes to
				// that list also appear in the cache.
				CurrentInstitution = new STILInstitution
				{
					InstitutionNumber = stilGroup.InstitutionNumber,
					UNICAccountSettings_ID = stilGroup.UNICAccountSettings_ID,
					Roles = roles
				};

				currentSTILAccount.STILinstitution.Add(CurrentInstitution);

				// An existing account that gains a new institution is already in STILAccounts and
				// must not be added a second time.
				if (!Exists)
					STILAccounts.Add(currentSTILAccount);
			}
		}

		/// <summary>
		/// One command runs two statements. The first removes all of the person's rows at the
		/// institution, and the second inserts a single marker row with Role 0 and
		/// ExcludeFromInstitution 1.
		/// </summary>
		public static async Task SetExcludeFromInstitution(int SLI_ID, int UNICAccountSettings_ID, UserTypes userType)
		{
			if (STILAccounts == null)
				await LoadPersons();

			UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];
			string SQLStr = $@"
Delete STILInstitutionRoles
Where
UNICAccountSettings_ID = @UNICAccountSettings_ID
And SLI_ID = @SLI_ID

Insert Into STILInstitutionRoles(UNICAccountSettings_ID, SLI_ID, Role, UserType, ExcludeFromInstitution)
Values (@UNICAccountSettings_ID, @SLI_ID, 0, @UserType, 1)
";

			using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			using (SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
			{
				SQLCmd.Parameters.AddWithValue("SLI_ID", SLI_ID);
				SQLCmd.Parameters.AddWithValue("UNICAccountSettings_ID", UNICAccountSettings_ID);
				SQLCmd.Parameters.AddWithValue("UserType", (int)userType);
				await SQLCmd.ExecuteNonQueryAsync();
			}

			var currentInst = STILAccounts.Find(x => x.SLI_ID == SLI_ID)?.STILinstitution
			.Find(y => y.UNICAccountSettings_ID == UNICAccountSettings_ID);

			// Mirrors the marker row in the cache. When no cached entry exists, a forced reload
			// rebuilds it from the table, as an excluded institution with no roles.
			if (currentInst != null)
			{
				currentInst.Roles.Clear();
				currentInst.ExcludeFromInstitution = true;
			}
			else
				await LoadPersons(true);
		}
		
		/// <summary>
		/// Acts only when the cache shows an excluded entry for this person and institution, and
		/// deletes just the marker row.
		/// </summary>
		public static async Task RemoveExcludeFromInstitution(int SLI_ID, int UNICAccountSettings_ID)
		{
			if (STILAccounts == null)
				await LoadPersons();

			UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];

			//Es gibt die Möglichkeit, dass ein User mit garvobexAccess zu der Institution eingeladen wird. In diesem Fall gibt es die automatische Anlage von Exclude, aber auch Standard-Groups.
			//Damit diese Rollen später auch wieder vergeben werden können, muss vorher das Exclude entfernt werden.

			STILInstitution institution = STILAccounts.Find(x => x.SLI_ID == SLI_ID)?.STILinstitution
			.Find(y => y.UNICAccountSettings_ID == UNICAccountSettings_ID && y.ExcludeFromInstitution == true);

			if (institution != null)
			{
				string SQLStr = $@"
Delete STILInstitutionRoles
Where
UNICAccountSettings_ID = @UNICAccountSettings_ID
And SLI_ID = @SLI_ID
And ExcludeFromInstitution = 1
";

				using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
				using (SqlCommand SQLCmd = new SqlCommand(SQLStr, LocalSQLDBConnection))
				{
					SQLCmd.Parameters.AddWithValue("SLI_ID", SLI_ID);
					SQLCmd.Parameters.AddWithValue("UNICAccountSettings_ID", UNICAccountSettings_ID);
					await SQLCmd.ExecuteNonQueryAsync();
				}

				// The entry stays cached with an empty Roles list, so a later AddRoleToPerson adds
				// roles to it instead of creating a new institution entry.
				institution.ExcludeFromInstitution = false;
			}
		}
	}
}
