/*
 * Reads and writes access groups and the links that attach employees, custom groups, activities
 * and configuration templates to a group, each stored as a row in its own table. Every method
 * opens its own connection through Global_asax.userManagement with the "UMS Web" key, runs one
 * parameterised statement and disposes everything before returning, so no state is shared between
 * calls. The read methods fill a disconnected DataSet and copy its first table into plain objects.
 * The link-listing methods return the link row's own ID, which is what the matching
 * DeleteAssigned... method expects, not the id of the linked item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Microsoft.Data.SqlClient;

namespace FenvoRo.Areas.WebRights.Providers
{
    /// <summary>
    /// Stateless data-access class: every member is static and works on the database only.
    /// </summary>
    public class WebRightsAccessGroupsProvider
    {
        /// <summary>
        /// Returns one AccessGroup per row of UMSWebRightsAccessGroups, in the order the server
        /// returns them; an empty table gives an empty list, not null.
        /// </summary>
        public static List<AccessGroup> GetAllAccessGroups() 
        {
			List<AccessGroup> AccessGroups = new List<AccessGroup>();

			using (DataSet AccessGroupsDataSet = new DataSet())
			{
				using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
				{
                    string SQLSentence = @"SELECT * FROM UMSWebRightsAccessGroups";
					using (SqlCommand GetAccessGroupsCommand = new SqlCommand(SQLSentence, DBConnection))
					{
						using (SqlDataAdapter DataAdapterAccessGroups = new SqlDataAdapter(GetAccessGroupsCommand))
						{
							DataAdapterAccessGroups.Fill(AccessGroupsDataSet);
						}
					}
				}

                // The connection is already disposed here; this works because the DataSet holds a
                // disconnected copy of the rows.
                foreach (DataRow AccessGroupRow in AccessGroupsDataSet.Tables[0].Rows)
                {                    
                    // The (int) cast requires the Id column to come back as a SQL int; a NULL
                    // Description becomes an empty string through DBNull.ToString().
                    AccessGroup AccessGroup = new AccessGroup
					{
						Id = (int)AccessGroupRow["Id"],
						Name = AccessGroupRow["Name"].ToString(),
						Description = AccessGroupRow["Description"].ToString()
					};

					AccessGroups.Add(AccessGroup);
                }
			}

            return AccessGroups;
		}

        /// <summary>
        /// COUNT always yields exactly one row, so an empty table returns 0 rather than failing on
        /// Rows[0].
        /// </summary>
        public static int GetAccessGroupCount()
        {   					
			using (DataSet AccessGroupsDataSet = new DataSet())
			{
				using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
				{
                    string SQLSentence = @"SELECT COUNT(ID) as count FROM UMSWebRightsAccessGroups";
					using (SqlCommand GetAccessGroupsCommand = new SqlCommand(SQLSentence, DBConnection))
					{
						using (SqlDataAdapter DataAdapterAccessGroups = new SqlDataAdapter(GetAccessGroupsCommand))
						{
							DataAdapterAccessGroups.Fill(AccessGroupsDataSet);
						}
					}
				}

				// COUNT returns a SQL int, which is why the direct (int) unbox works here.
				return (int)AccessGroupsDataSet.Tables[0].Rows[0]["count"];
			}
		}

        /// <summary>
        /// Returns the group with the given id; only the three scalar properties are set, the four
        /// lists stay null.
        /// </summary>
        public static AccessGroup GetAccessGroup(int id)
        {   					
			using (DataSet AccessGroupsDataSet = new DataSet())
			{
				using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
				{
                    string SQLSentence = @"SELECT * FROM UMSWebRightsAccessGroups Where Id = @Id";
					using (SqlCommand GetAccessGroupsCommand = new SqlCommand(SQLSentence, DBConnection))
					{
                        GetAccessGroupsCommand.Parameters.AddWithValue("Id", id);
						using (SqlDataAdapter DataAdapterAccessGroups = new SqlDataAdapter(GetAccessGroupsCommand))
						{
							DataAdapterAccessGroups.Fill(AccessGroupsDataSet);
						}
					}
				}


				// If no row matches the id, Rows[0] throws IndexOutOfRangeException instead of
				// returning null, so callers must pass an existing id.
				return new AccessGroup
				{
					Id = (int)AccessGroupsDataSet.Tables[0].Rows[0]["Id"],
					Name = AccessGroupsDataSet.Tables[0].Rows[0]["Name"].ToString(),
					Description = AccessGroupsDataSet.Tables[0].Rows[0]["Description"].ToString()
				};        
			}
		}

        /// <summary>
        /// Inserts a new group; the Id is left to the database, and nothing is returned, so a
        /// caller needing the new id must read it back, e.g. through GetAllAccessGroups.
        /// </summary>
        public static void CreateAccessGroup(string name, string description)
        {
			string SQLSentence = @"INSERT INTO UMSWebRightsAccessGroups (Name, Description) Values (@name, @description)";
			using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				using (SqlCommand AssignEmployeeCommand = new SqlCommand(SQLSentence, DBConnection))
				{
                    AssignEmployeeCommand.Parameters.AddWithValue("name", name);
                    AssignEmployeeCommand.Parameters.AddWithValue("Description", description);
                    AssignEmployeeCommand.ExecuteNonQuery();
				}
			}
		}

        /// <summary>
        /// Removes only the group row itself; this statement does not touch the rows in
        /// UMSWebRightsUsers, UMSWebRightsActivities or the other link tables that carry this
        /// group's id. An unknown id deletes nothing and raises no error.
        /// </summary>
        public static void DeleteAccessGroup(int id)
        {
            string SQLSentence = @"Delete from UMSWebRightsAccessGroups Where Id = @Id";
            using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand AssignEmployeeCommand = new SqlCommand(SQLSentence, DBConnection))
                {
                    AssignEmployeeCommand.Parameters.AddWithValue("Id", id);
                    AssignEmployeeCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Overwrites both Name and Description; a missing id affects zero rows silently because
        /// the ExecuteNonQuery result is ignored.
        /// </summary>
        public static void UpdateAccessGroup(int id, string name, string description)
        {
            string SQLSentence = @"Update UMSWebRightsAccessGroups Set Name = @Name, Description = @Description Where Id = @Id";
            using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand AssignEmployeeCommand = new SqlCommand(SQLSentence, DBConnection))
                {
                    AssignEmployeeCommand.Parameters.AddWithValue("Id", id);
                    AssignEmployeeCommand.Parameters.AddWithValue("Name", name);
                    AssignEmployeeCommand.Parameters.AddWithValue("Description", description);
                    AssignEmployeeCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Links one employee to group Id, stored either by UserName and Domain or by the SLI_ID
        /// number, never both in one row.
        /// </summary>
        public static void AssignEmployees(int Id, string SLI_ID, string Username, string Domain)
        {
            string SQLSentence;

            // The user-name form is chosen when Username and Domain are both non-null and either
            // Username has text or SLI_ID is blank. Examples: ("jdoe","CORP","42") stores the
            // name; (null,"CORP","42") or ("  ","CORP","7") store SLI_ID; ("","CORP","") stores an
            // empty user name because both are blank.
            if (Username != null && Domain != null && (!string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(SLI_ID)))
            {
                SQLSentence = @"
INSERT INTO UMSWebRightsUsers
(UMSWebRightsAccessGroups_ID, UserName, Domain)
VALUES
(@Id, @Username, @Domain)";
			}
            else
            {
                SQLSentence = @"
INSERT INTO UMSWebRightsUsers
(UMSWebRightsAccessGroups_ID, SLI_ID)
VALUES
(@Id, @SLI_ID)";
            }

			using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				using (SqlCommand AssignEmployeeCommand = new SqlCommand(SQLSentence, DBConnection))
				{
                    AssignEmployeeCommand.Parameters.AddWithValue("Id", Id);
                    
                    // Must stay identical to the earlier test, otherwise the parameters added
                    // would not match the placeholders in the chosen INSERT.
                    if (Username != null && Domain != null && (!string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(SLI_ID)))
                    {
                        AssignEmployeeCommand.Parameters.AddWithValue("Username", Username);
                        AssignEmployeeCommand.Parameters.AddWithValue("Domain", Domain);
                    }
                    else
                    {
                        // Convert.ToInt32 turns a null SLI_ID into 0 and throws FormatException
                        // for text such as "abc", so the number path needs SLI_ID to be null or a
                        // numeric string.
                        AssignEmployeeCommand.Parameters.AddWithValue("SLI_ID", Convert.ToInt32(SLI_ID));
                    }

                    AssignEmployeeCommand.ExecuteNonQuery();
				}
			}
		}

        /// <summary>
        /// Adds one link row between group Id and an existing custom group; calling it twice with
        /// the same pair inserts two rows unless the table forbids it.
        /// </summary>
        public static void AssignCustomGroup(int Id, int CustomGroupId)
        {
            string SQLSentence = @"
INSERT INTO UMSWebRightsCustomGroups_AccessGroups
(UMSWebRightsAccessGroups_ID, UMSWebRightsCustomGroups_ID)
VALUES
(@Id, @CustomGroupId)";
            
			using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				using (SqlCommand AssignSportActivityCommand = new SqlCommand(SQLSentence, DBConnection))
				{
                    AssignSportActivityCommand.Parameters.AddWithValue("Id", Id);
                    AssignSportActivityCommand.Parameters.AddWithValue("CustomGroupId", Convert.ToInt32(CustomGroupId));
                    AssignSportActivityCommand.ExecuteNonQuery();
				}
			}
		}

        /// <summary>
        /// Adds one link row between group Id and an activity; ActivityID is sent as a string
        /// parameter, whatever type Activity_ID has in the table.
        /// </summary>
        public static void AssignActivity(int Id, string ActivityID)
        {
            string SQLSentence = @"
INSERT INTO UMSWebRightsActivities (UMSWebRightsAccessGroups_ID, Activity_ID)
VALUES (@Id, @ActivityId)
";

			using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				using (SqlCommand AssignSportActivityCommand = new SqlCommand(SQLSentence, DBConnection))
				{
                    AssignSportActivityCommand.Parameters.AddWithValue("Id", Id);
                    AssignSportActivityCommand.Parameters.AddWithValue("ActivityId", ActivityID);
                    AssignSportActivityCommand.ExecuteNonQuery();
				}
			}
		}

        /// <summary>
        /// Lists the employees linked to group Id, one entry per UMSWebRightsUsers row; Id in each
        /// result is that row's ID, as DeleteAssignedEmployee expects.
        /// </summary>
        public static List<CustomGroupEmployee> GetAllAssignedEmployees(int Id)
        {
			List<CustomGroupEmployee> AssignedEmployees = new List<CustomGroupEmployee>();

			using (DataSet AccessGroupsDataSet = new DataSet())
			{
				using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
				{
					// The left join keeps rows stored by user name, which have no SLI match; for
					// those Fullname comes back NULL. IsNull uses SLI.SLI_ID_Employee as the
					// UserName when the row was stored by SLI_ID.
					string SQLSentence = @"
SELECT UMSWebRightsUsers.ID
, UMSWebRightsUsers.UMSWebRightsAccessGroups_ID
, UMSWebRightsUsers.SLI_ID
, IsNull(UMSWebRightsUsers.UserName
, SLI.SLI_ID_Employee) as UserName
, UMSWebRightsUsers.Domain
, SLI.GivenName + ' ' + SLI.SurName as Fullname
FROM UMSWebRightsUsers
Left Join SLI on SLI.ID = UMSWebRightsUsers.SLI_ID
WHERE UMSWebRightsAccessGroups_ID = @Id";
					using (SqlCommand GetAccessGroupsCommand = new SqlCommand(SQLSentence, DBConnection))
					{
                        GetAccessGroupsCommand.Parameters.AddWithValue("Id", Id);

						using (SqlDataAdapter DataAdapterAccessGroups = new SqlDataAdapter(GetAccessGroupsCommand))
						{
							DataAdapterAccessGroups.Fill(AccessGroupsDataSet);
						}
					}
				}

                foreach (DataRow AccessGroupRow in AccessGroupsDataSet.Tables[0].Rows)
                {                    
                    // A NULL SLI_ID becomes 0 and NULL text columns become empty strings, so a
                    // name-based row yields SLI_ID 0 and Fullname "".
                    CustomGroupEmployee Employee = new CustomGroupEmployee
					{
						Id = Convert.ToInt32(AccessGroupRow["Id"]),
						SLI_ID = AccessGroupRow["SLI_ID"] != DBNull.Value ? Convert.ToInt32(AccessGroupRow["SLI_ID"]) : 0,
                        Username = AccessGroupRow["UserName"].ToString(),
                        UserDomain = AccessGroupRow["Domain"].ToString(),
                        Fullname = AccessGroupRow["Fullname"].ToString()
					};

					AssignedEmployees.Add(Employee);
                }
			}

            return AssignedEmployees;
		}

        /// <summary>
        /// Lists activities linked to group Id; each result's Id is the UMSWebRightsActivities row
        /// ID, the value DeleteAssignedActivity takes.
        /// </summary>
        public static List<CustomGroupActivity> GetAllAssignedActivities(int Id)
        {
			List<CustomGroupActivity> AssignedActivities = new List<CustomGroupActivity>();

			using (DataSet AccessGroupsDataSet = new DataSet())
			{
                using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
				{
					// Distinct collapses duplicate rows that arise when several Students rows
					// share the same AktivitetsID and the same three selected columns; rows
					// differing in those columns still appear once each.
					string SQLSentence = @"
SELECT Distinct UMSWebRightsActivities.*
, Students.Aktivitet
, Students.ActivityDisplayName
, Students.Kort_Betegnelse
FROM UMSWebRightsActivities
Left Join Students On Students.AktivitetsID = UMSWebRightsActivities.Activity_ID
WHERE
UMSWebRightsAccessGroups_ID = @Id
";
					using (SqlCommand GetAccessGroupsCommand = new SqlCommand(SQLSentence, DBConnection))
					{
                        GetAccessGroupsCommand.Parameters.AddWithValue("Id", Id);

						using (SqlDataAdapter DataAdapterAccessGroups = new SqlDataAdapter(GetAccessGroupsCommand))
						{
							DataAdapterAccessGroups.Fill(AccessGroupsDataSet);
						}
					}
				}

                foreach (DataRow AccessGroupRow in AccessGroupsDataSet.Tables[0].Rows)
                {                    
                    // Reading "Id" works even if the column is named ID, because DataRow column
                    // lookup falls back to a case-insensitive match.
                    CustomGroupActivity Activity = new CustomGroupActivity
					{
						Id = Convert.ToInt32(AccessGroupRow["Id"]),
                        ActivityID = AccessGroupRow["Activity_ID"].ToString(),
                        Activity = AccessGroupRow["Aktivitet"].ToString(),
                        ActivityDisplayName = AccessGroupRow["ActivityDisplayName"].ToString(),
                        ShortDescription = AccessGroupRow["Kort_Betegnelse"].ToString()
					};

					AssignedActivities.Add(Activity);
                }
			}

            return AssignedActivities;
		}

        /// <summary>
        /// Lists custom groups linked to group Id. Id is the link row's ID from
        /// UMSWebRightsCustomGroups_AccessGroups, not the custom group's own ID, so it pairs with
        /// DeleteAssignedCustomGroup.
        /// </summary>
        public static List<CustomGroup> GetAllCustomGroups(int Id)
        {
			List<CustomGroup> AssignedCustomGroups = new List<CustomGroup>();

			using (DataSet AccessGroupsDataSet = new DataSet())
			{
                using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
				{
					string SQLSentence = @"
SELECT UMSWebRightsCustomGroups_AccessGroups.ID, UMSWebRightsCustomGroups.Name, UMSWebRightsCustomGroups.Description
FROM UMSWebRightsCustomGroups_AccessGroups
Left join UMSWebRightsCustomGroups On UMSWebRightsCustomGroups.ID = UMSWebRightsCustomGroups_AccessGroups.UMSWebRightsCustomGroups_ID
WHERE UMSWebRightsAccessGroups_ID = @Id";
					using (SqlCommand GetAccessGroupsCommand = new SqlCommand(SQLSentence, DBConnection))
					{
                        GetAccessGroupsCommand.Parameters.AddWithValue("Id", Id);

						using (SqlDataAdapter DataAdapterAccessGroups = new SqlDataAdapter(GetAccessGroupsCommand))
						{
							DataAdapterAccessGroups.Fill(AccessGroupsDataSet);
						}
					}
				}

                foreach (DataRow AccessGroupRow in AccessGroupsDataSet.Tables[0].Rows)
                {                    
                    // A link pointing to a missing custom group still appears, with empty Name and
                    // Description because of the left join.
                    CustomGroup customGroup = new CustomGroup
					{
						Id = Convert.ToInt32(AccessGroupRow["Id"]),
                        Name = AccessGroupRow["Name"].ToString(),
                        Description = AccessGroupRow["Description"].ToString()
					};

					AssignedCustomGroups.Add(customGroup);
                }
			}

            return AssignedCustomGroups;
		}

        /// <summary>
        /// Lists configuration templates linked to group Id, matched on ConfigurationTable.Number;
        /// Id is the link row ID for DeleteAssignedTemplate and Number is the stored
        /// ConfigurationTable_ID.
        /// </summary>
        public static List<CustomTemplate> GetAllAssignedTemplates(int Id)
        {
			List<CustomTemplate> AssignedTemplates = new List<CustomTemplate>();

			using (DataSet AccessGroupsDataSet = new DataSet())
			{
                using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
				{
					string SQLSentence = @"
SELECT Distinct UMSWebRightsAccessGroups_ConfigurationTable.ID, UMSWebRightsAccessGroups_ConfigurationTable.ConfigurationTable_ID
, ConfigurationTable.Template
FROM UMSWebRightsAccessGroups_ConfigurationTable
Left join ConfigurationTable On ConfigurationTable.Number = UMSWebRightsAccessGroups_ConfigurationTable.ConfigurationTable_ID
WHERE
UMSWebRightsAccessGroups_ConfigurationTable.UMSWebRightsAccessGroups_ID = @Id
";
					using (SqlCommand GetAccessGroupsCommand = new SqlCommand(SQLSentence, DBConnection))
					{
                        GetAccessGroupsCommand.Parameters.AddWithValue("Id", Id);

						using (SqlDataAdapter DataAdapterAccessGroups = new SqlDataAdapter(GetAccessGroupsCommand))
						{
							DataAdapterAccessGroups.Fill(AccessGroupsDataSet);
						}
					}
				}

                foreach (DataRow AccessGroupRow in AccessGroupsDataSet.Tables[0].Rows)
                {                    
                    // Convert.ToInt32 throws InvalidCastException if ConfigurationTable_ID is
                    // NULL, while a missing template only leaves Name empty.
                    CustomTemplate template = new CustomTemplate
					{
						Id = Convert.ToInt32(AccessGroupRow["Id"]),
						Number = Convert.ToInt32(AccessGroupRow["ConfigurationTable_ID"]),
                        Name = AccessGroupRow["Template"].ToString(),
					};

					AssignedTemplates.Add(template);
                }
			}

            return AssignedTemplates;
		}

        /// <summary>
        /// Takes the UMSWebRightsUsers row ID as returned in GetAllAssignedEmployees, not an SLI_ID
        /// or a group id.
        /// </summary>
        public static void DeleteAssignedEmployee(int id)
        {
            string SQLSentence = @"Delete from UMSWebRightsUsers Where Id = @Id";
            using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand DeleteAssignedEmployeesCommand = new SqlCommand(SQLSentence, DBConnection))
                {
                    DeleteAssignedEmployeesCommand.Parameters.AddWithValue("Id", id);
                    DeleteAssignedEmployeesCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Takes the UMSWebRightsActivities row ID from GetAllAssignedActivities, removing that
        /// single link.
        /// </summary>
        public static void DeleteAssignedActivity(int id)
        {
            string SQLSentence = @"Delete from UMSWebRightsActivities Where Id = @Id";
            using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand DeleteAssignedEmployeesCommand = new SqlCommand(SQLSentence, DBConnection))
                {
                    DeleteAssignedEmployeesCommand.Parameters.AddWithValue("Id", id);
                    DeleteAssignedEmployeesCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Takes the link row ID from GetAllCustomGroups; the custom group itself remains in
        /// UMSWebRightsCustomGroups.
        /// </summary>
        public static void DeleteAssignedCustomGroup(int id)
        {
            string SQLSentence = @"Delete from UMSWebRightsCustomGroups_AccessGroups Where Id = @Id";
            using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand DeleteAssignedEmployeesCommand = new SqlCommand(SQLSentence, DBConnection))
                {
                    DeleteAssignedEmployeesCommand.Parameters.AddWithValue("Id", id);
                    DeleteAssignedEmployeesCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Adds one link row between group Id and a template; the number arrives as a string and is
        /// passed through unchanged as the parameter value.
        /// </summary>
        internal static void AssignTemplate(int Id, string selectedTemplateNumber)
        {
            string SQLSentence = @"
INSERT INTO UMSWebRightsAccessGroups_ConfigurationTable
(UMSWebRightsAccessGroups_ID, ConfigurationTable_ID)
VALUES
(@Id, @ConfigurationTable_ID)";
            
			using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				using (SqlCommand AssignTemplateCommand = new SqlCommand(SQLSentence, DBConnection))
				{
                    AssignTemplateCommand.Parameters.AddWithValue("Id", Id);
                    AssignTemplateCommand.Parameters.AddWithValue("ConfigurationTable_ID", selectedTemplateNumber);
                    AssignTemplateCommand.ExecuteNonQuery();
				}
			}
        }

        /// <summary>
        /// Takes the link row ID from GetAllAssignedTemplates; the template row in
        /// ConfigurationTable is not affected.
        /// </summary>
        internal static void DeleteAssignedTemplate(int id)
        {
            string SQLSentence = @"Delete from UMSWebRightsAccessGroups_ConfigurationTable Where Id = @Id";
            using (SqlConnection DBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand DeleteAssignedTemplateCommand = new SqlCommand(SQLSentence, DBConnection))
                {
                    DeleteAssignedTemplateCommand.Parameters.AddWithValue("Id", id);
                    DeleteAssignedTemplateCommand.ExecuteNonQuery();
                }
            }        
        }
    }

    /// <summary>
    /// Data holder for one group. The methods in this file set only Id, Name and Description and
    /// leave the four list properties null; the lists match the return types of the
    /// GetAllAssigned... and GetAllCustomGroups methods.
    /// </summary>
    public class AccessGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<CustomGroupEmployee> Employees { get; set; }
        public List<CustomGroupActivity> Activities { get; set; }
        public List<CustomGroup> customGroups { get; set; }
        public List<CustomTemplate> Templates { get; set; }
    }
}
