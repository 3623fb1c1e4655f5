/*
 * Reads every LendingItems row for one user into LendingItem objects, oldest lending date first,
 * with one parameterised query on the caller's open connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using ELDANOR.Common;
using ELDANOR.Data.Models.Lending;

namespace ELDANOR.Data.Controllers
{
    public static class Lending
    {
        /// <summary>The items lent to the user (LendingItems), by lending date.</summary>
        public static List<LendingItem> GetLendingItems(DbConnection connection, string userName)
        {
            var items = new List<LendingItem>();
            var command = connection.CreateCommand();
            command.CommandText = @"
Select Title, LendingType, LendingDate, ReturnDate, Recalled
From LendingItems
Where
(UserName = @UserName)
Order By LendingDate";
            var parameter = command.CreateParameter();
            parameter.ParameterName = "@UserName";
            parameter.Value = userName;
            command.Parameters.Add(parameter);
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // ReturnDate stays null for a NULL column and Recalled is false for NULL. A
                    // NULL Title becomes an empty string. LendingType is the stored integer cast
                    // to the enum, so a number outside the enum's members still becomes a value of
                    // that type.
                    items.Add(new LendingItem
                    {
                        Title = Convert.ToString(reader["Title"]),
                        LendingType = (LendingType)Convert.ToInt32(reader["LendingType"]),
                        LendingDate = Convert.ToDateTime(reader["LendingDate"]),
                        ReturnDate = reader["ReturnDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(reader["ReturnDate"]),
                        Recalled = reader["Recalled"] != DBNull.Value && Convert.ToBoolean(reader["Recalled"])
                    });
                }
            }
            return items;
        }
    }
}
