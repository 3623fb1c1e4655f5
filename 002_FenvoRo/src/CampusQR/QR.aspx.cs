/*
 * A page with an empty load handler that exposes the shared QR refresh timer, converted from
 * seconds to milliseconds, as RefreshInterval.
 */
using System;

namespace FenvoRo
{
    public class QR : UMSPage
    {
        public QR() : base(false)
        {
            this.Load += new System.EventHandler(Page_Load);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public int RefreshInterval => Global_asax.QrCrypto.RefreshTimer * 1000;
    }
}
