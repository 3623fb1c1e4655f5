/*
 * Reads the app menus a user may see. The query joins each menu to the user's own sort order, and
 * the loop drops any menu whose licence type the licence manager reports as absent. The list is
 * built in one pass and returned in the query's order.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.App;
using ELDANOR.Licenses;

namespace ELDANOR.Data.Controllers.App
{
    /// <summary>The app's menus (AppMenus) a user has: those the site's licence holds, in the user's own order (AppMenuOrder) where the user set one.</summary>
    public static class Menu
    {
        public static List<MenuType> GetMenuOrder(DbConnection connection, string username, LicenseManager licenseManager)
        {
            var command = connection.CreateCommand();
            // IsNull takes the user's SortOrder when an AppMenuOrder row exists and the menu's
            // default otherwise: a menu with default 5 that the user set to 1 comes first. Equal
            // orders fall back to ID.
            command.CommandText = @"
Select AppMenus.ID, AppMenus.Name, AppMenus.LicenseType, IsNull(AppMenuOrder.SortOrder, AppMenus.SortOrder) As SortOrder
From AppMenus
Left Join AppMenuOrder On AppMenuOrder.AppMenus_ID = AppMenus.ID And AppMenuOrder.UserName = @UserName
Order By SortOrder, AppMenus.ID";
            command.Parameters.Add(new SqlParameter("@UserName", username));
            var menus = new List<MenuType>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // A NULL LicenseType means the menu needs no licence and is always kept.
                    if (reader["LicenseType"] != System.DBNull.Value && !licenseManager.DoesLicenseExist((LicenseTypes)System.Convert.ToInt32(reader["LicenseType"])))
                    {
                        continue;
                    }
                    menus.Add(new MenuType { ID = System.Convert.ToInt32(reader["ID"]), Name = reader["Name"].ToString(), SortOrder = System.Convert.ToInt32(reader["SortOrder"]) });
                }
            }
            return menus;
        }
    }
}
