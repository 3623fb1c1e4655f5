using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace UserManagement
{
    // Guest users: their passwords, their place among the site's users (Students), the service account of their domain.
    public partial class UserManagement
    {
        /// <summary>A new password for a user (made as GeneratePassword makes them); the domain, template and flag do not change it.</summary>
        public async Task<string> GeneratePassword(string userName, string domain, string template, bool storeAsInitialPassword, SqlConnection LocalSQLDBConnection) =>
            (await GeneratePassword(new List<string> { userName }, !storeAsInitialPassword || LocalSQLDBConnection == null, LocalSQLDBConnection)).First().Value;

        /// <summary>
        /// Puts the guest users (GuestUsers) among the site's users (Students, user type 3) under their template, with their full names,
        /// domain (the template's FQDNAddUser) and initial password: those not there yet, or all anew when replaceAll is set.
        /// </summary>
        public async Task CopyGuestUsersToTables(bool replaceAll, SqlConnection LocalSQLDBConnection)
        {
            var command = new SqlCommand((replaceAll ? "Delete From Students Where UserTypes_ID = 3\r\n" : "") + @"
Insert Into Students (Studienr, FullName, UserDomain, InitialPassword, TemplateNumber, PrimaryTemplateNumber, UserTypes_ID)
Select GuestUsers.UserName, GuestUsers.FirstName + ' ' + GuestUsers.LastName, ConfigurationTable.FQDNAddUser,
    GuestUsers.InitialPassword, GuestUsers.ConfigurationTable_ID, GuestUsers.ConfigurationTable_ID, 3
From GuestUsers
Join ConfigurationTable On (ConfigurationTable.Number = GuestUsers.ConfigurationTable_ID)
Where GuestUsers.UserName Not In (Select Studienr From Students Where Studienr Is Not Null)
", LocalSQLDBConnection);
            await command.ExecuteNonQueryAsync();
        }

        /// <summary>The service account of a domain (DomainAccounts) by the domain's name.</summary>
        public ELDANOR.Common.DomainAccount GetDomainAccount(string domain)
        {
            using (var connection = Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                var command = new SqlCommand("Select Top 1 Domain, UserName, Password From DomainAccounts Where Domain = @Domain", connection);
                command.Parameters.AddWithValue("@Domain", domain ?? "");
                using (var reader = command.ExecuteReader())
                    return reader.Read()
                        ? new ELDANOR.Common.DomainAccount { Domain = Convert.ToString(reader["Domain"]), Username = Convert.ToString(reader["UserName"]), Password = Convert.ToString(reader["Password"]) }
                        : null;
            }
        }
    }
}
