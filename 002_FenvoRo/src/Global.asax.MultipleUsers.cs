using System.Threading.Tasks;

namespace FenvoRo
{
    public partial class Global_asax
    {
        public static partial class Search
        {
            /// <summary>The search reads the multiple users from MultipleUsers on each search, so new ones are found at once: nothing is held to reload.</summary>
            public static Task LoadMultipleUsers(bool reload) => Task.CompletedTask;

            /// <summary>The search reads the groups of multiple users from Students on each search: nothing is held to reload.</summary>
            public static Task LoadMultipleUsersGroups(bool reload) => Task.CompletedTask;
        }
    }
}
