/*
 * Code-behind for a user control that holds two modal popups, one for sending SMS and one for
 * printing. Each popup is a trigger button, a panel, an iframe and an AjaxControlToolkit
 * ModalPopupExtender. The Load handler is empty, so none of these controls is set up on the server
 * here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;

namespace FenvoRo
{
    public class PopupControls : System.Web.UI.UserControl
    {
        protected Button ShowSendSMSPopupButton;
        protected Panel SendSMSPopup;
        protected HtmlIframe iframe_holder_SMS;
        protected ModalPopupExtender SendSMSPopupDialog;

        protected Button ShowPrintButton;
        protected Panel PrintPopup;
        protected HtmlIframe iframe_holder_print;
        protected ModalPopupExtender PrintPopupDialog;

        public PopupControls()
        {
            this.Load += new EventHandler(Page_Load);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

    }
}
