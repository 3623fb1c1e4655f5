/*
 * Serializable record of a guest user's identity and mail address, with a yes/no access group flag
 * and the user's templates.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace FenvoRo.Searches
{
    /// <summary>
    /// Summary description for GuestUser
    /// </summary>
    [Serializable]
    public class GuestUser
    {
        public string Username { get; set; }
        public string Givename { get; set; }
        public string Surname { get; set; }
        public string Fullname { get; set; }
        public string UserDomain { get; set; }
        public string MailAddress { get; set; }
        public bool AccessGroups { get; set; }
        /// <summary>
        /// Starts empty, so callers can add templates without creating the list first.
        /// </summary>
        public List<ELDANOR.Data.Models.Template> Templates { get; set; } = new List<ELDANOR.Data.Models.Template>();
    }
}
