/*
 * User models. OtherUser describes another account with derived display names, and User holds one
 * account's fields. User's string constructor loads an account by user name from Pap_Users through
 * a parameterized query and fills its properties in place. The parameterless constructor leaves
 * every property at its default.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.Data.SqlClient;
using GuardianMVC.Providers;
using ELDANOR.Common;
using System.Data.Common;

namespace GuardianMVC.Models
{
    public class OtherUser
    {
        /* Properties to load from the database */
        public int ID { get; set; }

        public string UserName { get; set; }

        public string GivenName { get; set; }

        public string SurName { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public string FullName
        {
            get
            {
                // With a null GivenName only SurName is returned. Otherwise both are joined by a
                // space, so A and B give "A B", and a null SurName leaves a trailing space.
                return (GivenName == null) ? SurName : GivenName + " " + SurName;
            }
        }

        /// <summary>
        /// Tries to return the fullname otherwise shows email then phonenumber then username
        /// </summary>
        [UIHint("ShownName")]
        public string ShownName
        {
            get
            {
                // Candidates in priority order: the first one that is not null, empty or
                // whitespace wins, and null is returned when all four are blank. A FullName of
                // just a given name plus a trailing space still counts as non-blank.
                var es = new[] { FullName, Email, PhoneNumber, UserName };

                return es.Where(e => !string.IsNullOrWhiteSpace(e)).FirstOrDefault();
            }
        }


        // Admin related
        public bool IsAdmin { get; set; }
        public List<string> GroupingCodes { get; set; }
    }

    public class User
    {
        public User() { }

        public User(string username)
        {
            string sql = @"
SELECT ID, UserName, Password, PasswordExpires, MobilePhone, OldMobilePhone, OldEmail, Email, LanguageID, GivenName, SurName, IsAdmin, Comment
FROM Pap_Users
WHERE
UserName = @username
";
            // The using block disposes the connection when reading ends, including when a cast
            // throws.
            using (SqlConnection connection = SQLFunctions.Connect())
            {
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@username", username);

           
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // If no row matches, every property keeps its default and ID stays 0. If
                    // several rows match, the last one read wins.
                    while (reader.Read())
                    {
                        ID = (int)reader["ID"];
                        Username = reader["UserName"].ToString();
                        Password = reader["Password"].ToString();
                        MobilePhone = reader["MobilePhone"].ToString();
                        OldMobilePhone = reader["OldMobilePhone"].ToString();
                        Email = reader["Email"].ToString();
                        OldEmail = reader["OldEmail"].ToString();
                        // ID, LanguageID and IsAdmin are cast directly and throw on NULL, while
                        // text columns turn NULL into an empty string through ToString.
                        LanguageID = (LanguageTypes)reader["LanguageID"];
                        PasswordExpires = reader["PasswordExpires"].ToString();
                        GivenName = reader["GivenName"].ToString();
                        SurName = reader["SurName"].ToString();
                        IsAdmin = (bool)reader["IsAdmin"];
                        Comment = reader["Comment"].ToString();
                    }
                }
            }

            
        }




        /* Properties to load from the database */
        public int ID { get; set; }

        public string Username { get; set; }

        [Display(Name = "Fornavn")]
        public string GivenName { get; set; }

        [Display(Name = "Efternavn")]
        public string SurName { get; set; }

        [DataType(DataType.Password)]
        public string Password { get; set; }

        /// <summary>
        /// This constructor never fills WebsiteID, MunicipalCode or ViewAllUsersDBFieldValues.
        /// </summary>
        public int WebsiteID { get; set; }

        public string Email { get; set; }

        public string OldEmail { get; set; }

        public string MobilePhone { get; set; }

        public string OldMobilePhone { get; set; }

        public LanguageTypes LanguageID { get; set; }

        public string PasswordExpires { get; set; }

        public string Comment { get; set; }

        public List<GroupingCode> MunicipalCode { get; set; }

        public List<string> ViewAllUsersDBFieldValues { get; set; }

        // Admin related
        [Display(Name = "Er Administrator")]
        public bool IsAdmin { get; set; }
    }
}
