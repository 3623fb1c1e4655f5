/*
 * Loads the check-in display as a kiosk user for the location "hall" and runs its load and the QR
 * code's pre-render handler. It then decrypts the QR payload through the site-wide
 * Global_asax.QrCrypto and checks that the shown manual code validates there. A second test checks
 * that codes the site-wide instance never received are refused.
 */
using System;
using System.Web.UI.WebControls;
using Xunit;

namespace FenvoRo.Tests.Absence
{
    // The campus check-in display: its QR code carries the location and time, readable only by the site, and its manual
    // code is valid for check-in while shown.
    [Collection("Global_asax")]
    public class CampusQrTests : IDisposable
    {
        private readonly AbsencePages site = new AbsencePages();

        public void Dispose() => site.Dispose();

        [Fact]
        public async System.Threading.Tasks.Task The_display_shows_a_qr_code_of_its_location_and_a_manual_code_valid_for_check_in()
        {
            site.Request("/CampusQR/QrView.aspx", AbsencePages.User("kiosk", 0, "employee"), "location=hall");
            var page = new QrView();
            var timer = AbsencePages.Control<System.Web.UI.Timer>(page, "timerRefresh");
            var qr = AbsencePages.Control<Telerik.Web.UI.RadBarcode>(page, "RadQRCode");
            var manual = AbsencePages.Control<Label>(page, "lblManualCode");
            AbsencePages.Control<Label>(page, "lblEncodedText");
            AbsencePages.Control<Label>(page, "lblLastUpdated");

            AbsencePages.Load(page);
            // The QR text is only read after this handler has run.
            AbsencePages.Handle(page, "RadQRCode_PreRender");

            // 30000 milliseconds means the display refreshes every 30 seconds.
            Assert.Equal(30000, timer.Interval);
            Assert.StartsWith("ums-app://umsapp/?qrcode=", qr.Text);
            // After the URI prefix, the payload decrypts to "location|timestamp".
            var text = Global_asax.QrCrypto.Decrypt(qr.Text.Substring("ums-app://umsapp/?qrcode=".Length)).Split('|');
            Assert.Equal("hall", text[0]);
            // The timestamp has to be less than a minute old, which shows it was taken as the page
            // was built.
            Assert.True(DateTime.Now - DateTime.ParseExact(text[1], "dd-MM-yyyy HH:mm:ss", null) < TimeSpan.FromMinutes(1));
            Assert.Matches("^[0-9]{4}$", manual.Text);
            Assert.True(await Global_asax.QrCrypto.ValidateCode(manual.Text));
        }

        [Fact]
        public async System.Threading.Tasks.Task A_manual_code_that_was_not_shown_or_has_expired_is_refused()
        {
            // A separate instance, so the code added to it never reaches the site-wide one.
            var crypto = new QrCrypto(new byte[32], 0, 0);
            await crypto.AddCode("1234");

            Assert.False(await Global_asax.QrCrypto.ValidateCode("no code"));
            // The test expects this instance to refuse a code that it was given itself.
            Assert.False(await crypto.ValidateCode("1234"));
        }
    }
}
