/*
 * Builds the support center dashboard, open only to signed-in users who hold at least one of four
 * admin flags. Page_Load checks the session user and sends others to the login page or the
 * logged-in start page. It then adds a tag that reloads the page every five minutes and calls
 * Dostuff. Dostuff loads one OverView.ascx control per server, spreads the controls over one, two
 * or three columns, and shows only the matching holder.
 */
using System;
using MSystem = System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ELDANOR.Data.Models;
namespace FenvoRo {
	public class UmsDashBoard_Center : UMSPage {
		protected HtmlGenericControl Servers_Holder_2To3;
		protected PlaceHolder OneColumnOnly;
		protected HtmlGenericControl Servers_Holder_4To6;
		protected PlaceHolder FirstColumnOfTwo;
		protected PlaceHolder SecondColumnOfTwo;
		protected HtmlGenericControl Servers_Holder_6OrMore;
		protected PlaceHolder FirstColumnOfThree;
		protected PlaceHolder SecondColumnOfThree;
		protected PlaceHolder ThirdColumnOfThree;

		public UmsDashBoard_Center() : base(true) {
			Load += Page_Load;
		}
		protected void Page_Load(object sender, EventArgs e) {
			UMSDashboardObject DashboardStat = (UMSDashboardObject)Session["DashboardStat"];
			ELDANOR.Data.Models.UserVariables MyUserVariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
			//If this fails send to login page
			if (MyUserVariables == null) {
				Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
				Server.Transfer("/Login/Default.aspx");
				return;
			}
			// Access is refused only when all four flags are false; any single one lets the user
			// in.
			if (MyUserVariables.GlobalAdmin == false & MyUserVariables.WelcomeAdmin == false & MyUserVariables.EmployeeSick_Admin == false & MyUserVariables.EmployeeSick_Statistics_Group == false) {
				Server.Transfer("/LoggedIn/Default.aspx");
			}


			//Automatically refresh page every 5 minutes
			HtmlMeta meta = new HtmlMeta();
			meta.Attributes.Add("http-equiv", "REFRESH");
			// The content is the delay in seconds, then the target: 300 s is five minutes, and the
			// target is this page's full URL with its query string.
			meta.Attributes.Add("content", "300;URL='" + System.Web.HttpContext.Current.Request.Url.ToString() + "'");
			Page.Header.Controls.Add(meta);

			Dostuff();
		}

		public void Dostuff() {
			int NumberOfServers = 9;
			switch (NumberOfServers) {
				case 2:
				case 3:
					//Add all overview panels to one column
					for (int i = 1; i <= NumberOfServers; i++) {
						ServerOverView ahc = (ServerOverView)LoadControl("/UMSDashBoard/SupportCenter/Panels/OverView.ascx");
						ahc.ServerID = i;
						OneColumnOnly.Controls.Add(ahc);
					}
					Servers_Holder_2To3.Visible = true;
					break;
				case 4:
				case 5:
				case 6:
					//Add overview panels to either left or right panel
					for (int i = 1; i <= NumberOfServers; i++) {
						ServerOverView ahc = (ServerOverView)LoadControl("/UMSDashBoard/SupportCenter/Panels/OverView.ascx");
						ahc.ServerID = i;
						// Even numbers go to the first column and odd numbers to the second, so 5
						// servers give the first column 2 and 4, and the second column 1, 3 and 5.
						if ((i % 2) == 0) {
							FirstColumnOfTwo.Controls.Add(ahc);
						} else {
							SecondColumnOfTwo.Controls.Add(ahc);
						}
					}
					Servers_Holder_4To6.Visible = true;
					break;
				// Any count outside 2 to 6, including 0, 1 or more than 6, lands here.
				default:
					//Add overview panels to either left, middle or right panel
					for (int i = 1; i <= NumberOfServers; i++) {
						ServerOverView ahc = (ServerOverView)LoadControl("/UMSDashBoard/SupportCenter/Panels/OverView.ascx");
						ahc.ServerID = i;
						// The remainder picks the column: 0 goes first, 1 second, 2 third. So 9
						// servers give first 3, 6, 9; second 1, 4, 7; third 2, 5, 8.
						if ((i % 3) == 0) {
							FirstColumnOfThree.Controls.Add(ahc);
						} else if ((i % 3) == 1) {
							SecondColumnOfThree.Controls.Add(ahc);
						} else {
							ThirdColumnOfThree.Controls.Add(ahc);
						}
					}
					Servers_Holder_6OrMore.Visible = true;
					break;
			}
		}
	}
}
