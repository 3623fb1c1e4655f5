using System;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace UserManagement
{
    // Multiple (mass) users: their place among the site's users.
    public partial class UserManagement
    {
        /// <summary>
        /// Puts the multiple users (MultipleUsers) among the site's users (Students, user type 2) under their template, their group
        /// as their activity, with the template's domain (FQDNAddUser) and their initial password: those not there yet, or all anew
        /// when replaceAll is set. A multiple user without a domain gets his template's.
        /// </summary>
        public async Task CopyMultipleUsersToTables(bool replaceAll, SqlConnection LocalSQLDBConnection)
        {
            var command = new SqlCommand((replaceAll ? "Delete From Students Where UserTypes_ID = 2\r\n" : "") + @"
Update MultipleUsers Set UserDomain = (Select FQDNAddUser From ConfigurationTable Where ConfigurationTable.Number = MultipleUsers.ConfigurationTable_ID)
Where UserDomain Is Null

Insert Into Students (Studienr, FullName, UserDomain, InitialPassword, Aktivitet, Kort_betegnelse, TemplateNumber, PrimaryTemplateNumber, UserTypes_ID)
Select MultipleUsers.UserName, MultipleUsers.UserName, MultipleUsers.UserDomain, MultipleUsers.InitialPassword, MultipleUsers.GroupName, MultipleUsers.GroupName,
    MultipleUsers.ConfigurationTable_ID, MultipleUsers.ConfigurationTable_ID, 2
From MultipleUsers
Where MultipleUsers.UserName Not In (Select Studienr From Students Where Studienr Is Not Null)
", LocalSQLDBConnection);
            await command.ExecuteNonQueryAsync();
        }
    }
}
