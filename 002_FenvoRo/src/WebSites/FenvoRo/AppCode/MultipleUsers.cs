/*
 * Serializable record pairing a username and domain with an access group flag and the templates
 * assigned to that user.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace FenvoRo.Searches
{
    /// <summary>
    /// Summary description for MultipleUser
    /// </summary>
    [Serializable]
    public class MultipleUser
    {
        public string Username { get; set; }
        public string UserDomain { get; set; }
        public bool AccessGroups { get; set; }
        public List<ELDANOR.Data.Models.Template> Templates { get; set; } = new List<ELDANOR.Data.Models.Template>();
    }
}
