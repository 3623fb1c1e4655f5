/*
 * Loads absence-module settings from the database when an instance is constructed. The constructor
 * opens one connection and runs three loaders on it in turn: letters and labels, then the
 * days-back limit and card flags, then per-type colours and CSS classes. It then closes the
 * connection. Each loader fills public fields in place.
 */
using System;
using GuardianMVC.Providers;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using ELDANOR.Common.Absence;

namespace GuardianMVC.Models.Settings
{
    public class AbsenceSettings
    {
        /* Properties to load from the database */      

        public int AbsenceMaxDaysBack = 21;
        /// <summary>
        /// This flag is only ever set to true, and only when a card-using template that matches a
        /// student exists; otherwise it keeps its default of false.
        /// </summary>
        public bool AbsenceCardPresent;
        public bool AbsenceOnlyCards;
        public  int AbsencePresent_Letter;
        public  int AbsenceLate_Letter;
        public  int AbsenceLegal_Letter;
        public  int AbsenceIllegal_Letter;
        public  int AbsencePresent_Label;
        public  int AbsenceLate_Label;
        public  int AbsenceLegal_Label;
        public  int AbsenceIllegal_Label;
        public List<Absence_Color> AbsenceColors;
        
        public AbsenceSettings()
        {
            // All three loaders share this connection. SqlClient allows one open reader per
            // connection unless multiple active result sets are enabled, so each earlier reader is
            // closed before the next query runs.
            SqlConnection connection = SQLFunctions.Connect();

            ReadAbsenceLetters(connection);
            ReadAbsenceGlobalSettings(connection);
            // This loader runs last because its reader is not closed inside the method; it is
            // released when the connection closes on the next line.
            LoadColorSettings(connection);
            connection.Close();
        }

        private void LoadColorSettings(SqlConnection connection)
        {
            string sql = @"
Select Absence_Color_settings.Type, Absence_Colors_Allowed.* 
From Absence_Color_settings
Join Absence_Colors_Allowed On (Absence_Color_settings.Absence_Colors_Allowed_ID = Absence_Colors_Allowed.ID) 
Order By Type
";
            SqlCommand comm = new SqlCommand(sql, connection);
            SqlDataReader reader = comm.ExecuteReader();

            AbsenceColors = new List<Absence_Color>();
            while (reader.Read())
            {
                // Text columns go through ToString, so a NULL becomes an empty string instead of
                // throwing. Type is cast straight from its column, so that column must not be
                // NULL.
                Absence_Color ac = new Absence_Color()
                {
                    Type = (AbsenceCodes)reader["Type"],

                    htmlcolour = reader["htmlcolour"].ToString(),
                    register_multidiv_cssclass = reader["register_multidiv_cssclass"].ToString(),
                    register_PersonCard_cssclass = reader["register_PersonCard_cssclass"].ToString(),
                    register_PersonCard_NoPict_cssclass = reader["register_PersonCard_NoPict_cssclass"].ToString(),
                    StudentStat_Color_BigNumber = reader["StudentStat_Color_BigNumber"].ToString(),
                    StudentStat_cssClass_AbsenceList = reader["StudentStat_cssClass_AbsenceList"].ToString(),
                    StudentStat_infoImage = reader["StudentStat_infoImage"].ToString()
                    
                };
                AbsenceColors.Add(ac);
            }


        }

        private void ReadAbsenceGlobalSettings(SqlConnection connection)
        {
            // MAX always returns one row, and that row holds NULL when the table is empty. For
            // example, rows with 14 and 30 give 30, while an empty table keeps the default of 21.
            string sql = "select MAX(daysback) as DaysBack from AbsenceSettings";
            

            SqlCommand comm = new SqlCommand(sql, connection);
            SqlDataReader reader = comm.ExecuteReader();
            if (reader.HasRows)
            {
                reader.Read();
                if (reader["DaysBack"] != DBNull.Value)
                {
                    AbsenceMaxDaysBack = (int)reader["DaysBack"];
                }
            }
            reader.Close();

            // Looks for any settings row that uses cards and whose template appears among
            // students. Only whether such a row exists matters.
            sql = @"
Select Top 1 Template
From AbsenceSettings
Join ConfigurationTable On(ConfigurationTable.Absence_ID = AbsenceSettings.ID)
Where
(UseCards = 'True')
AND Template in (select template from students)
";
            comm = new SqlCommand(sql, connection);
            reader = comm.ExecuteReader();
            // A match sets both flags. No match clears AbsenceOnlyCards and leaves
            // AbsenceCardPresent unchanged.
            if (reader.HasRows)
            {
                reader.Read();
                AbsenceCardPresent = true;
                AbsenceOnlyCards = true;
            }
            else { AbsenceOnlyCards = false; }
            reader.Close();
        }

        private void ReadAbsenceLetters(SqlConnection connection)
        {
            // The subquery must yield at most one ID, otherwise SQL Server raises an error for the
            // = comparison.
            string sql = @"
Select *
From Absence_Language_Settings 
Where
(ID = (Select UMSWebGeneralSettings.Absence_Language_Settings_ID From UMSWebGeneralSettings))
Order By Description 
";
            using (SqlCommand comm = new SqlCommand(sql, connection))
            {
                using (SqlDataReader reader = comm.ExecuteReader())
                {
                    // If several rows come back, the last one in Description order wins. With no
                    // rows, all eight fields stay 0. Each column is cast directly, so a NULL
                    // throws.
                    while (reader.Read())
                    {
                        AbsencePresent_Letter = (int)reader["Present_Letter"];
                        AbsenceLate_Letter = (int)reader["Late_Letter"];
                        AbsenceLegal_Letter = (int)reader["Legal_Letter"];
                        AbsenceIllegal_Letter = (int)reader["Illegal_Letter"];
                        AbsencePresent_Label = (int)reader["Present_Label"];
                        AbsenceLate_Label = (int)reader["Late_Label"];
                        AbsenceLegal_Label = (int)reader["Legal_Label"];
                        AbsenceIllegal_Label = (int)reader["Illegal_Label"];
                    }
                }
            }
        }
        /// <summary>
        /// Styling for one absence type; every text field starts as an empty string.
        /// </summary>
        public class Absence_Color
        {
            public AbsenceCodes Type;
            public string htmlcolour = "";
            public string register_multidiv_cssclass = "";
            public string register_PersonCard_cssclass = "";
            public string StudentStat_Color_BigNumber = "";
            public string StudentStat_cssClass_AbsenceList = "";
            public string StudentStat_infoImage = "";
            public string register_PersonCard_NoPict_cssclass = "";
        }
    }
}
