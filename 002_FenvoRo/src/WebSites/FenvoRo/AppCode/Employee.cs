using System;
using System.Web;
using FenvoRo.Searches;

namespace FenvoRo.Searches
{
    /// <summary>
    /// Summary description for Employee
    /// </summary>
    [Serializable]
    public class Employee : FenvoRo.Searches.Person
    {
        public Employee()
        {
        }

        /// <summary>The address of the employee's picture (the web rights pickers show it).</summary>
        public string Image { get; set; }
    }
}
