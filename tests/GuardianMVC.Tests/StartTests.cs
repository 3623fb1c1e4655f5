/*
 * Checks MvcApplication.LoadSettings against a settings row with no licence key and against one
 * whose licence check fails; either way LoadError is set and indexing Settings.WebSettings throws
 * InvalidOperationException in place of the entry GuardianSite installed.
 */
using System;
using GuardianMVC.Models.Settings;
using Xunit;

namespace GuardianMVC.Tests
{
    // The site's start: the settings loader checks the licence, and without one every page that reads the settings is refused.
    public class StartTests : GuardianSite
    {
        private const string SettingsRow = @"INSERT INTO PAP_Settings (LanguageID, DefaultDomain, HostHeaderName, USMHomePageTitleDK, USMHomePageTitleUS, HeadLineDK, HeadLineUS,
    SchoolName, DisplayName, Address, SupportMail, PhoneNumber, LegalNotice, SQLSentence, ShowStudentsAsPupil, Absence_ShowIllegal, Absence_ShowLate,
    Absence_ShowLegal, AllowCPR, ShowImages, LanguageCenter, TimeIntervalForCalculation, LogoFileName, LicenseKeys_ID)
VALUES (0, '', '127.0.0.1', '', '', '', '', '', 'Skolen', '', '', '', '', '', 0, 1, 1, 1, 1, 1, 0, 1, '', @Key)";

        [Fact]
        public void Without_a_licence_key_the_settings_stay_unloaded_and_reading_them_tells_why()
        {
            Execute(SettingsRow, new { Key = DBNull.Value });

            MvcApplication.LoadSettings();

            Assert.Equal("License not found in database", Settings.LoadError);
            Assert.Equal("License not found in database", Assert.Throws<InvalidOperationException>(() => Settings.WebSettings[0]).Message);
        }

        [Fact]
        public void A_key_whose_signature_fails_is_refused_too()
        {
            Execute("INSERT INTO LicenseKeys (LicenseKey, CustomerID, CompanyName, License, LicenseText, Version) VALUES ('K1', 1, 'Skolen', @License, @Text, 2)",
                new { License = Convert.ToBase64String(new byte[512]), Text = "Skolen\r\n1\r\n\r\n0¤\r\n1¤" });
            // Key 1 relies on the LicenseKeys row above being the first one in the fresh database.
            Execute(SettingsRow, new { Key = 1 });

            MvcApplication.LoadSettings();

            // Only that an error was recorded is checked here, not its text.
            Assert.NotNull(Settings.LoadError);
            Assert.Throws<InvalidOperationException>(() => Settings.WebSettings[0]);
        }
    }
}
