/*
 * Reads the site's app look and a user's notification subscriptions, and writes the subscriptions.
 * Each method runs one command on the caller's open connection and reads at most the first row.
 * GetSubscription returns the same command type that UpdateSubscription stores.
 */
using System.Data.Common;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.App;
using ELDANOR.Data.Models.Settings;

namespace ELDANOR.Data.Controllers
{
    /// <summary>The app's settings: the site's colours and pictures (AppImages) and the user's notification subscriptions (SubScriptions).</summary>
    public static class Settings
    {
        /// <summary>The pictures the app shows: the log-in background, the logo, the menu background.</summary>
        public enum ImageResource
        {
            /// <summary>
            /// Stored in AppImages.Resource as the member's integer (AppLogin 0, AppLogo 1, AppMenu
            /// 2), so reordering or inserting members changes which picture each one reads.
            /// </summary>
            AppLogin,
            AppLogo,
            AppMenu
        }

        public static AppTheme GetAppColors(DbConnection connection, int webSettingsId)
        {
            var command = connection.CreateCommand();
            command.CommandText = "Select AppColorPrimary, AppColorSecondary From UMSWebGeneralSettings Where ID = @ID";
            command.Parameters.Add(new SqlParameter("@ID", webSettingsId));
            using (var reader = command.ExecuteReader())
            {
                // No settings row with the given ID gives null, not an empty theme. Colour columns
                // that are NULL become null strings.
                if (!reader.Read()) return null;
                return new AppTheme { ColorPrimary = reader["AppColorPrimary"] as string, ColorSecondary = reader["AppColorSecondary"] as string };
            }
        }

        /// <summary>The picture and when it was last changed; null when the site has none.</summary>
        public static (byte[] Image, System.DateTime LastChanged)? GetImage(DbConnection connection, ImageResource resource)
        {
            var command = connection.CreateCommand();
            command.CommandText = "Select Image, LastChanged From AppImages Where Resource = @Resource";
            command.Parameters.Add(new SqlParameter("@Resource", (int)resource));
            using (var reader = command.ExecuteReader())
            {
                // No row, or a row whose Image is NULL, gives null. LastChanged is cast directly,
                // so it must not be NULL when Image is set.
                if (!reader.Read() || reader["Image"] == System.DBNull.Value) return null;
                return ((byte[])reader["Image"], (System.DateTime)reader["LastChanged"]);
            }
        }

        public static UpdateSubscriptionCommand GetSubscription(DbConnection connection, string username)
        {
            var command = connection.CreateCommand();
            command.CommandText = "Select AppSubGrades, AppSubNews, AppSubTimeTable, AppSubTimeTableChanges, AppSubTimeTableHoursBefore From SubScriptions Where UserName = @UserName";
            command.Parameters.Add(new SqlParameter("@UserName", username));
            using (var reader = command.ExecuteReader())
            {
                // A user without a row gets a newly constructed command with that type's defaults.
                if (!reader.Read()) return new UpdateSubscriptionCommand();
                // Each NULL column falls back to false, and to 0 for the hours-before value.
                return new UpdateSubscriptionCommand
                {
                    AppSubGrades = reader["AppSubGrades"] as bool? ?? false,
                    AppSubNews = reader["AppSubNews"] as bool? ?? false,
                    AppSubTimeTable = reader["AppSubTimeTable"] as bool? ?? false,
                    AppSubTimeTableChanges = reader["AppSubTimeTableChanges"] as bool? ?? false,
                    AppSubTimeTableHoursBefore = reader["AppSubTimeTableHoursBefore"] as int? ?? 0
                };
            }
        }

        public static void UpdateSubscription(DbConnection connection, string username, UpdateSubscriptionCommand subscription)
        {
            var command = connection.CreateCommand();
            // Deletes every row for the user and then inserts one, so the user ends with a single
            // row whether or not one existed before. Both statements run as one batch in a single
            // ExecuteNonQuery.
            command.CommandText = @"
Delete From SubScriptions Where UserName = @UserName;
Insert Into SubScriptions (UserName, AppSubGrades, AppSubNews, AppSubTimeTable, AppSubTimeTableChanges, AppSubTimeTableHoursBefore)
Values (@UserName, @AppSubGrades, @AppSubNews, @AppSubTimeTable, @AppSubTimeTableChanges, @AppSubTimeTableHoursBefore)";
            command.Parameters.Add(new SqlParameter("@UserName", username));
            command.Parameters.Add(new SqlParameter("@AppSubGrades", subscription.AppSubGrades));
            command.Parameters.Add(new SqlParameter("@AppSubNews", subscription.AppSubNews));
            command.Parameters.Add(new SqlParameter("@AppSubTimeTable", subscription.AppSubTimeTable));
            command.Parameters.Add(new SqlParameter("@AppSubTimeTableChanges", subscription.AppSubTimeTableChanges));
            command.Parameters.Add(new SqlParameter("@AppSubTimeTableHoursBefore", subscription.AppSubTimeTableHoursBefore));
            command.ExecuteNonQuery();
        }
    }
}
