using System;

namespace FenvoRo.Searches
{
    /// <summary>
    /// A user found by the search (the common part of Student and Employee).
    /// </summary>
    [Serializable]
    public class Person
    {
        public int? SLI_ID { get; set; }
        public string Username { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string Fullname { get; set; }
        public string UserDomain { get; set; }
        public ELDANOR.Common.UserTypes UserType { get; set; }
    }
}
