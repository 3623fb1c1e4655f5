using System;
using System.Collections.Generic;
using GuardianMVC.Models.Settings;

namespace GuardianMVC
{
    /// <summary>The sites' settings (PAP_Settings), loaded at start.</summary>
    public static class Settings
    {
        private static List<WebsiteSettings> webSettings;

        /// <summary>Why the settings could not be loaded (no valid licence, no site row), told where the settings are read.</summary>
        public static string LoadError { get; set; }

        public static List<WebsiteSettings> WebSettings
        {
            get { return webSettings ?? throw new InvalidOperationException(LoadError ?? "The website settings are not loaded."); }
            set { webSettings = value; }
        }
    }
}
