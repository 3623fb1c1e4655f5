/*
 * Checks LicenseManager.Decrypt on the stored license. With no LicenseKeys row it throws
 * ELDANORException with LicenseNotFoundException. With a row whose signature does not verify, it
 * throws a plain Exception and loads no license types.
 */
using System;
using System.Threading.Tasks;
using ELDANOR.Data.Controllers;
using Xunit;

namespace ELDANOR.Data.Tests
{
    public class LicenseManagerTests
    {
        [Fact]
        public async Task No_stored_key_is_reported_with_its_code()
        {
            using var db = new TestDatabase();

            var ex = await Assert.ThrowsAsync<ELDANORException>(() => new LicenseManager().Decrypt(db.Connection));

            Assert.Equal(ELDANORExceptionCode.LicenseNotFoundException, ex.ExceptionCode);
        }

        [Fact]
        public async Task A_key_whose_signature_does_not_verify_is_refused()
        {
            using var db = new TestDatabase();
            var text = "1" + Environment.NewLine + "Skolen" + Environment.NewLine + "" + Environment.NewLine + "1¤";
            db.Execute("INSERT INTO LicenseKeys (LicenseKey, CustomerID, CompanyName, License, LicenseText, Version) VALUES ('K', 7, 'Skolen', @sign, @text, 2)",
                ("sign", Convert.ToBase64String(new byte[512])), ("text", text));
            var manager = new LicenseManager();

            // Assert.ThrowsAsync matches the exact type, so this expects Exception itself and not
            // a subtype.
            var ex = await Assert.ThrowsAsync<Exception>(() => manager.Decrypt(db.Connection));

            Assert.Equal("Failed to verify license key", ex.Message);
            // A failed verification leaves LicenseTypesList empty, so DoesLicenseExist reports
            // false for App.
            Assert.Empty(manager.LicenseTypesList);
            Assert.False(manager.DoesLicenseExist(ELDANOR.Licenses.LicenseTypes.App));
        }
    }
}
