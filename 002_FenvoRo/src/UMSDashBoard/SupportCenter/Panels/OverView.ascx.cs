/*
 * Renders one server's status panel from random figures. Each load draws counts, a license state
 * and fault flags, writes them into the labels and then colours the panel by severity. The host
 * page sets ServerID before the control loads, and it is used only in the server name text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace FenvoRo {
	public class ServerOverView : System.Web.UI.UserControl {
		protected HtmlGenericControl panel;
		protected Label ServerName;
		protected HtmlGenericControl Failsafe;
		protected HtmlGenericControl missing_unilogins;
		protected HtmlGenericControl jobstatus;
		protected HtmlGenericControl servicestatus;
		protected HtmlGenericControl license_valid;
		protected Label license_valid_text;
		protected HtmlGenericControl license_expires_soon;
		protected Label license_expires_soon_text;
		protected HtmlGenericControl license_expired;
		protected Label license_expired_text;
		protected Label activity_count;
		protected Label student_count;
		protected Label employee_count;
		protected Label template_count;
		protected Label login_count;

		public int ServerID { get; set; }
		readonly Random random = new Random();

		public ServerOverView() {
			Load += Page_Load;
		}

		protected void Page_Load(object sender, EventArgs e) {
			DoStuff();
		}

		public void DoStuff() {
			// Each problem found below adds one to one of these counters, and errors outweigh
			// warnings when the panel colour is picked at the end.
			int warning = 0;
			int errors = 0;
			int failsafe_down = random.Next(0, 1);
			int unilogins_missing = random.Next(0, 1);
			int license_Q = random.Next(1, 3);
			int actcount = random.Next(10, 10000);
			int studentcount = random.Next(200, 5000);
			int employeecount = random.Next(20, 350);
			int templatecount = random.Next(7, 35);
			int logincount = random.Next(15, 450);
			// N0 adds group separators and no decimals, so 4321 shows as 4,321 under an English
			// culture.
			activity_count.Text = String.Format("{0:N0}", actcount);
			student_count.Text = String.Format("{0:N0}", studentcount);
			employee_count.Text = String.Format("{0:N0}", employeecount);
			template_count.Text = String.Format("{0:N0}", templatecount);
			login_count.Text = String.Format("{0:N0}", logincount);

			switch (license_Q) {
				case 1:
					license_valid_text.Text = "License is valid to " + DateTime.Now.AddMonths(6).ToShortDateString();
					license_valid.Visible = true;
					break;
				case 2:
					license_expires_soon_text.Text = "License expires in " + random.Next(1, 14).ToString() + " days!";
					license_expires_soon.Visible = true;
					// An expiring license counts as a warning, while an expired one below counts
					// as an error.
					warning++;
					break;
				case 3:
					license_expired_text.Text = "License have expired";
					license_expired.Visible = true;
					errors++;
					break;
			}

			ServerName.Text = "SERVER01 - Talratec HF & VUC center" + ServerID.ToString();
			if (failsafe_down == 1) {
				Failsafe.Visible = true;
				errors++;
			}

			if (unilogins_missing == 1) {
				missing_unilogins.Visible = true;
				warning++;
			}

			// Red wins over yellow: one error with two warnings still gives panel-red, and green
			// needs both counters at zero.
			if (errors > 0) {
				panel.Attributes["class"] = "panel panel-red";
			} else if (warning > 0) {
				panel.Attributes["class"] = "panel panel-yellow";
			} else {
				panel.Attributes["class"] = "panel panel-green";
			}
		}
	}
}
