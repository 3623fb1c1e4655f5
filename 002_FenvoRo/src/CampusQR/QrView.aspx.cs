/*
 * Displays a rotating campus QR code. Each pre-render encrypts "location|timestamp" with the
 * shared QrCrypto and shows it as a ums-app link in the barcode control. It also registers a
 * random four-digit manual code and displays that code alongside. The location comes from the
 * query string, or is "default" when there is none. A timer triggers refreshes at the configured
 * interval.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace FenvoRo
{
    public partial class QrView : UMSPage
    {
        private string location = "";

		public QrView() : base(false)
		{
            this.Load += new EventHandler(Page_Load);
		}
		protected void Page_Load(object sender, EventArgs e)
		{
            if (Request.QueryString.Count > 0)
            {
                this.location = Request.QueryString["location"];
            }
            else
            {
                this.location = "default";
            }
            // RefreshTimer is in seconds and the timer control takes milliseconds, so 30 becomes
            // 30000.
            this.timerRefresh.Interval = Global_asax.QrCrypto.RefreshTimer * 1000;
        }

        protected async void RadQRCode_PreRender(object sender, EventArgs e)
        {
            // The timestamp has second resolution, so two renders within the same second encrypt
            // identical text.
            string dt = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
            var res = Global_asax.QrCrypto.Encrypt($"{location}|{dt}");
            var countCode = NextManualCode().ToString("0000");
            // The code is registered before it is displayed, so it can be looked up as soon as it
            // appears.
            await Global_asax.QrCrypto.AddCode(countCode);
            this.RadQRCode.Text = "ums-app://umsapp/?qrcode=" + res;
            this.lblEncodedText.Text = res;
            this.lblLastUpdated.Text = "Last updated: " + DateTime.Now.ToString("dd-MM-yyyy HH:mm");
            this.lblManualCode.Text = countCode;

        }

        private static int NextManualCode()
        {
            byte[] bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            // Taking the modulus by 9999 gives 0 to 9998, and "0000" pads the result. For example,
            // 42 becomes "0042".
            return (int)(BitConverter.ToUInt32(bytes, 0) % 9999);
        }

        protected void timerRefresh_Tick(object sender, EventArgs e)
        {
            // Each tick posts back, so the page lifecycle runs again and RadQRCode_PreRender
            // issues a fresh code.
            this.radAjaxPanel.DataBind();
        }

    }
}
