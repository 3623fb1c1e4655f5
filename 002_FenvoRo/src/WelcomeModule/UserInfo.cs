using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ELDANOR.Common;
using Microsoft.Data.SqlClient;

namespace Dallefen.Common
{
    /// <summary>A user's name, address and contact details as the Students table holds them (the welcome portal's user info page).</summary>
    public class UserInfo
    {
        public string Username { get; set; }
        public string Domain { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Adress { get; set; }
        public string Place { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string PrivateMail { get; set; }
        public string MobilePhone { get; set; }
        public string PrivateMobilePhone { get; set; }
        public string WorkMobilePhone { get; set; }
        public string WorkPhoneNumber { get; set; }
        public string PhoneNumber { get; set; }
        public bool NeverReceiveSMS { get; set; }
        public LanguageTypes LanguageID { get; set; }
        public UserTypes UserType { get; set; }

        public UserInfo()
        {
        }

        /// <summary>The user's details read from Students (empty when he is not there).</summary>
        public UserInfo(SqlConnection connection, string userName)
        {
            Username = userName;
            var command = new SqlCommand(@"Select Top 1 GivenName, SurName, Adresse, Sted, PostNummer, Students.City, PrivateMail, MobilePhone, PrivateMobilePhone,
WorkPhoneNumber, PhoneNumber, NeverReceiveSMS From Students Left Join SLI On SLI.ID = Students.SLI_ID Where Studienr = @UserName", connection);
            command.Parameters.AddWithValue("@UserName", userName ?? "");
            using (SqlDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                    return;
                FirstName = Convert.ToString(reader["GivenName"]);
                LastName = Convert.ToString(reader["SurName"]);
                Adress = Convert.ToString(reader["Adresse"]);
                Place = Convert.ToString(reader["Sted"]);
                ZipCode = Convert.ToString(reader["PostNummer"]);
                City = Convert.ToString(reader["City"]);
                PrivateMail = Convert.ToString(reader["PrivateMail"]);
                MobilePhone = Convert.ToString(reader["MobilePhone"]);
                PrivateMobilePhone = Convert.ToString(reader["PrivateMobilePhone"]);
                WorkPhoneNumber = Convert.ToString(reader["WorkPhoneNumber"]);
                PhoneNumber = Convert.ToString(reader["PhoneNumber"]);
                NeverReceiveSMS = reader["NeverReceiveSMS"] is bool never && never;
            }
        }

        /// <summary>
        /// Saves the user's private mail, private mobile number, his choice of no SMS and, unless it is null (unchanged), the
        /// mobile number the school sends SMS to. The export of the details to the administrative system (its licence) is not
        /// made by the site: the administrative systems read Students.
        /// </summary>
        public async Task SaveInfo(UserInfo userInfo, SqlConnection connection, bool exportToAdminSystem)
        {
            var command = new SqlCommand(@"Update Students Set PrivateMail = @PrivateMail, PrivateMobilePhone = @PrivateMobilePhone,
NeverReceiveSMS = @NeverReceiveSMS" + (userInfo.MobilePhone == null ? "" : ", MobilePhone = @MobilePhone") + " Where Studienr = @UserName", connection);
            command.Parameters.AddWithValue("@PrivateMail", userInfo.PrivateMail ?? "");
            command.Parameters.AddWithValue("@PrivateMobilePhone", userInfo.PrivateMobilePhone ?? "");
            command.Parameters.AddWithValue("@NeverReceiveSMS", userInfo.NeverReceiveSMS);
            command.Parameters.AddWithValue("@MobilePhone", userInfo.MobilePhone ?? "");
            command.Parameters.AddWithValue("@UserName", userInfo.Username ?? "");
            await command.ExecuteNonQueryAsync();
        }
    }
}

namespace ELDANOR.Common
{
    public partial class UMSPage
    {
        /// <summary>
        /// The details a user gives checked: the private mobile number and the number chosen for SMS must each be empty or a
        /// phone number (8 to 15 digits, an optional + first, spaces allowed). The user's stored details with the new ones.
        /// </summary>
        protected static global::Dallefen.Common.UserInfo VerifyUserInfo(SqlConnection connection, string userName, global::Dallefen.Common.UserInfo given,
            ELDANOR.Data.Models.UserVariables user)
        {
            if (!IsPhoneNumber(given.PrivateMobilePhone))
                throw new ELDANOR.UMSException("The private mobile number is not a phone number: " + given.PrivateMobilePhone, ELDANOR.UMSExceptionCode.PrivateMobileNotAllowed);
            if (!IsPhoneNumber(given.MobilePhone))
                throw new ELDANOR.UMSException("The number chosen for SMS is not a phone number: " + given.MobilePhone, ELDANOR.UMSExceptionCode.PrivateNumberNotAllowed);
            var info = new global::Dallefen.Common.UserInfo(connection, userName)
            {
                MobilePhone = given.MobilePhone?.Replace(" ", ""),
                PrivateMobilePhone = (given.PrivateMobilePhone ?? "").Replace(" ", ""),
                PrivateMail = (given.PrivateMail ?? "").Trim(),
                NeverReceiveSMS = given.NeverReceiveSMS
            };
            return info;
        }

        private static bool IsPhoneNumber(string number) =>
            string.IsNullOrWhiteSpace(number) || Regex.IsMatch(number.Replace(" ", ""), @"^\+?\d{8,15}$");
    }
}
