using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GuardianWebCore.Models;

namespace GuardianWebCore
{
    /// <summary>The sites' settings (PAP_Settings), loaded once at start.</summary>
    public static class Settings
    {
        private static List<WebsiteSettings> webSettings;

        /// <summary>Why the settings could not be loaded (no valid licence, no site row), shown where the settings are read.</summary>
        public static string LoadError { get; private set; }

        public static List<WebsiteSettings> WebSettings
        {
            get => webSettings ?? throw new InvalidOperationException(LoadError ?? "The website settings are not loaded.");
            set => webSettings = value;
        }

        public static async Task Load()
        {
            try
            {
                WebSettings = await WebsiteSettings.LoadWebsiteSettings();
                LoadError = null;
            }
            catch (Exception ex)
            {
                LoadError = ex.Message;
                throw;
            }
        }

        public static class UserManagement
        {
            /// <summary>This server's offset from UTC as SQL Server writes it ("+01:00").</summary>
            public static string TimeZoneOffsetString => DateTimeOffset.Now.ToString("zzz");
        }
    }
}
