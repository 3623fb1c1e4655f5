/*
 * Reads and writes custom groups and their links to employees, activities and configuration
 * templates in a SQL Server database, through static methods on WebRightsCustomGroupsProvider.
 * Every method gets its own connection from
 * Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web") and disposes it before
 * returning, so calls share no state. Reads fill a DataSet with SqlDataAdapter and map each row
 * into CustomGroup, CustomGroupEmployee, CustomGroupActivity or CustomTemplate objects. Writes run
 * one parameterized INSERT, UPDATE or DELETE with ExecuteNonQuery. A group's Id from
 * UMSWebRightsCustomGroups is the key the Assign and GetAllAssigned methods use for its link rows,
 * and each link row has its own Id, which the DeleteAssigned methods take.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using FenvoRo.Searches;

namespace FenvoRo.Areas.WebRights.Providers
{
    /// <summary>
    /// Employee fields plus Id, which GetAllAssignedEmployees fills with the ID of the
    /// UMSWebRightsCustomGroups_Users link row rather than anything about the employee;
    /// DeleteAssignedEmployee expects that link Id.
    /// </summary>
    [Serializable]
    public class CustomGroupEmployee : Employee
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// Activity fields plus Id, which GetAllAssignedActivities fills with the ID of the
    /// UMSWebRightsCustomGroups_Activities link row; DeleteAssignedActivity expects that link Id.
    /// </summary>
    [Serializable]
    public class CustomGroupActivity : ActivityType
    {
        public int Id { get; set; }
    }

    [Serializable]
    public class CustomTemplate
    {
        /// <summary>
        /// In GetAllAssignedTemplates this is the link row ID that DeleteAssignedTemplate takes;
        /// GetAllConfigurationTable never sets it, so there it stays 0.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The ConfigurationTable Number, which the link table stores as ConfigurationTable_ID and
        /// which AssignTemplate receives as its template number.
        /// </summary>
        public int Number { get; set; }

        public string Name { get; set; }
    }

    public class CustomGroup
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// None of the reads in this provider fill Employees, Activities or Templates, so they stay
        /// null unless a caller sets them, for example from the GetAllAssigned methods.
        /// </summary>
        public List<CustomGroupEmployee> Employees { get; set; }

        public List<CustomGroupActivity> Activities { get; set; }

        public List<CustomTemplate> Templates { get; set; }
    }

    public class WebRightsCustomGroupsProvider
    {
        //GET
        public static List<CustomGroup> GetAllCustomGroups()
        {
            // An empty table gives an empty list, never null.
            var list = new List<CustomGroup>();

            //I don't know the number of customGroups
            using (DataSet ds = new DataSet())
            {
                // The connection is disposed when this block ends, before any row is mapped; that
                // works because Fill has already copied every row into ds in memory.
                using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    using (SqlCommand command = new SqlCommand("SELECT * FROM UMSWebRightsCustomGroups", mySqlConnection))
                    {
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            //mySqlConnection.Open() will done by SQLdataAdapter.Fill, if not done explecitly before.
                            da.Fill(ds);
                        }
                    }
                }

                // A NULL Description comes through as an empty string, since DBNull.ToString() is
                // empty; Id is unboxed with a direct cast, so the column must hold an int.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    var customGroup = new CustomGroup
                    {
                        Id = (int)row["Id"],
                        Name = row["Name"].ToString(),
                        Description = row["Description"].ToString()
                    };

                    list.Add(customGroup);
                }
            }
            return list;
        }

        public static int GetCustomGroupCount()
        {
            using (DataSet ds = new DataSet())
            {
                using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    using (SqlCommand command = new SqlCommand("SELECT COUNT(ID) as count FROM UMSWebRightsCustomGroups", mySqlConnection))
                    {
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            //mySqlConnection.Open() will done by SQLdataAdapter.Fill, if not done explecitly before.
                            da.Fill(ds);
                        }
                    }
                }

                // COUNT always returns exactly one row, with 0 for an empty table, so Rows[0]
                // exists; it counts only non-null ID values and its int result matches the
                // unboxing cast.
                return (int)ds.Tables[0].Rows[0]["count"];
            }
        }

        public static CustomGroup GetCustomGroup(int id)
        {
            using (DataSet ds = new DataSet())
            {
                using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    using (SqlCommand command = new SqlCommand("SELECT * FROM UMSWebRightsCustomGroups Where Id = @Id", mySqlConnection))
                    {
                        // The id travels as a parameter rather than in the SQL text; every value
                        // in the writes below is passed the same way.
                        command.Parameters.AddWithValue("Id", id);
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            //mySqlConnection.Open() will done by SQLdataAdapter.Fill, if not done explecitly before.
                            da.Fill(ds);
                        }
                    }
                }

                // Only the first row is mapped; if no group has this id, Rows[0] throws instead of
                // the method returning null.
                return new CustomGroup
                {
                    Id = (int)ds.Tables[0].Rows[0]["Id"],
                    Name = ds.Tables[0].Rows[0]["Name"].ToString(),
                    Description = ds.Tables[0].Rows[0]["Description"].ToString()
                };
            }
        }

        //POST
        public static void CreateCustomGroup(string name, string description)
        {
            // No Id is supplied, so its value is left to the database, and this method does not
            // return it; a caller needing the new Id must read the groups again.
            var query = @"INSERT INTO UMSWebRightsCustomGroups (Name, Description) Values (@name, @description)";

            using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand command = new SqlCommand(query, mySqlConnection))
                {
                    command.Parameters.AddWithValue("name", name);
                    command.Parameters.AddWithValue("Description", description);

                    command.ExecuteNonQuery();
                }
            }
        }

        public static void DeleteCustomGroup(int id)
        {
            // Only the UMSWebRightsCustomGroups row is named here; link rows keyed by
            // UMSWebRightsCustomGroups_ID in the three link tables are not deleted by this method.
            var query = @"Delete from UMSWebRightsCustomGroups Where Id = @Id";

            using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand command = new SqlCommand(query, mySqlConnection))
                {
                    command.Parameters.AddWithValue("Id", id);
                    command.ExecuteNonQuery();
                }
            }
        }

        public static void UpdateCustomGroup(int id, string name, string description)
        {
            // Both Name and Description are overwritten, so a caller changing one must pass the
            // current value of the other; an id with no match updates zero rows without error
            // because the row count is discarded.
            var query = @"Update UMSWebRightsCustomGroups Set Name = @Name, Description = @Description Where Id = @Id";

            using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand command = new SqlCommand(query, mySqlConnection))
                {
                    command.Parameters.AddWithValue("Id", id);
                    command.Parameters.AddWithValue("Name", name);
                    command.Parameters.AddWithValue("Description", description);
                    command.ExecuteNonQuery();
                }
            }
        }

        public static void AssignEmployees(int Id, string SLI_ID, string Username, string Domain)
        {
            // At least one of the three identifiers must hold text; for example null, null and "
            // " throws here before any connection is made.
            if (string.IsNullOrWhiteSpace(Username) && string.IsNullOrWhiteSpace(Domain) && string.IsNullOrWhiteSpace(SLI_ID))
            {
                throw new Exception("Missing values in required fields.");
            }

            string query;

            // Stores the name pair when Username and Domain are both non-null and either Username
            // has text or SLI_ID is blank; otherwise it stores SLI_ID. With Username "abc", Domain
            // "d", SLI_ID "5" the name pair is stored and 5 is ignored; with Username "", Domain
            // "", SLI_ID "12" the row is stored by SLI_ID 12.
            if (Username != null && Domain != null && (!string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(SLI_ID)))
            {
                query = @"
INSERT INTO UMSWebRightsCustomGroups_Users
(UMSWebRightsCustomGroups_ID, UserName, Domain)
VALUES
(@Id, @Username, @Domain)";
            }
            else
            {
                query = @"
INSERT INTO UMSWebRightsCustomGroups_Users
(UMSWebRightsCustomGroups_ID, SLI_ID)
VALUES
(@Id, @SLI_ID)";
            }

            using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand command = new SqlCommand(query, mySqlConnection))
                {
                    command.Parameters.AddWithValue("Id", Id);
                    // This test repeats the one that chose the query and must stay identical to
                    // it, so the parameters added match the placeholders in that query text.
                    if (Username != null && Domain != null && (!string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(SLI_ID)))
                    {
                        command.Parameters.AddWithValue("Username", Username);
                        command.Parameters.AddWithValue("Domain", Domain);
                    }
                    else
                    {
                        // SLI_ID is parsed here, so non-numeric text throws FormatException before
                        // the insert runs. For example, Username null, Domain "d", SLI_ID "  "
                        // passes the first check, takes this branch and throws; a null SLI_ID
                        // becomes 0.
                        command.Parameters.AddWithValue("SLI_ID", Convert.ToInt32(SLI_ID));
                    }

                    command.ExecuteNonQuery();
                }
            }
        }

        public static void AssignActivity(int Id, string ActivityID)
        {
            var query = @"
INSERT INTO UMSWebRightsCustomGroups_Activities
(UMSWebRightsCustomGroups_ID, Activity_ID)
VALUES
(@Id, @ActivityId)";

            using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand command = new SqlCommand(query, mySqlConnection))
                {
                    command.Parameters.AddWithValue("Id", Id);
                    // ActivityID goes in as a string parameter without being parsed here, so any
                    // conversion to the Activity_ID column type happens in the database.
                    command.Parameters.AddWithValue("ActivityId", ActivityID);

                    command.ExecuteNonQuery();
                }
            }
        }

        public static List<CustomGroupEmployee> GetAllAssignedEmployees(int Id)
        {
            var list = new List<CustomGroupEmployee>();
            using (DataSet ds = new DataSet())
            {
                using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    // IsNull falls back to SLI.SLI_ID_Employee for link rows stored by SLI_ID
                    // only. The left join keeps link rows with no SLI match, and then Fullname is
                    // NULL. Under SQL Server's default null handling, Fullname is also NULL if
                    // either name part is NULL.
                    using (SqlCommand command = new SqlCommand(@"
SELECT UMSWebRightsCustomGroups_Users.ID
, UMSWebRightsCustomGroups_Users.UMSWebRightsCustomGroups_ID
, UMSWebRightsCustomGroups_Users.SLI_ID
, UMSWebRightsCustomGroups_Users.Domain
, IsNull(UMSWebRightsCustomGroups_Users.UserName, SLI.SLI_ID_Employee) as UserName
, SLI.GivenName + ' ' + SLI.SurName as Fullname
FROM UMSWebRightsCustomGroups_Users
Left Join SLI on SLI.ID = UMSWebRightsCustomGroups_Users.SLI_ID
WHERE UMSWebRightsCustomGroups_ID = @Id
", mySqlConnection))
                    {
                        command.Parameters.AddWithValue("Id", Id);
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            //mySqlConnection.Open() will done by SQLdataAdapter.Fill, if not done explecitly before.
                            da.Fill(ds);
                        }
                    }
                }

                // NULL columns map to empty strings through DBNull.ToString(), except SLI_ID,
                // which maps to 0 for rows stored by user name and domain.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    var employee = new CustomGroupEmployee
                    {
                        Id = Convert.ToInt32(row["Id"]),
                        SLI_ID = row["SLI_ID"] != DBNull.Value ? Convert.ToInt32(row["SLI_ID"]) : 0,
                        Username = row["UserName"].ToString(),
                        UserDomain = row["Domain"].ToString(),
                        Fullname = row["Fullname"].ToString()
                    };

                    list.Add(employee);
                }
            }
            return list;
        }

        public static List<CustomGroupActivity> GetAllAssignedActivities(int Id)
        {
            var list = new List<CustomGroupActivity>();
            using (DataSet ds = new DataSet())
            {
                using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    // The left join to Students can return several rows per activity; DISTINCT
                    // removes only rows identical in all five columns, so an activity whose
                    // Students rows differ still appears more than once. An activity with no
                    // Students match appears once with empty text fields.
                    using (SqlCommand command = new SqlCommand(@"
SELECT Distinct UMSWebRightsCustomGroups_Activities.ID, UMSWebRightsCustomGroups_Activities.Activity_ID
, Students.Aktivitet
, Students.ActivityDisplayName
, Students.Kort_Betegnelse
FROM UMSWebRightsCustomGroups_Activities
Left Join Students On Students.AktivitetsID = UMSWebRightsCustomGroups_Activities.Activity_ID
WHERE
UMSWebRightsCustomGroups_Activities.UMSWebRightsCustomGroups_ID = @Id
", mySqlConnection))
                    {
                        command.Parameters.AddWithValue("Id", Id);
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            //mySqlConnection.Open() will done by SQLdataAdapter.Fill, if not done explecitly before.
                            da.Fill(ds);
                        }
                    }
                }

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // ActivityID is read from the link table, so it is set even when the Students
                    // columns are empty.
                    var Activity = new CustomGroupActivity
                    {
                        Id = Convert.ToInt32(row["Id"]),
                        ActivityID = row["Activity_ID"].ToString(),
                        Activity = row["Aktivitet"].ToString(),
                        ActivityDisplayName = row["ActivityDisplayName"].ToString(),
                        ShortDescription = row["Kort_Betegnelse"].ToString()
                    };

                    list.Add(Activity);
                }
            }
            return list;
        }

        public static List<CustomTemplate> GetAllAssignedTemplates(int Id)
        {
            var list = new List<CustomTemplate>();
            using (DataSet ds = new DataSet())
            {
                using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    // Link rows are matched to ConfigurationTable through its Number column; a
                    // link whose number has no match still appears, with an empty Name.
                    using (SqlCommand command = new SqlCommand(@"
SELECT Distinct UMSWebRightsCustomGroups_ConfigurationTable.ID, UMSWebRightsCustomGroups_ConfigurationTable.ConfigurationTable_ID
, ConfigurationTable.Template
FROM UMSWebRightsCustomGroups_ConfigurationTable
Left join ConfigurationTable On ConfigurationTable.Number = UMSWebRightsCustomGroups_ConfigurationTable.ConfigurationTable_ID
WHERE
UMSWebRightsCustomGroups_ConfigurationTable.UMSWebRightsCustomGroups_ID = @Id
", mySqlConnection))
                    {
                        command.Parameters.AddWithValue("Id", Id);
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            //mySqlConnection.Open() will done by SQLdataAdapter.Fill, if not done explecitly before.
                            da.Fill(ds);
                        }
                    }
                }

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // Number comes from the link table, so Convert.ToInt32 needs
                    // ConfigurationTable_ID to be non-null and numeric or it throws.
                    var Template = new CustomTemplate
                    {
                        Id = Convert.ToInt32(row["Id"]),
                        Number = Convert.ToInt32(row["ConfigurationTable_ID"]),
                        Name = row["Template"].ToString()
                    };

                    list.Add(Template);
                }
            }
            return list;
        }

        public static void DeleteAssignedEmployee(int id)
        {
            // id is the link row Id from GetAllAssignedEmployees (CustomGroupEmployee.Id), not an
            // SLI_ID or a group Id; an id with no match deletes nothing without error.
            var query = @"Delete from UMSWebRightsCustomGroups_Users Where Id = @Id";

            using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand command = new SqlCommand(query, mySqlConnection))
                {
                    command.Parameters.AddWithValue("Id", id);
                    command.ExecuteNonQuery();
                }
            }
        }

        public static void DeleteAssignedActivity(int id)
        {
            // id is the link row Id from GetAllAssignedActivities (CustomGroupActivity.Id), not
            // the Activity_ID or a group Id.
            var query = @"Delete from UMSWebRightsCustomGroups_Activities Where Id = @Id";

            using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand command = new SqlCommand(query, mySqlConnection))
                {
                    command.Parameters.AddWithValue("Id", id);
                    command.ExecuteNonQuery();
                }
            }
        }

        public static List<CustomTemplate> GetAllConfigurationTable()
        {
            var list = new List<CustomTemplate>();
            using (DataSet ds = new DataSet())
            {
                using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
                {
                    // Reads every template in ConfigurationTable, with no filter by group, so a
                    // template already assigned to a group is listed again.
                    using (SqlCommand command = new SqlCommand(@"SELECT * FROM ConfigurationTable", mySqlConnection))
                    {
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            //mySqlConnection.Open() will done by SQLdataAdapter.Fill, if not done explecitly before.
                            da.Fill(ds);
                        }
                    }
                }

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // Number is unboxed directly, so the Number column must hold an int; this
                    // value is what AssignTemplate later receives as text.
                    var Template = new CustomTemplate
                    {
                        Number = (int)row["Number"],
                        Name = row["Template"].ToString()
                    };

                    list.Add(Template);
                }
            }
            return list;
        }

        internal static void AssignTemplate(int Id, string selectedTemplateNumber)
        {
            var query = @"
INSERT INTO UMSWebRightsCustomGroups_ConfigurationTable
(UMSWebRightsCustomGroups_ID, ConfigurationTable_ID)
VALUES
(@Id, @ConfigurationTable_ID)";

            using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand command = new SqlCommand(query, mySqlConnection))
                {
                    command.Parameters.AddWithValue("Id", Id);
                    // The template number is passed as a string parameter without parsing, so any
                    // conversion to the ConfigurationTable_ID column type happens in the database.
                    command.Parameters.AddWithValue("ConfigurationTable_ID", selectedTemplateNumber);

                    command.ExecuteNonQuery();
                }
            }
        }

        internal static void DeleteAssignedTemplate(int id)
        {
            // id is the link row Id from GetAllAssignedTemplates (CustomTemplate.Id), not the
            // template Number.
            var query = @"Delete from UMSWebRightsCustomGroups_ConfigurationTable Where Id = @Id";

            using (SqlConnection mySqlConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                using (SqlCommand command = new SqlCommand(query, mySqlConnection))
                {
                    command.Parameters.AddWithValue("Id", id);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
