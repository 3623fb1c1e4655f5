using System.Collections.Generic;
using System.Threading.Tasks;
using FenvoRo.Searches;

namespace FenvoRo
{
    // The search's students and employees held in memory, which the in-memory settings view (WebsiteSettings) shows.
    public partial class Search
    {
        public static List<Student> Students { get; private set; }
        public static List<Employee> Employees { get; private set; }

        /// <summary>Reads all the site's students into memory, when not read yet or when asked to read them again.</summary>
        public static async Task LoadStudents(bool reload)
        {
            if (Students == null || reload)
                Students = await Global_asax.Search.GetStudents(null, "*", max: int.MaxValue);
        }

        /// <summary>Reads all the site's employees into memory, when not read yet or when asked to read them again.</summary>
        public static async Task LoadEmployees(bool reload)
        {
            if (Employees == null || reload)
                Employees = await Global_asax.Search.GetEmployees(null, "*", max: int.MaxValue);
        }
    }
}
