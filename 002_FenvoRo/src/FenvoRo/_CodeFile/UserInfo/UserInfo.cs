/*
 * Loads one student's contact details and SMS and picture choices from the Students table, and
 * writes edited ones back. The constructor fills the properties from the first row that matches
 * the user name. SaveInfo sends one batch that updates that row, can record the mobile number as
 * the SMS number, and can queue the mobile numbers and mail for export. Both work on a connection
 * the caller has already opened.
 */
using System;
using System.Threading.Tasks;
using ELDANOR.Common;
using Microsoft.Data.SqlClient;

namespace FenvoRo.Dallefen.Common
{
    /// <summary>The user's own info (my info): name, address, phones, private mail and his SMS and picture choices.</summary>
    public partial class UserInfo
    {
        public string Domain { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Adress { get; set; }
        public string Place { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string PrivateMail { get; set; }
        public string PhoneNumber { get; set; }
        public string PrivateMobilePhone { get; set; }
        public string WorkPhoneNumber { get; set; }
        public string WorkMobilePhone { get; set; }
        public string UNILogin { get; set; }
        public bool NeverReceiveSMS { get; set; }
        public int PicturePrivacySetting { get; set; }
        public LanguageTypes LanguageID { get; set; }
        public UserTypes UserType { get; set; }

        /// <summary>
        /// Leaves every property at its default: null texts, false, and 0 for the numbers and
        /// enums.
        /// </summary>
        public UserInfo() { }

        /// <summary>The user's info as the student administration holds it.</summary>
        public UserInfo(SqlConnection connection, string userName)
        {
            // Username is set even when no row is found, so an unknown user name gives an object
            // whose other properties keep their defaults.
            Username = userName;
            var command = new SqlCommand(@"
Select Top 1 Fornavne, Efternavn, Adresse, Sted, PostNummer, City, PrivateMail, PhoneNumber, PrivateMobilePhone, WorkPhoneNumber, WorkMobilePhone,
MobilePhone, UNILogin, IsNull(NeverReceiveSMS, 0) As NeverReceiveSMS, IsNull(PicturePrivacySetting, 0) As PicturePrivacySetting, UserDomain
From Students Where Studienr = @UserName", connection);
            // A null user name is searched as the empty string.
            command.Parameters.AddWithValue("UserName", userName ?? "");
            using (var reader = command.ExecuteReader())
            {
                // No matching student: return with the properties at their defaults; the using
                // block still closes the reader.
                if (!reader.Read())
                    return;
                // Convert.ToString turns a NULL column (DBNull) into the empty string, so after a
                // row is read these text properties are never null.
                FirstName = Convert.ToString(reader["Fornavne"]);
                LastName = Convert.ToString(reader["Efternavn"]);
                Adress = Convert.ToString(reader["Adresse"]);
                Place = Convert.ToString(reader["Sted"]);
                ZipCode = Convert.ToString(reader["PostNummer"]);
                City = Convert.ToString(reader["City"]);
                PrivateMail = Convert.ToString(reader["PrivateMail"]);
                PhoneNumber = Convert.ToString(reader["PhoneNumber"]);
                PrivateMobilePhone = Convert.ToString(reader["PrivateMobilePhone"]);
                WorkPhoneNumber = Convert.ToString(reader["WorkPhoneNumber"]);
                WorkMobilePhone = Convert.ToString(reader["WorkMobilePhone"]);
                MobilePhone = Convert.ToString(reader["MobilePhone"]);
                UNILogin = Convert.ToString(reader["UNILogin"]);
                // The query's IsNull(..., 0) keeps these two columns from being NULL, which
                // Convert.ToBoolean and Convert.ToInt32 would reject.
                NeverReceiveSMS = Convert.ToBoolean(reader["NeverReceiveSMS"]);
                PicturePrivacySetting = Convert.ToInt32(reader["PicturePrivacySetting"]);
                Domain = Convert.ToString(reader["UserDomain"]);
            }
        }

        /// <summary>Saves the user's info; a mobile number (not null) becomes his SMS number; with export the changes are queued for the admin system.</summary>
        public async Task SaveInfo(UserInfo info, SqlConnection connection, bool exportToAdminSystem)
        {
            // Saves the values of info, not of this object; all statements are joined into one
            // batch that a single command runs.
            var sql = @"
Update Students Set PrivateMail = @PrivateMail, PhoneNumber = @PhoneNumber, PrivateMobilePhone = @PrivateMobilePhone,
WorkPhoneNumber = @WorkPhoneNumber, WorkMobilePhone = @WorkMobilePhone, NeverReceiveSMS = @NeverReceiveSMS, PicturePrivacySetting = @PicturePrivacySetting
Where Studienr = @UserName
";
            // Only a non-null MobilePhone touches the SMS number, and an empty string still counts
            // and is saved. The update-then-insert keeps one ActivitiesSMSPhoneNumbers row per
            // user: @@ROWCOUNT is the row count of the update just before it, so a user with no
            // row yet gets one inserted.
            if (info.MobilePhone != null)
                sql += @"
Update Students Set MobilePhone = @MobilePhone Where Studienr = @UserName
Update ActivitiesSMSPhoneNumbers Set PhoneNumber = @MobilePhone Where UserName = @UserName
IF @@ROWCOUNT = 0
Insert Into ActivitiesSMSPhoneNumbers (UserName, PhoneNumber) Values (@UserName, @MobilePhone)
";
            // Deleting before inserting keeps a single pending export row per user and domain, so
            // a second save replaces the first. The row is stamped with the server's time.
            if (exportToAdminSystem)
                sql += @"
Delete From ExportUserInfoToAdminSystems Where UserName = @UserName And Domain = @Domain
Insert Into ExportUserInfoToAdminSystems (UserName, Domain, MobileNumber, PrivateMobileNumber, PrivateMail, DateTimeStamp)
Values (@UserName, @Domain, @MobilePhone, @PrivateMobilePhone, @PrivateMail, GETDATE())
";
            var command = new SqlCommand(sql, connection);
            // Null texts are stored as the empty string.
            command.Parameters.AddWithValue("UserName", info.Username ?? "");
            command.Parameters.AddWithValue("Domain", info.Domain ?? "");
            command.Parameters.AddWithValue("PrivateMail", info.PrivateMail ?? "");
            command.Parameters.AddWithValue("PhoneNumber", info.PhoneNumber ?? "");
            command.Parameters.AddWithValue("PrivateMobilePhone", info.PrivateMobilePhone ?? "");
            command.Parameters.AddWithValue("WorkPhoneNumber", info.WorkPhoneNumber ?? "");
            command.Parameters.AddWithValue("WorkMobilePhone", info.WorkMobilePhone ?? "");
            // Unlike the other texts, a null MobilePhone is sent as SQL NULL, so an export row
            // then gets a NULL MobileNumber.
            command.Parameters.AddWithValue("MobilePhone", (object)info.MobilePhone ?? DBNull.Value);
            command.Parameters.AddWithValue("NeverReceiveSMS", info.NeverReceiveSMS);
            command.Parameters.AddWithValue("PicturePrivacySetting", info.PicturePrivacySetting);
            await command.ExecuteNonQueryAsync();
        }
    }
}
