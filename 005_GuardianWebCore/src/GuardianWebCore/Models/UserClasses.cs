/*
 * Models for users of the site: User is the signed-in guardian and also the log-in form model,
 * OtherUser carries a derived display name, and GroupingCode is a code linked to a user.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ELDANOR.Common;

namespace GuardianWebCore.Models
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
                // A null GivenName gives SurName alone; otherwise both are joined with a space, so
                // GivenName "A" and a null SurName give "A ".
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
                // The first non-blank of FullName, Email, PhoneNumber and UserName; a name of only
                // a space is skipped, and null comes back when all are blank.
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
        /* Properties to load from the database */
        public int ID { get; set; }

        public string Username { get; set; }

        [Display(Name = "Fornavn")]
        public string GivenName { get; set; }

        [Display(Name = "Efternavn")]
        public string SurName { get; set; }

        /// <summary>
        /// Bound from the log-in form; AccountController trims it before checking.
        /// </summary>
        [DataType(DataType.Password)]
        public string Password { get; set; }

        public int WebsiteID { get; set; }

        public string Email { get; set; }

        public string MobilePhone { get; set; }

        public LanguageTypes LanguageID { get; set; }

        public List<string> ViewAllUsersDBFieldValues { get; set; }

        // Admin related
        [Display(Name = "Er Administrator")]
        public bool IsAdmin { get; set; }
    }

    public class GroupingCode
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool Automatic { get; set; }
    }
}
