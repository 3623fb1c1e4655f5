/*
 * Runs a page for creating, editing and deleting guest accounts, either one at a time from the
 * form fields or in bulk from an uploaded semicolon-separated file. Page_Load checks the session
 * and licences and fills the template list. When the query string asks for edit or delete, it
 * loads the accounts selected in Session["SelectedObjects"] into a per-path DataTable kept in
 * session. Creation inserts a GuestUsers row under a name built from the template's prefix and
 * counter, stores the phone number and a log row, and for starts no later than tomorrow launches
 * an external program and polls the directory until the account appears. If the account never
 * appears, the row is deleted again. The selected template drives most queries, and the session
 * keys UserVariables and CSVUsers carry state between postbacks; CSV rows gain the generated user
 * name and password so the SMS step can use them.
 */
using Telerik.Web.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo;

namespace FenvoRo
{
	/// <summary>
	/// Code-behind whose protected fields are bound by name to the controls declared in the page
	/// markup, so a field and its control ID have to change together.
	/// </summary>
	public class GuestUser : UMSPage
	{
		protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
		protected System.Web.UI.HtmlControls.HtmlGenericControl MainContent;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.ScriptManager ToolkitScriptManager1;
		protected System.Web.UI.WebControls.ImageButton CloseButton;
		protected System.Web.UI.WebControls.Label HeaderLbl;
		protected System.Web.UI.WebControls.TextBox MergeLetterID;
		/// <summary>
		/// Holds the selected template's maximum duration in days; both click handlers parse it as
		/// the upper bound for end date minus start date.
		/// </summary>
		protected System.Web.UI.WebControls.Label MaxDaysLabel;
		protected System.Web.UI.WebControls.Label DayTextLbl;
		/// <summary>
		/// Carries the generated or loaded user name across postbacks; the create, modify, SMS and
		/// print handlers all read it.
		/// </summary>
		protected System.Web.UI.WebControls.Label UserNameLabel;
		/// <summary>
		/// Holds the initial password shown in the result text and sent in the single-user SMS.
		/// </summary>
		protected System.Web.UI.WebControls.Label UserPasswordLabel;
		protected System.Web.UI.WebControls.Label HelpLbl;
		protected System.Web.UI.WebControls.Label SelectTemplateLbl;
		/// <summary>
		/// Its Text is the template name passed to most queries in this class, so changing the
		/// selection changes which configuration row every lookup uses.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList TemplatesDropDownList;
		/// <summary>
		/// Visible only when the selected template allows CSV import and the page is not in edit
		/// mode, as set by UpdateTemplateInfo.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTableRow ImportCSVRow;
		protected System.Web.UI.WebControls.Label SelectCSVLbl;
		protected System.Web.UI.WebControls.TextBox CSVFilenameTextBox;
		protected System.Web.UI.WebControls.Button btnSelectFile;
		protected System.Web.UI.WebControls.Label NameLbl;
		protected System.Web.UI.WebControls.TextBox FirstNameTextBox;
		protected System.Web.UI.WebControls.TextBox LastNameTextBox;
		protected System.Web.UI.WebControls.Label lblCompanyName;
		protected System.Web.UI.WebControls.TextBox CompanyTextBox;
		protected System.Web.UI.WebControls.Label lblMobileNumber;
		/// <summary>
		/// Mobile number input; a value equal to the translated enter_mobile_number text counts as
		/// no number.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox lblMobileNumberTextBox;
		protected System.Web.UI.WebControls.Label lblEmail;
		protected System.Web.UI.WebControls.TextBox txtEmail;
		protected System.Web.UI.WebControls.Label DateRange;
		protected System.Web.UI.WebControls.TextBox StartDate;
		protected System.Web.UI.WebControls.Image StartDateImageButton;
		protected System.Web.UI.WebControls.TextBox EndDate;
		protected System.Web.UI.WebControls.Image EndDateImageButton;
		protected System.Web.UI.WebControls.Label lblComment;
		protected System.Web.UI.WebControls.TextBox CommentTextBox;
		protected System.Web.UI.HtmlControls.HtmlTableRow ResendSMSRow;
		protected System.Web.UI.WebControls.CheckBox ReSendSMSChkbox;
		protected System.Web.UI.WebControls.Label ResendSMSLbl;
		/// <summary>
		/// Its DataSource holds the DataTable built by Init_ResultView, which MakeRecipientList
		/// fills and stores in session.
		/// </summary>
		protected System.Web.UI.WebControls.GridView ResultGridView;
		protected System.Web.UI.WebControls.Button CreateButton;
		protected System.Web.UI.WebControls.Button ModifyButton;
		protected System.Web.UI.WebControls.Button ChangeConfirmOK;
		protected System.Web.UI.WebControls.Panel ChangeConfirmPopup;
		protected System.Web.UI.WebControls.Label ConfirmHeaderText;
		protected System.Web.UI.WebControls.Label ConfirmText;
		protected System.Web.UI.WebControls.Button ChangeConfirm_Print;
		protected System.Web.UI.WebControls.Button ChangeConfirm_SendSMS;
		protected System.Web.UI.WebControls.Button ChangeConfirm_Close;
		/// <summary>
		/// Result dialog; every validation failure and every completed action sets ConfirmText and
		/// shows this popup.
		/// </summary>
		protected AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
		protected System.Web.UI.WebControls.Button ShowWaitPopup;
		protected System.Web.UI.WebControls.Panel WaitPopup;
		protected System.Web.UI.WebControls.Label WaitTextLbl;
		/// <summary>
		/// Wait popup that the handlers hide when they stop on an error or when the directory
		/// account has been found.
		/// </summary>
		protected AjaxControlToolkit.ModalPopupExtender WaitPopupDialog;
		protected Telerik.Web.UI.RadWindow radUploadCSVWindow;
		protected System.Web.UI.WebControls.Label CSVFileHelper;
		protected System.Web.UI.WebControls.Label lstCSVGuestUsers_FileHelp;
		/// <summary>
		/// Upload control whose temporary and target folders are set to the system temp folder on
		/// every request.
		/// </summary>
		protected Telerik.Web.UI.RadAsyncUpload radUploadCSV;
		protected System.Web.UI.WebControls.Button ReadGuestCSV;
		protected System.Web.UI.WebControls.Button SendSMSButton_Action;
		protected System.Web.UI.WebControls.Button PrintButton_Action;
		protected Telerik.Web.UI.RadCodeBlock rcbScripts;

        /// <summary>
        /// Attaches Page_Load to the Load event explicitly, so it runs through this subscription on
        /// each request.
        /// </summary>
        public GuestUser() : base(true)
        {
            Load += Page_Load;
        }
        /// <summary>
        /// All setup happens only on the first request; on postbacks only the upload folders are
        /// set and the button handlers do the work.
        /// </summary>
        protected async void Page_Load(object sender, EventArgs e)
		{
           

            // Set before the postback check so that ReadGuestCSV_Click finds the uploaded file in
            // the same folder it later reads and deletes.
            radUploadCSV.TemporaryFolder = System.IO.Path.GetTempPath();
            radUploadCSV.TargetFolder = System.IO.Path.GetTempPath();

            if (!IsPostBack)
			{
				// The UserVariables session entry is the login state; when it is missing, no user
				// is signed in.
				UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
                // Clears CSV rows left from an earlier visit, so CreateButton_Click takes the
                // single-user path unless a new file is read.
                Session.Remove("CSVUsers");
                if (UserVariablesObject == null)
				{
					// Remembers the requested path for the login page, then transfers to it on the
					// server without a new browser request.
					Session["FromHTTP"] = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
					Server.Transfer("/Login/Default.aspx");
					return;
				}
				else
				{
					Session["FromHTTP"] = "";
				}

                // WebSiteSettings is indexed by the user's site ID. Without the guest user
                // licence, a script replaces the whole top-level window with the error page.
                if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].GULicense)
				{
					Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
					Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
					return;
				}
				// A user in no guest user groups has no template to choose. Redirect with false
				// plus CompleteRequest ends the request without the thread abort that a plain
				// Redirect raises.
				if (UserVariablesObject.GU_Groups.Count == 0) {
					Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
					Response.Redirect("/ErrorMessage.aspx", false);
					Context.ApplicationInstance.CompleteRequest();
					return;
				}

				// The key is "dt" plus the page path, so each page using this scheme keeps its own
				// table; it is reset here and refilled by MakeRecipientList for edit or delete.
				Session["dt" + System.Web.HttpContext.Current.Request.Url.AbsolutePath] = null;
				// Must run before the edit branch, which overwrites these placeholder texts with
				// stored values.
				ChangeLanguage();
				// Defaults to today for both dates, in the dd-MM-yyyy form that the click handlers
				// later parse with the da-DK culture.
				StartDate.Text = DateTime.Today.ToString("dd-MM-yyyy");
				EndDate.Text = DateTime.Today.ToString("dd-MM-yyyy");
				// The list has to be filled before the edit branch sets SelectedValue and before
				// UpdateTemplateInfo reads the selection.
				LoadMemberOfGuestUserGroups();

				if (!string.IsNullOrEmpty(Request.QueryString["action"]))
				{
					// Deletes every account among the selected objects of type "G", then reloads
					// the top window with its own URL.
					if (Request.QueryString["action"].ToLower() == "delete")
					{
						Init_ResultView();
						await MakeRecipientList();
						DataTable dt = (DataTable)Session["dt" + System.Web.HttpContext.Current.Request.Url.AbsolutePath];
						foreach (DataRow row in dt.Rows) {
							// Each call writes a log row, starts the external cleanup, removes the
							// user's database rows and drops the user from the search index.
							await DeleteGuestUser(Convert.ToString(row["UserName"]));
						}
						Response.Write("<script>top.location.replace(top.location.href);</script>");
					}
					// Copies each selected account into the form; with several accounts selected,
					// the form ends up showing the last one read.
					if (Request.QueryString["action"].ToLower() == "edit")
					{
						Init_ResultView();
						await MakeRecipientList();
						// One connection serves the lookup for every selected user.
						using (var con = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
						{
							DataTable dt = (DataTable)Session["dt" + System.Web.HttpContext.Current.Request.Url.AbsolutePath];
							foreach (DataRow row in dt.Rows)
							{
								var userName = Convert.ToString(row["UserName"]);
								using (var cmd = new Microsoft.Data.SqlClient.SqlCommand(@"
SELECT GuestUsers.FirstName, GuestUsers.LastName, ConfigurationTable.Template, GuestUsers.StartDato, GuestUsers.EndDato, GuestUsers.CompanyName, GuestUsers.Remarks, GuestUsers.MailAddress 
FROM GuestUsers
JOIN ConfigurationTable ON GuestUsers.ConfigurationTable_ID = ConfigurationTable.Number 
Where
(UserName = @UserName)
", con))
								{
									cmd.Parameters.AddWithValue("UserName", userName);
									using (var rdr = cmd.ExecuteReader())
									{
										rdr.Read();
										FirstNameTextBox.Text = Convert.ToString(rdr["FirstName"]);
										// The inline colour is cleared only once a stored value is
										// in the field; fields still holding placeholder text keep
										// theirs, as the mobile and mail checks below show.
										FirstNameTextBox.Style["color"] = "";
										LastNameTextBox.Text = Convert.ToString(rdr["LastName"]);
										LastNameTextBox.Style["color"] = "";
										CompanyTextBox.Text = Convert.ToString(rdr["CompanyName"]);
										CompanyTextBox.Style["color"] = "";
										CommentTextBox.Text = Convert.ToString(rdr["Remarks"]);
										CommentTextBox.Style["color"] = "";

										// The number comes from ActivitiesSMSPhoneNumbers, not
										// GuestUsers; an empty result puts the placeholder back.
										lblMobileNumberTextBox.Text = GetMobilenumber(userName);
										if (string.IsNullOrEmpty(lblMobileNumberTextBox.Text))
										{
											lblMobileNumberTextBox.Text = Global_asax.GetTranslationText("enter_mobile_number");
										}

										if (lblMobileNumberTextBox.Text != Global_asax.GetTranslationText("enter_mobile_number"))
										{
											lblMobileNumberTextBox.Style["color"] = "";
										}



										txtEmail.Text = Convert.ToString(rdr["MailAddress"]);
										// "Mail" is the literal placeholder of the e-mail field,
										// the same text its onblur handler receives below.
										if (txtEmail.Text != "Mail")
										{
											txtEmail.Style["color"] = "";
										}

										// The two stored dates are converted separately so the
										// message names the one that failed; either failure shows
										// the dialog and stops loading the form.
										DateTime datoPraefiks, datoSuffiks;
										try
										{
											datoPraefiks = Convert.ToDateTime(rdr["StartDato"]);
										}
										catch (Exception)
										{
											ConfirmText.Text = Global_asax.GetTranslationText("start_date_is_invalid");
											ChangeConfirmDialog.Show();
											WaitPopupDialog.Hide();
											return;
										}
										try
										{
											datoSuffiks = Convert.ToDateTime(rdr["EndDato"]);
										}
										catch (Exception)
										{
											ConfirmText.Text = Global_asax.GetTranslationText("end_date_is_invalid");
											ChangeConfirmDialog.Show();
											WaitPopupDialog.Hide();
											return;
										}
										StartDate.Text = datoPraefiks.ToString("dd-MM-yyyy");
										EndDate.Text = datoSuffiks.ToString("dd-MM-yyyy");
										UserNameLabel.Text = userName;
										// Selecting the stored template here lets
										// UpdateTemplateInfo, at the end of Page_Load, load that
										// template's limits instead of the first item's.
										TemplatesDropDownList.SelectedValue = Convert.ToString(rdr["Template"]);
									}
								}
							}
						}
						// Switches the window into edit mode: header and help text change, and
						// only ModifyButton stays visible. HelpLbl is overwritten again by
						// UpdateTemplateInfo when the template has a configuration row.
						HeaderLbl.Text = Global_asax.GetTranslationText("edit_guest_user");
						HelpLbl.Text = Global_asax.GetTranslationText("edit_guest_user");
						CreateButton.Visible = false;
						ModifyButton.Visible = true;
						ModifyButton.Text = Global_asax.GetTranslationText("edit");
					}
				}


				// Each onblur call receives the same translated text that ChangeLanguage puts into
				// that field.
				FirstNameTextBox.Attributes.Add("onblur", "NameExit(this,'" + Global_asax.GetTranslationText("first_name") + "');");
				LastNameTextBox.Attributes.Add("onblur", "NameExit(this,'" + Global_asax.GetTranslationText("last_name") + "');");
				lblMobileNumberTextBox.Attributes.Add("onblur", "NameExit(this,'" + Global_asax.GetTranslationText("enter_mobile_number") + "');");
				CompanyTextBox.Attributes.Add("onblur", "NameExit(this,'" + Global_asax.GetTranslationText("enter_company_name") + "');");
                CommentTextBox.Attributes.Add("onblur", "NameExit(this,'" + Global_asax.GetTranslationText("enter_any_additional_information") + "');");
                // The e-mail field uses the literal placeholder "Mail" rather than a translation,
                // matching the comparisons in the click handlers.
                txtEmail.Attributes.Add("onblur", "NameExit(this,'Mail');");

                StartDateImageButton.Attributes.Add("title", Global_asax.GetTranslationText("click_to_select_start_date"));
				EndDateImageButton.Attributes.Add("title", Global_asax.GetTranslationText("click_to_select_end_date"));

				NameLbl.Text = Global_asax.GetTranslationText("name");
				DateRange.Text = Global_asax.GetTranslationText("valid");

				// Puts focus on the template list so the user starts with the template choice.
				TemplatesDropDownList.Focus();

				// Runs last so it reads the template chosen by the edit branch, or the first list
				// item when creating.
				UpdateTemplateInfo();
			}
		}
		/// <summary>
		/// Returns the first phone number stored for the user, or an empty string when there is
		/// none.
		/// </summary>
		public string GetMobilenumber(string UserName)
		{
			using (var con = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand GetMobilenumberCMD = new Microsoft.Data.SqlClient.SqlCommand(
"SELECT PhoneNumber From ActivitiesSMSPhoneNumbers Where (UserName = @UserName)"
, con);
				GetMobilenumberCMD.Parameters.AddWithValue("UserName", UserName);
				using (var dr = GetMobilenumberCMD.ExecuteReader())
				{
					if (dr.HasRows)
					{
						dr.Read();
						return Convert.ToString(dr["PhoneNumber"]);
					}
					else
					{
						return "";
					}
				}
			}
		}
		/// <summary>
		/// Fills the labels and puts translated placeholder text into the input fields. The create,
		/// modify and edit code compare field values with these same translations to tell
		/// placeholders from real input.
		/// </summary>
		public void ChangeLanguage()
		{
			HeaderLbl.Text = Global_asax.GetTranslationText("create_guest_user");
			HelpLbl.Text = Global_asax.GetTranslationText("create_guest_user");
			SelectTemplateLbl.Text = Global_asax.GetTranslationText("select_template");
			FirstNameTextBox.Text = Global_asax.GetTranslationText("first_name");
			LastNameTextBox.Text = Global_asax.GetTranslationText("last_name");
			DayTextLbl.Text = Global_asax.GetTranslationText("days");
			CreateButton.Text = Global_asax.GetTranslationText("create");
			lblMobileNumber.Text = Global_asax.GetTranslationText("mobile_number");
			lblMobileNumberTextBox.Text = Global_asax.GetTranslationText("enter_mobile_number");
			lblCompanyName.Text = Global_asax.GetTranslationText("company");
			CompanyTextBox.Text = Global_asax.GetTranslationText("enter_company_name");
			lblComment.Text = Global_asax.GetTranslationText("comments");
            CommentTextBox.Text = Global_asax.GetTranslationText("enter_any_additional_information");
			// The translated tooltip may contain <br>, which is turned into a line break because a
			// tooltip shows plain text.
			CloseButton.ToolTip = Global_asax.GetTranslationText("cancel_all_changes_and_close_window").Replace("<br>", "\r\n");
			ResendSMSLbl.Text = Global_asax.GetTranslationText("resend_sms");
			WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
			CSVFilenameTextBox.Text = Global_asax.GetTranslationText("valid_csv_file");
			btnSelectFile.Text = Global_asax.GetTranslationText("choose_file");
			radUploadCSV.Localization.Select = Global_asax.GetTranslationText("choose_file");
			CSVFileHelper.Text = Global_asax.GetTranslationText("info_on_fileformat");


            // The sample shows the six semicolon-separated columns that CreateButton_Click splits:
            // first name, surname, mobile number, company, remarks and e-mail.
            lstCSVGuestUsers_FileHelp.Text = Global_asax.GetTranslationText("you_must_choose_a_csv_file_containing_the_guestusers_that_you_need_to_have_created") + "<br>";
            lstCSVGuestUsers_FileHelp.Text += Global_asax.GetTranslationText("the_file_needs_to_be_in_the_following_format") + "<br>";
            lstCSVGuestUsers_FileHelp.Text += "name;surname;mobilephone;company;remarks;email<br>John;Doe;12345678;Companyname;some remark;some@email.com";
            lstCSVGuestUsers_FileHelp.Text += "<br>" + Global_asax.GetTranslationText("please_note_that_the_first_line_in_the_file_contains_headerinfo_and_will_therefor_not_be_imported") + "<br>";
			lstCSVGuestUsers_FileHelp.Text += "<br><br>" + Global_asax.GetTranslationText("as_a_minimum_firstname_and_surname_needs_to_filled_out_the_rest_of_the_fields_are_optional");
        }
		/// <summary>
		/// Adds each guest user group's Text as a dropdown item. The item's text and value are the
		/// same string, so TemplatesDropDownList.Text and SelectedValue give the same template
		/// name.
		/// </summary>
		public void LoadMemberOfGuestUserGroups()
		{
			UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

			// Relies on Page_Load having checked that the session object exists.
			if (UserVariablesObject.GU_Groups.Count == 0)
				return;

			foreach (LstItem item in UserVariablesObject.GU_Groups) {
				TemplatesDropDownList.Items.Add(item.Text);
			}

		}
		/// <summary>
		/// Writes a script that reloads the top-level window with its own URL, then ends the
		/// request; every button handler that finishes the dialog calls this.
		/// </summary>
		protected void CloseThisWindow(Object sender, EventArgs e)
		{
			Response.Write("<script>top.location.replace(top.location.href);</script>");
			Context.ApplicationInstance.CompleteRequest();
		}
		/// <summary>
		/// Validates the dates and the duration, then creates either every row read from the
		/// uploaded CSV or the single account in the form, and finally shows the result dialog with
		/// print and SMS buttons where they apply.
		/// </summary>
		protected async void CreateButton_Click(Object sender, EventArgs e)
		{
			UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

			// Dates are parsed with the da-DK culture, matching the dd-MM-yyyy text Page_Load
			// writes into the fields.
			System.Globalization.CultureInfo DK_DateTime = new System.Globalization.CultureInfo("da-DK");

			ConfirmHeaderText.Text = Global_asax.GetTranslationText("creation_status");
			DateTime StartDate;

			try
			{
				// The local StartDate hides the text box field of the same name, so the text box
				// is reached through this.StartDate.
				StartDate = DateTime.Parse(this.StartDate.Text, DK_DateTime);
			}
			catch (Exception) {
				ConfirmText.Text = Global_asax.GetTranslationText("start_date_is_invalid");
				ChangeConfirmDialog.Show();
				WaitPopupDialog.Hide();
				return;
			}
			DateTime EndDate;
			try
			{
				EndDate = DateTime.Parse(this.EndDate.Text, DK_DateTime);
			}
			catch (Exception)
			{
				ConfirmText.Text = Global_asax.GetTranslationText("end_date_is_invalid");
				ChangeConfirmDialog.Show();
				WaitPopupDialog.Hide();
				return;
			}           
            // Compares whole days. With a maximum of 7, the 1st to the 8th is 7 days and passes,
            // while the 1st to the 9th is 8 and fails. MaxDaysLabel must hold an integer for
            // Convert.ToInt32.
            if ((EndDate.Date - StartDate.Date).TotalDays > Convert.ToInt32(MaxDaysLabel.Text))
			{
				ConfirmText.Text =  Global_asax.GetTranslationText("duration_exceeded_max_allowed_number_of_days_are") + MaxDaysLabel.Text;
				ChangeConfirmDialog.Show();
				WaitPopupDialog.Hide();
				return;
			}
            // A negative difference means the end date lies before the start date.
            if ((EndDate.Date - StartDate.Date).TotalDays < 0)
            {
                ConfirmText.Text = Global_asax.GetTranslationText("start_date_is_after_end_date");
                ChangeConfirmDialog.Show();
                WaitPopupDialog.Hide();
                return;
            }
            // A non-null CSVUsers entry means a file was read by ReadGuestCSV_Click, and the form
            // fields are ignored.
            if (Session["CSVUsers"] != null)
            {
                List<String> listOfUsers = (List<string>)Session["CSVUsers"];
                if (listOfUsers.Count > 0)
                {
                    // Iterates over a copy made by ToList because the loop writes normalised rows
                    // back into the list.
                    foreach (string csvrow in listOfUsers.ToList()) { 
                        // Adding five semicolons and taking six parts pads short rows and cuts
                        // long ones. For example, "Ann;Lee" becomes six columns, the last four of
                        // them empty, and is joined back as "Ann;Lee;;;;".
                        string[] columns = (csvrow + ";;;;;").Split(';').Take(6).ToArray();
                        // Rows are located by value. Because each created row gets its user name
                        // and password appended, a later identical line no longer matches the
                        // earlier one and is found at its own position.
                        listOfUsers[listOfUsers.IndexOf(csvrow)] = string.Join(";", columns);

                        // A missing first or last name stops the batch at that row; rows before it
                        // have already been created.
                        if (columns[0] == "")
                        {
                            ConfirmText.Text = Global_asax.GetTranslationText("invalid_first_name");
                            ChangeConfirmDialog.Show();
                            WaitPopupDialog.Hide();
                            return;
                        }
                        if (columns[1] == "")
                        {
                            ConfirmText.Text = Global_asax.GetTranslationText("invalid_last_name");
                            ChangeConfirmDialog.Show();
                            WaitPopupDialog.Hide();
                            return;
                        }

                        // Creates one account per row; CreateGuestUserInDB_CSV finds the row again
                        // by this six-column text to append the generated name and password.
                        await CreateGuestUserInDB_CSV(Convert.ToString(columns[0]), Convert.ToString(columns[1]), Convert.ToString(columns[2]), Convert.ToString(columns[3]), Convert.ToString(columns[4]), Convert.ToString(columns[5]), StartDate, EndDate);
                        // The message is rewritten on every pass and uses the total number of
                        // rows, not the number created so far.
                        ConfirmText.Text = "Der blev oprettet " + listOfUsers.Count.ToString() + " brugere, se listen for status.";
                    }
                    // In CSV mode the SMS button depends only on the licence; the numbers are read
                    // per row when it is clicked.
                    if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense)
                    {
                        ChangeConfirm_SendSMS.Visible = true;
                    }
                }
            }
            else
            {
                // The untouched placeholder and an empty field both count as a missing name.
                if (FirstNameTextBox.Text == Global_asax.GetTranslationText("first_name") || string.IsNullOrEmpty(FirstNameTextBox.Text))
                {
                    ConfirmText.Text = Global_asax.GetTranslationText("invalid_first_name");
                    ChangeConfirmDialog.Show();
                    WaitPopupDialog.Hide();
                    return;
                }

                if (LastNameTextBox.Text == Global_asax.GetTranslationText("last_name") || string.IsNullOrEmpty(LastNameTextBox.Text))
                {
                    ConfirmText.Text = Global_asax.GetTranslationText("invalid_last_name");
                    ChangeConfirmDialog.Show();
                    WaitPopupDialog.Hide();
                    return;
                }
                // The literal placeholder is cleared so an untouched e-mail field is stored as
                // empty.
                if (txtEmail.Text == "Mail")
                {
                    txtEmail.Text = "";
                }

                if (!string.IsNullOrEmpty(txtEmail.Text))
                {
                    // Validation sees the text with single quotes doubled, while the value stored
                    // later is the text as typed.
                    if (Global_asax.CheckValidEmail(txtEmail.Text.Replace("'", "''")) == false)
                    {
                        ConfirmText.Text = Global_asax.GetTranslationText("the_email_entered_is_not_a_valid_email_address");
                        ChangeConfirmDialog.Show();
                        WaitPopupDialog.Hide();
                        return;
                    }
                }

                // CreateUserInDB sets UserNameLabel and UserPasswordLabel, which the steps below
                // read.
                await CreateUserInDB(StartDate, EndDate);
                // Accounts starting no later than tomorrow get their directory account now. For
                // example, an account created today that starts in two days only gets its database
                // row here.
                if (StartDate <= DateTime.Today.AddDays(1))
                {
                    // If the directory account does not appear, the database rows are deleted
                    // again so no half-created account remains.
                    if (!await CreateUserInAd(UserNameLabel.Text, TemplatesDropDownList.Text))
                    {
                        await DeleteGuestUser(UserNameLabel.Text);
                        ConfirmText.Text = Global_asax.GetTranslationText("error_during_creation");
                        ChangeConfirmDialog.Show();
                        WaitPopupDialog.Hide();
                        return;
                    }
                }

                // The result text includes the generated password from UserPasswordLabel.
                ConfirmText.Text = " " + Global_asax.GetTranslationText("the_user") + " " + UserNameLabel.Text + " " + Global_asax.GetTranslationText("has_now_been_created_the_password_is") + " " + UserPasswordLabel.Text;
                // The single & evaluates both sides, so the phone lookup runs even without an SMS
                // licence.
                if (!string.IsNullOrEmpty(GetGUMobileNumber(UserNameLabel.Text)) & Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense)
                {
                    ChangeConfirm_SendSMS.Visible = true;
                }
            }
			
			// GetPrintTemplate gives -1 when the template has no row or a null merge-list id; 0 is
			// treated the same way here.
			int ChangeConfirm_Print_Result = GetPrintTemplate();
			if (ChangeConfirm_Print_Result != -1 && ChangeConfirm_Print_Result != 0)
			{
				ChangeConfirm_Print.Visible = true;
			}
			ChangeConfirmDialog.Show();
		}
		/// <summary>
		/// Returns the welcome SMS text of the selected template, or an empty string when the
		/// template has no welcome ID or no matching SMS template row. Callers then fall back to
		/// the global guest password text.
		/// </summary>
		public async Task<string> GetSMSWelcomeTemplateText()
		{
			string SMSWelcomeTemplateText = null;
			using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand SQLDBCommand = new Microsoft.Data.SqlClient.SqlCommand(
@"
Select ISNULL(TemplateText, '') AS TemplateText
From SMSTemplates
Where
ID In (
    Select Top 1 SMSWelcome_ID From ConfigurationTable
	WHERE
    SMSWelcome_ID is Not null
	And (Template = @Template) 
)
",
					LocalSQLDBConnection
				);
				SQLDBCommand.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);
				using (var SQLDBReader = await SQLDBCommand.ExecuteReaderAsync())
				{
					if (!SQLDBReader.HasRows)
					{
						return "";
					}
					SQLDBReader.Read();
					// The column is named TemplateText in the query; the reader's name lookup also
					// matches it case-insensitively.
					SMSWelcomeTemplateText = Convert.ToString(SQLDBReader["templatetext"]);
				}
			}
			return SMSWelcomeTemplateText;
		}
		/// <summary>
		/// Reads the selected template's merge-list ID: -1 when no configuration row matches or the
		/// column is null, otherwise the stored ID.
		/// </summary>
		public int GetPrintTemplate()
		{
			using (var con = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand IsEmailCaseSensitiveCMD = new Microsoft.Data.SqlClient.SqlCommand(
"SELECT IsNull(GUActivitiesWebMergeListsID, -1) as GUActivitiesWebMergeListsID FROM ConfigurationTable WHERE (Template = @Template)"
, con);
				IsEmailCaseSensitiveCMD.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);
				using (var rdr = IsEmailCaseSensitiveCMD.ExecuteReader())
				{
					if (!rdr.HasRows)
						return -1;
					rdr.Read();
					return Convert.ToInt32(rdr["GUActivitiesWebMergeListsID"]);
				}
			}
		}
		/// <summary>
		/// Refreshes the maximum days and the CSV row's visibility from the selected template, then
		/// rewrites HelpLbl. With no matching row it returns early and leaves MaxDaysLabel and
		/// HelpLbl as they were.
		/// </summary>
		public void UpdateTemplateInfo()
		{
			string Actionvalue = "";
			if (Request.QueryString["action"] != null)
			{
				// The action is lower-cased so "Edit" and "edit" both hide the import row.
				Actionvalue = Request.QueryString["action"].ToLower();
			}

			using (var con = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand SearchCMD = new Microsoft.Data.SqlClient.SqlCommand("Select Distinct GUMaxDays, GUUseCSV as UseCSV From ConfigurationTable Where (Template = @Template)", con);
				SearchCMD.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);
				using (var rdr = SearchCMD.ExecuteReader())
				{
					if (!rdr.HasRows)
					{
						return;
					}
					rdr.Read();
					MaxDaysLabel.Text = Convert.ToString(rdr["GUMaxDays"]);

                    // The (bool) cast needs a non-null UseCSV value. In edit mode the import row
                    // is hidden whatever the template says.
                    if ((bool)rdr["UseCSV"] && Actionvalue != "edit")
					{
						ImportCSVRow.Visible = true;
					} else
					{
						ImportCSVRow.Visible = false;
					}
                }
			}
			// A maximum of 0 gets its own help text, and the create and modify checks then accept
			// only a start and end on the same day.
			if (Convert.ToDouble(MaxDaysLabel.Text) == 0)
			{
				HelpLbl.Text = Global_asax.GetTranslationText("guestusers_has_a_max_lifespan_of_1_day");
				return;
			}
			HelpLbl.Text = Global_asax.GetTranslationText("maximum_duration_for_guest_users_is") + " " + MaxDaysLabel.Text + " " + Global_asax.GetTranslationText("days");
		}
		/// <summary>
		/// Builds the next user name as prefix plus current counter, for example prefix "gu" and
		/// counter 1005 give "gu1005". It then advances the counter through UpdateGUStartingNumber
		/// on a second connection. It returns an empty string when no guest user row exists for the
		/// template.
		/// </summary>
		public object GetUserName()
		{
			using (var con = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand SearchCMD = new Microsoft.Data.SqlClient.SqlCommand(
"Select Distinct GUStartingNumber, GUUsernamePrefix From ConfigurationTable Where (TypeOfStudent = 'Guest Users') And (Template = @Template)"
, con);
				SearchCMD.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);
				using (var searchreader = SearchCMD.ExecuteReader())
				{
					if (!searchreader.HasRows)
					{
						return "";
					}
					searchreader.Read();
					// Both values are converted to strings and joined, so the counter is used with
					// no padding or formatting.
					var Username_Prefix = Convert.ToString(searchreader["GUUsernamePrefix"]);
					var Username_Suffix = Convert.ToString(searchreader["GUStartingNumber"]);

					UpdateGUStartingNumber();
					return Username_Prefix + Username_Suffix;
				}
			}
		}
		/// <summary>
		/// Adds one to the counter on every ConfigurationTable row with this template name, without
		/// the guest user type filter that GetUserName applies.
		/// </summary>
		public void UpdateGUStartingNumber()
		{
			using (var con = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand IsEmailCaseSensitiveCMD = new Microsoft.Data.SqlClient.SqlCommand(
@"Update ConfigurationTable 
Set GUStartingNumber = GUStartingNumber + 1 
Where (Template = @Template)"
, con);
				IsEmailCaseSensitiveCMD.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);
				IsEmailCaseSensitiveCMD.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Inserts the form's account into GuestUsers under a fresh name and password, then stores
		/// the phone number, writes the log row, and calls CopyGuestUsersToTables and the search
		/// reload.
		/// </summary>
		public async Task CreateUserInDB(DateTime startDate, DateTime endDate)
		{
			int ConfigurationTable_ID = await Global_asax.HentConfigurationTable_ID_Via_TemplateName(TemplatesDropDownList.Text);
			// A zero ID is written to the event log and the method returns without inserting
			// anything.
			if (ConfigurationTable_ID == 0)
			{
				Global_asax.objEventLog.WriteEntry("Guest user creation error. ConfigurationTable_ID = 0", System.Diagnostics.EventLogEntryType.Error);
				return;
			}

			string CompanyName = CompanyTextBox.Text;
            // Placeholder text in the optional fields is stored as an empty string.
            if (CompanyName == Global_asax.GetTranslationText("enter_company_name"))
			{
				CompanyName = "";
			}
			string Remarks = CommentTextBox.Text;
            if (Remarks == Global_asax.GetTranslationText("enter_any_additional_information"))
			{
				Remarks = "";
			}

			using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
			{

				// Strips dots and trims the names, and writes the cleaned values back into the
				// text boxes so the log and the result text use them too.
				FirstNameTextBox.Text = Global_asax.RemoveStringAndTrim(FirstNameTextBox.Text, ".");
				LastNameTextBox.Text = Global_asax.RemoveStringAndTrim(LastNameTextBox.Text, ".");
				// Retry loop: each pass takes a new name from GetUserName, which advances the
				// counter, and a new password. It ends on a successful insert. A failure is
				// rethrown unless the name is non-empty and already in GuestUsers; then the next
				// counter value is tried. For example, if gu1005 exists, the insert fails, the
				// check finds it and gu1006 is tried.
				while (true)
				{
					UserNameLabel.Text = Convert.ToString(GetUserName());
					// The password is generated for the name just taken, using the connection
					// opened above.
					UserPasswordLabel.Text = await Global_asax.userManagement.GeneratePassword(UserNameLabel.Text, null, TemplatesDropDownList.Text, false, LocalSQLDBConnection);
					var SQLDBSTRING =
@"
Insert Into GuestUsers (UserName, FirstName, LastName, StartDato, EndDato, InitialPassword, ConfigurationTable_ID, CompanyName, Remarks, MailAddress) 
Values (@Username, @FirstName, @LastName, @StartDate, @EndDate, @InitialPassword, @ConfigID, @CompanyName, @Remarks, @Email)
";
					try
					{
						Microsoft.Data.SqlClient.SqlCommand SQLDBCommand = new Microsoft.Data.SqlClient.SqlCommand(
							SQLDBSTRING,
							LocalSQLDBConnection
						);						
						SQLDBCommand.Parameters.AddWithValue("Username", UserNameLabel.Text);
						SQLDBCommand.Parameters.AddWithValue("FirstName", FirstNameTextBox.Text);
						SQLDBCommand.Parameters.AddWithValue("LastName", LastNameTextBox.Text);
						SQLDBCommand.Parameters.AddWithValue("StartDate", startDate);
						SQLDBCommand.Parameters.AddWithValue("EndDate", endDate);
						SQLDBCommand.Parameters.AddWithValue("InitialPassword", UserPasswordLabel.Text);
						SQLDBCommand.Parameters.AddWithValue("ConfigID", ConfigurationTable_ID);
						SQLDBCommand.Parameters.AddWithValue("CompanyName", CompanyName);
						SQLDBCommand.Parameters.AddWithValue("Remarks", Remarks);
						SQLDBCommand.Parameters.AddWithValue("Email", txtEmail.Text);
						await SQLDBCommand.ExecuteNonQueryAsync();
						break;
					}
					catch (Exception ex)
					{
						Global_asax.objEventLog.WriteEntry("Guest user creation error. Username = " + UserNameLabel.Text + "\r\n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
						if (string.IsNullOrEmpty(UserNameLabel.Text) || !await GuestUserNameExists(UserNameLabel.Text))
							throw;
					}
				}
				
				// Only a field that differs from the placeholder is saved; a field emptied by the
				// user differs too and is stored as an empty number.
				if (lblMobileNumberTextBox.Text != Global_asax.GetTranslationText("enter_mobile_number"))
				{
					await UpdateMobileNumber(UserNameLabel.Text);
				}
				// Runs after UpdateMobileNumber because Write2GULog reads the phone number from
				// ActivitiesSMSPhoneNumbers when it inserts.
				Write2GULog("Create", UserNameLabel.Text, FirstNameTextBox.Text, LastNameTextBox.Text, CompanyName, Remarks, txtEmail.Text, startDate, endDate);
				await Global_asax.userManagement.CopyGuestUsersToTables(false,LocalSQLDBConnection);
				await Global_asax.Search.LoadGuestUsers();
			}
		}
		/// <summary>
		/// Same lookup as GetMobilenumber: the first stored phone number, or an empty string.
		/// </summary>
		public string GetGUMobileNumber(string UserName)
		{
			using (var con = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand GetMobilenumberCMD = new Microsoft.Data.SqlClient.SqlCommand(
@"SELECT phonenumber from ActivitiesSMSPhoneNumbers Where (UserName = @Username)"
, con);
				GetMobilenumberCMD.Parameters.AddWithValue("Username", UserName);
				using (var dr = GetMobilenumberCMD.ExecuteReader())
				{
					if (dr.HasRows)
					{
						dr.Read();
						return Convert.ToString(dr["phonenumber"]);
					}
					else
					{
						return "";
					}
				}
			}
		}
		public async Task UpdateMobileNumber(string UserName)
		{
			using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand UpdateMobileNumberCMD = new Microsoft.Data.SqlClient.SqlCommand(@"
UPDATE ActivitiesSMSPhoneNumbers SET UserName = @Username, PhoneNumber = @PhoneNumber Where (UserName = @Username) 
IF @@ROWCOUNT = 0
    INSERT INTO ActivitiesSMSPhoneNumbers (UserName, PhoneNumber)
    Values (@Username, @PhoneNumber)

UPDATE Students SET PhoneNumber = @PhoneNumber, MobilePhone = @PhoneNumber Where (StudieNr = @Username) 
", LocalSQLDBConnection);
				UpdateMobileNumberCMD.Parameters.AddWithValue("Username", UserName);
				UpdateMobileNumberCMD.Parameters.AddWithValue("PhoneNumber", lblMobileNumberTextBox.Text);
				await UpdateMobileNumberCMD.ExecuteNonQueryAsync();
			}
		}

		/// <summary>
		/// Appends one audit row. The phone number is looked up at insert time from
		/// ActivitiesSMSPhoneNumbers, so it reflects whatever was stored before the call. The
		/// template is the dropdown's current selection, and PerformedBy is the signed-in user from
		/// session.
		/// </summary>
		public void Write2GULog(string Action, string UserName, string FirstName, string LastName, string CompanyName, string Remarks, string MailAddress, DateTime Startdato, DateTime SlutDato)
		{
			UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

			using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
			{
				Microsoft.Data.SqlClient.SqlCommand SQLDBCommand = new Microsoft.Data.SqlClient.SqlCommand(@"
Insert Into GuestUsersLog (PerformedBy, Action, WhenPerformed, UserName, FirstName, LastName, PhoneNumber, CompanyName, Remarks, MailAddress, StartDato, EndDato, Template) 
Values (@PerformedBy, @Action, GetDate(), @Username, @FirstName, @LastName, IsNull((Select TOP 1 PhoneNumber From ActivitiesSMSPhoneNumbers where UserName = @Username), ''), @CompanyName, @Remarks, @MailAddress, @StartDate, @EndDate, @Template)
", LocalSQLDBConnection);
				SQLDBCommand.Parameters.AddWithValue("PerformedBy", UserVariablesObject.UserName);
				SQLDBCommand.Parameters.AddWithValue("Username", UserName);
				SQLDBCommand.Parameters.AddWithValue("Action", Action);
				SQLDBCommand.Parameters.AddWithValue("FirstName", FirstName);
				SQLDBCommand.Parameters.AddWithValue("LastName", LastName);
				SQLDBCommand.Parameters.AddWithValue("StartDate", Startdato);
				SQLDBCommand.Parameters.AddWithValue("EndDate", SlutDato);
				SQLDBCommand.Parameters.AddWithValue("CompanyName", CompanyName);
				SQLDBCommand.Parameters.AddWithValue("Remarks", Remarks);
				SQLDBCommand.Parameters.AddWithValue("MailAddress", MailAddress);
				SQLDBCommand.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);
				SQLDBCommand.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Starts the external program with the template, the massadd action and the user name. It
		/// then polls once a second, up to 30 times, for the account to appear in the directory. It
		/// returns true when the account is found and false after writing an error page script
		/// otherwise.
		/// </summary>
		public async Task<bool> CreateUserInAd(string UserName, string Template)
		{
			// Without an install location the program cannot be found, so the error page is shown
			// and creation counts as failed.
			if (string.IsNullOrWhiteSpace(Global_asax.UMSInstallLocation))
			{
				Session["ErrorMessage"] = Global_asax.SetErrorMessage(24);
				Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
				return false;
			}

			try
			{
				// Wrapping the path in quotes and trimming them again leaves the bare path, which
				// ProcessStartInfo takes as the file name.
				System.Diagnostics.ProcessStartInfo AddUserProcess = new System.Diagnostics.ProcessStartInfo(("\"" + Global_asax.UMSInstallLocation + "AddUser.exe\"").Trim('"'));
				// Arguments are the quoted template, the action word, the quoted user name and,
				// only when an ini file is configured, a switch naming that file.
				AddUserProcess.Arguments = " \"" + Template + "\" massadd \"" + UserName + "\" " + (Global_asax.inifile != null ? "/" + UserManagement.UserManagement.IniFileParameterName + ":" + Global_asax.inifile.Name : "");
				AddUserProcess.WorkingDirectory = Global_asax.UMSInstallLocation;
				// Redirecting the standard streams requires UseShellExecute to be false.
				AddUserProcess.UseShellExecute = false;
				AddUserProcess.RedirectStandardInput = true;
				AddUserProcess.RedirectStandardError = true;
				AddUserProcess.RedirectStandardOutput = true;
				// The process is started and not waited for; the loop below detects completion by
				// looking for the account instead.
				System.Diagnostics.Process.Start(AddUserProcess);
			}
			catch (Exception ex)
			{
				Global_asax.objEventLog.WriteEntry("(GuestUser) (" + Global_asax.userManagement.GetActualAsyncMethodName("CreateUserInAd") + ") AddUser execution error - \r\n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
				Session["ErrorMessage"] = Global_asax.SetErrorMessage(7);
				Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
				return false;
			}

			try
			{
				// i runs from 0 to 29. Each miss sleeps one second on the request thread, and the
				// thirtieth miss (i == 29) writes the error page, so the wait lasts about 30
				// seconds at most.
				for (int i = 0; i < 30; i++)
				{
                    // ADUserExists throws when the database has no matching Students row with a
                    // domain, which leaves the loop at once through the catch below instead of
                    // waiting.
                    if (!await ADUserExists(UserName, Template))
                    {
                        System.Threading.Thread.Sleep(1000);
                        if (i == 29)
                        {
                            Global_asax.objEventLog.WriteEntry("(GuestUser) (" + Global_asax.userManagement.GetActualAsyncMethodName("CreateUserInAd") + ") Could not find user in AD. Username = " + UserName, System.Diagnostics.EventLogEntryType.Error);
                            Session["ErrorMessage"] = Global_asax.SetErrorMessage(32);
                            Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
                            return false;
                        }
                        continue;
                    }
                    else
                    {
                        // The account exists, so the wait popup is hidden before the caller
                        // reports success.
                        WaitPopupDialog.Hide();
                        return true;
                    }
                }
            }
			catch (ELDANOR.UMSException)
			{
				Session["ErrorMessage"] = "AD not enabled";
				Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
				return false;
			}
			return false;
		}
		/// <summary>
		/// Finds the domain configured for the user's primary template, limited to guest users of
		/// type 3 with a non-empty FQDNAddUser. It binds to that domain with the stored account and
		/// asks the directory for the user, and throws when the database has no such row.
		/// </summary>
		public async Task<bool> ADUserExists(string UserName, string Template)
		{
			using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
			using (var SQLDBCommand = new Microsoft.Data.SqlClient.SqlCommand(
@"
Select Top 1 ConfigurationTable.FQDNAddUser As Domain
From Students
Join ConfigurationTable On (Students.PrimaryTemplateNumber = ConfigurationTable.Number) 
where
(UserTypes_ID = 3) -- Guest users
And (FQDNAddUser Is Not Null)
And (FQDNAddUser <> '')
And (StudieNr = @Username)
And (ConfigurationTable.Template = @Template)
",
LocalSQLDBConnection
)
)
			{
				SQLDBCommand.Parameters.AddWithValue("Username", UserName);
				SQLDBCommand.Parameters.AddWithValue("Template", Template);
				using (var SQLDBReader = await SQLDBCommand.ExecuteReaderAsync())
				{
					if (!SQLDBReader.HasRows)
						throw new ELDANOR.UMSException(ELDANOR.UMSExceptionCode.UMS_general_cannot_locate_user_in_database);

					SQLDBReader.Read();
					// The domain value selects the stored account whose domain, user name and
					// password build the LDAP binding.
					DomainAccount DomainAccountObject = Global_asax.userManagement.GetDomainAccount(SQLDBReader["Domain"].ToString());
					System.DirectoryServices.DirectoryEntry AdminDirectoryEntry = new System.DirectoryServices.DirectoryEntry("LDAP://" + DomainAccountObject.Domain, DomainAccountObject.Domain + "\\" + DomainAccountObject.Username, DomainAccountObject.Password);
					if (AdminDirectoryEntry == null)
						return false;

					// A non-null result from the user lookup means the account exists in that
					// domain.
					if (Global_asax.AD_WEB.GetUserInfoNew(UserName, AdminDirectoryEntry) != null)
						return true;
					return false;
				}
			}
		}
		/// <summary>
		/// Creates an empty table with UserName and Name columns as the grid's DataSource.
		/// MakeRecipientList and MakeRecipientListFillDataGrid read it back from there, so this
		/// must run first.
		/// </summary>
		public void Init_ResultView()
		{
			DataTable dt = new DataTable();
			DataColumn dc = new DataColumn();
			dc.ColumnName = "UserName";
			dc.DataType = typeof(string);
			dt.Columns.Add(dc);

			dc = new DataColumn();
			dc.ColumnName = "Name";
			dc.DataType = typeof(string);
			dt.Columns.Add(dc);

			ResultGridView.DataSource = dt;
		}
		private async Task MakeRecipientList()
		{
			string SQLStr_Groups = "";
			List<string> UserNames = new List<string>();
			DataTable dt = (DataTable)ResultGridView.DataSource;
			// Session["SelectedObjects"] must hold a DataTable with Type and UserName columns,
			// placed there before this page is opened.
			foreach (DataRow row in ((DataTable)Session["SelectedObjects"]).Rows)
			{
				if (row["Type"].ToString() == "G")
				{
					// The parameter number is the list count before the name is added, so clause
					// numbers and list positions match.
					SQLStr_Groups += " (UserName = @UserName" + UserNames.Count.ToString() + ") Or \r\n";
					UserNames.Add(row["UserName"].ToString());
				}
			}
			if (SQLStr_Groups != "")
			{
				string SQLStr = ("Select * From GuestUsers Where");
				SQLStr += " (" + SQLStr_Groups.Substring(0, SQLStr_Groups.Length - 6) + ") \r\n";
				SQLStr += " Order By UserName";
				await MakeRecipientListFillDataGrid(SQLStr, UserNames);
			}

			// The sort applies to the table's default view and does not reorder its rows.
			dt.DefaultView.Sort = "[UserName]";
			// Stored under the same per-path key that Page_Load reads for the edit and delete
			// actions.
			Session["dt" + System.Web.HttpContext.Current.Request.Url.AbsolutePath] = dt;
		}
		/// <summary>
		/// Adds parameters numbered like the clauses, then appends one row per returned account;
		/// only the UserName column is filled.
		/// </summary>
		private async Task MakeRecipientListFillDataGrid(string SQLStr, List<string> UserNames)
		{
			using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
			{
				DataTable dt = (DataTable)ResultGridView.DataSource;
				var SQLDBCommand = new Microsoft.Data.SqlClient.SqlCommand(SQLStr, LocalSQLDBConnection);
				for (int i = 0; i < UserNames.Count; i++)
				{
					SQLDBCommand.Parameters.AddWithValue("UserName" + i.ToString(), UserNames[i]);
				}
				var Reader = await SQLDBCommand.ExecuteReaderAsync();
				while (Reader.Read())
				{
					DataRow NewRow = dt.NewRow();
					NewRow["UserName"] = Reader["UserName"];
					dt.Rows.Add(NewRow);
				}
				Reader.Close();
			}
		}
		/// <summary>
		/// Writes the log row and starts directory cleanup only when the GuestUsers row exists. In
		/// every case it deletes the user's rows from GuestUsers, Students and
		/// ActivitiesSMSPhoneNumbers and removes the user from the search index. The create paths
		/// also call it to undo a failed creation.
		/// </summary>
		public async Task DeleteGuestUser(string UserName)
		{
			using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand GetInfoCMD = new Microsoft.Data.SqlClient.SqlCommand(@"
SELECT GuestUsers.FirstName, GuestUsers.LastName, GuestUsers.CompanyName, GuestUsers.Remarks, GuestUsers.MailAddress
, GuestUsers.StartDato, GuestUsers.EndDato
, ConfigurationTable.Template
FROM GuestUsers
JOIN ConfigurationTable ON GuestUsers.ConfigurationTable_ID = ConfigurationTable.Number 
Where
(UserName = @Username)
", LocalSQLDBConnection);
				GetInfoCMD.Parameters.AddWithValue("Username", UserName);
				using (var rdr = await GetInfoCMD.ExecuteReaderAsync())
				{
					if (rdr.HasRows)
					{
						rdr.Read();
						// The log row is written while the data still exists; the template logged
						// is the dropdown's selection, not the stored one read here.
						Write2GULog("Delete", UserName, Convert.ToString(rdr["FirstName"]), Convert.ToString(rdr["LastName"]), Convert.ToString(rdr["CompanyName"]), Convert.ToString(rdr["Remarks"]), Convert.ToString(rdr["MailAddress"]), Convert.ToDateTime(rdr["StartDato"]), Convert.ToDateTime(rdr["EndDato"]));
						// Starts the cleanup without waiting, so the database rows below are
						// deleted while the external program may still be running.
						DeleteUserInAd(UserName, Convert.ToString(rdr["Template"]));
					}
				}

				Microsoft.Data.SqlClient.SqlCommand DeleteGuestUserCMD = new Microsoft.Data.SqlClient.SqlCommand(
@"
Delete GuestUsers Where (UserName = @Username)
Delete Students Where (StudieNr = @Username)
Delete ActivitiesSMSPhoneNumbers Where (UserName = @Username)
"
, LocalSQLDBConnection);
				DeleteGuestUserCMD.Parameters.AddWithValue("Username", UserName);
				await DeleteGuestUserCMD.ExecuteNonQueryAsync();

			}
			await Global_asax.Search.DeleteGuestUser(UserName);
		}
		/// <summary>
		/// Starts the same external program as CreateUserInAd with the cleanup action, without
		/// waiting or checking the result; a failure to start shows the error page.
		/// </summary>
		public void DeleteUserInAd(string UserName, string Template)
		{
			if (string.IsNullOrWhiteSpace(Global_asax.UMSInstallLocation))
			{
				Session["ErrorMessage"] = Global_asax.SetErrorMessage(24);
				Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
				return;
			}

			try
			{
				System.Diagnostics.ProcessStartInfo AddUserProcess = new System.Diagnostics.ProcessStartInfo(("\"" + Global_asax.UMSInstallLocation + "AddUser.exe\"").Trim('"'));
				AddUserProcess.Arguments = " \"" + Template + "\" cleanup \"" + UserName + "\" " + (Global_asax.inifile != null ? "/" + UserManagement.UserManagement.IniFileParameterName + ":" + Global_asax.inifile.Name : "");
				AddUserProcess.WorkingDirectory = Global_asax.UMSInstallLocation;
				AddUserProcess.UseShellExecute = false;
				AddUserProcess.RedirectStandardInput = true;
				AddUserProcess.RedirectStandardError = true;
				AddUserProcess.RedirectStandardOutput = true;
				System.Diagnostics.Process.Start(AddUserProcess);
			}
			catch (Exception) {
				Session["ErrorMessage"] = Global_asax.SetErrorMessage(7);
				Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
				return;
			}
		}
		/// <summary>
		/// Validates the form as CreateButton_Click does, turns placeholders into empty values,
		/// updates the account and shows the dialog; the password is read back only when an SMS can
		/// be sent.
		/// </summary>
		protected async void ModifyButton_Click(Object sender, EventArgs e)
		{
			UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

			ConfirmHeaderText.Text = Global_asax.GetTranslationText("creation_status");
			// A null Text is replaced with an empty string before it is compared with the
			// placeholder.
			if (FirstNameTextBox.Text == null)
				FirstNameTextBox.Text = "";
			if (FirstNameTextBox.Text == Global_asax.GetTranslationText("first_name") || string.IsNullOrEmpty(FirstNameTextBox.Text))
			{
				ConfirmText.Text = Global_asax.GetTranslationText("invalid_first_name");
				ChangeConfirmDialog.Show();
				return;
			}
			if (LastNameTextBox.Text == null)
				LastNameTextBox.Text = "";
			if (LastNameTextBox.Text == Global_asax.GetTranslationText("last_name") || string.IsNullOrEmpty(LastNameTextBox.Text))
			{
				ConfirmText.Text = Global_asax.GetTranslationText("invalid_last_name");
				ChangeConfirmDialog.Show();
				return;
			}

			System.Globalization.CultureInfo DK_DateTime = new System.Globalization.CultureInfo("da-DK");
			DateTime datoPraefiks, datoSuffiks;

			try
			{
				datoPraefiks = DateTime.Parse(StartDate.Text, DK_DateTime);
			}
			catch (Exception)
			{
				ConfirmText.Text = Global_asax.GetTranslationText("start_date_is_invalid");
				ChangeConfirmDialog.Show();
				return;
			}
			try
			{
				datoSuffiks = DateTime.Parse(EndDate.Text, DK_DateTime);
			}
			catch (Exception)
			{
				ConfirmText.Text = Global_asax.GetTranslationText("end_date_is_invalid");
				ChangeConfirmDialog.Show();
				return;
			}

            if ((datoSuffiks.Date - datoPraefiks.Date).TotalDays > Convert.ToInt32(MaxDaysLabel.Text))
			{
				ConfirmText.Text = Global_asax.GetTranslationText("duration_exceeded_max_allowed_number_of_days_are") + MaxDaysLabel.Text;
				ChangeConfirmDialog.Show();
				return;
			}
            if ((datoSuffiks.Date - datoPraefiks.Date).TotalDays < 0)
            {
                ConfirmText.Text = Global_asax.GetTranslationText("start_date_is_after_end_date");
                ChangeConfirmDialog.Show();
                return;
            }

            string CompanyName = "";
			if (CompanyTextBox.Text != Global_asax.GetTranslationText("enter_company_name"))
			{
				CompanyName = CompanyTextBox.Text;
			}
			string Remarks = "";
            if (CommentTextBox.Text != Global_asax.GetTranslationText("enter_any_additional_information"))
			{
				Remarks = CommentTextBox.Text;
			}
			// A placeholder number is cleared so that UpdateGuestUser, which needs a non-blank
			// number, deletes any stored phone row.
			if (lblMobileNumberTextBox.Text == Global_asax.GetTranslationText("enter_mobile_number"))
			{
				lblMobileNumberTextBox.Text = "";
			}
			if (txtEmail.Text == "Mail")
			{
				txtEmail.Text = "";
			}

			if (!string.IsNullOrEmpty(txtEmail.Text))
			{
				if (Global_asax.CheckValidEmail(txtEmail.Text.Replace("'", "''")) == false)
				{
					ConfirmText.Text = Global_asax.GetTranslationText("the_email_entered_is_not_a_valid_email_address");
					ChangeConfirmDialog.Show();
					WaitPopupDialog.Hide();
					return;
				}
			}

			// UserNameLabel holds the name loaded by the edit branch of Page_Load.
			await UpdateGuestUser(UserNameLabel.Text, FirstNameTextBox.Text, LastNameTextBox.Text, datoPraefiks, datoSuffiks, CompanyName, Remarks, txtEmail.Text);
			ConfirmText.Text = Global_asax.GetTranslationText("the_user_has_been_edited");
			// Cleared so no password is sent unless it is read back below.
			UserPasswordLabel.Text = "";
			// Only -1 hides the print button here.
			if (GetPrintTemplate() != -1)
			{
				ChangeConfirm_Print.Visible = true;
			}
			if (!string.IsNullOrEmpty(GetGUMobileNumber(UserNameLabel.Text)) & Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense)
			{
				// The stored initial password is read back from GuestUsers for the SMS text.
				UserPasswordLabel.Text = await GetGuestUserPassword(UserNameLabel.Text);
				ChangeConfirm_SendSMS.Visible = true;
			}
			ChangeConfirmDialog.Show();
		}
		/// <summary>
		/// Returns the stored non-null initial password, or an empty string when the user has none.
		/// </summary>
		public async Task<string> GetGuestUserPassword(string sUserName)
		{
			using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand GetGuestUserPasswordCMD = new Microsoft.Data.SqlClient.SqlCommand("Select InitialPassword From GuestUsers Where UserName = @Username And (InitialPassword Is Not Null)", LocalSQLDBConnection);
				GetGuestUserPasswordCMD.Parameters.AddWithValue("UserName", sUserName);
				var dr = await GetGuestUserPasswordCMD.ExecuteReaderAsync();
				if (dr.HasRows)
				{
					dr.Read();
					return Convert.ToString(dr["InitialPassword"]);
				}
				else
				{
					return "";
				}
			}
		}
		/// <summary>
		/// Updates the row and moves it to the template selected in the dropdown, deletes the
		/// user's Students row, and calls CopyGuestUsersToTables on the same connection. It then
		/// saves or removes the phone number, logs the change, reloads the search index and
		/// recreates the directory account if the account is active now.
		/// </summary>
		public async Task UpdateGuestUser(string UserName, string FirstName, string LastName, DateTime StartDato, DateTime EndDato, string Company, string Comment, string MailAddress)
		{
			using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand UpdateGuestUserCMD = new Microsoft.Data.SqlClient.SqlCommand(@"
Update GuestUsers 
Set ConfigurationTable_ID = (Select Number From ConfigurationTable Where Template = @Template)
, FirstName = @FirstName
, LastName = @LastName
, StartDato = @StartDato
, EndDato = @EndDato
, CompanyName = @Company
, Remarks = @Comment
, MailAddress = @MailAddress
Where
(UserName = @UserName)

Delete Students Where (StudieNr = @UserName)
"
, LocalSQLDBConnection);
				UpdateGuestUserCMD.Parameters.AddWithValue("FirstName", FirstName);
				UpdateGuestUserCMD.Parameters.AddWithValue("LastName", LastName);
				UpdateGuestUserCMD.Parameters.AddWithValue("StartDato", StartDato);
				UpdateGuestUserCMD.Parameters.AddWithValue("EndDato", EndDato);
				UpdateGuestUserCMD.Parameters.AddWithValue("Company", Company);
				UpdateGuestUserCMD.Parameters.AddWithValue("Comment", Comment);
				UpdateGuestUserCMD.Parameters.AddWithValue("MailAddress", MailAddress);
				UpdateGuestUserCMD.Parameters.AddWithValue("UserName", UserName);
				UpdateGuestUserCMD.Parameters.AddWithValue("Template", TemplatesDropDownList.Text);
				await UpdateGuestUserCMD.ExecuteNonQueryAsync();
				await Global_asax.userManagement.CopyGuestUsersToTables(false,LocalSQLDBConnection);


			}
			// A number that is neither the placeholder nor blank is saved; anything else removes
			// the stored number.
			if (lblMobileNumberTextBox.Text != Global_asax.GetTranslationText("enter_mobile_number") && !string.IsNullOrWhiteSpace(lblMobileNumberTextBox.Text))
			{
				await UpdateMobileNumber(UserName);
			}
			else
			{
				await DeleteMobileNumber(UserName);
			}
			// Logged after the phone change so the log row carries the new number.
			Write2GULog("Update", UserName, FirstName, LastName, Company, Comment, MailAddress, StartDato, EndDato);
			await Global_asax.Search.LoadGuestUsers();
			// Runs only when the new range covers the current moment, for example a start
			// yesterday and an end tomorrow; the result of CreateUserInAd is not checked here.
			if (StartDato < DateTime.Now & EndDato > DateTime.Now)
			{
				await CreateUserInAd(UserName, TemplatesDropDownList.Text);
			}
		}
		/// <summary>
		/// Clears both phone columns on the Students row and deletes the phone row.
		/// </summary>
		public async Task DeleteMobileNumber(string UserName)
		{
			using (var LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				Microsoft.Data.SqlClient.SqlCommand DeleteMobileNumberCMD = new Microsoft.Data.SqlClient.SqlCommand(@"
Update Students SET PhoneNumber = Null, MobilePhone = Null Where (StudieNr = @Username)
Delete ActivitiesSMSPhoneNumbers Where (UserName = @Username)
"
, LocalSQLDBConnection);
				DeleteMobileNumberCMD.Parameters.AddWithValue("Username", UserName);
				await DeleteMobileNumberCMD.ExecuteNonQueryAsync();
			}
		}
		/// <summary>
		/// Sends the welcome or password SMS to each CSV-created account, or to the single account
		/// in the form, and records each outcome in the SMS log. It then closes the window.
		/// </summary>
		protected async void ChangeConfirm_SendSMS_Click(object sender, EventArgs e)
		{
			object ObjectException = default;
			string Message = "";
			UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
			ELDANOR.Common.SMS.SMS sms = default;

			if (Session["CSVUsers"] != null)
			{
				List<String> listOfUsers = (List<string>)Session["CSVUsers"];
				foreach (string item in listOfUsers)
				{
					Message = "";
					// With the welcome licence the selected template's welcome text is used; an
					// empty result falls through to the global guest password text.
					if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSWelcomeLicense)
					{
						Message = await GetSMSWelcomeTemplateText();
					}

					// CSV rows have eight columns here: the six normalised inputs plus the user
					// name and password appended by CreateGuestUserInDB_CSV, read as columns 6 and
					// 7.
					string[] columns = item.Split(';');

					var MobilePhone = Convert.ToString(columns[2]);
					var UserName = Convert.ToString(columns[6]);
					var userpassword = Convert.ToString(columns[7]);



					if (!string.IsNullOrEmpty(Message))
					{
						Message = await Global_asax.GenerateGlobalSMS(Message, UserVariablesObject.WebSiteID, UserName, userpassword);
					}
					else
					{
						// The fallback text is the GuestUserPassword string of the entry matching
						// the signed-in user's language.
						Message = await Global_asax.GenerateGlobalSMS(Global_asax.SMSGlobalStrings.Find(x => x.LanguageID == UserVariablesObject.LanguageID).GuestUserPassword, UserVariablesObject.WebSiteID, UserName, userpassword);
					}

					sms = new ELDANOR.Common.SMS.SMS
					{
						SendToPhone = MobilePhone,
						Message = Message,
						ModemType = Global_asax.SMSSettings.ModemType,
						SendToUserName = UserName,
						SendToDomain = UserVariablesObject.Domain,
						SendFromUserName = UserVariablesObject.UserName,
						SendFromDomain = UserVariablesObject.Domain,
						WhenSubmitted = DateTime.Now,
						AllowAnswerBack = false,
						Confidential = true,
						EntryType = ELDANOR.Common.SMS.EntryTypes.PortalSMS,
						UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID,
					};
					// 0 means sent, 1 means the application's own exception, and 2 means any other
					// exception; SQL exceptions are rethrown and stop the loop.
					int ErrorCode = 0;
					try
					{
						var SMSID = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
						sms.SMS_ID = SMSID;
						sms.Status = ELDANOR.Common.SMS.SMSStatus.Sent;
						sms.WhenSent = DateTime.Now;
						await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
					}
					catch (Microsoft.Data.SqlClient.SqlException) { throw; }
					catch (ELDANOR.UMSException ex)
					{
						ObjectException = ex;
						ErrorCode = 1;
					}
					catch (Exception ex)
					{
						ObjectException = ex;
						ErrorCode = 2;
					}

					switch (ErrorCode)
					{
						case 1:
							ELDANOR.UMSException umsEx = (ELDANOR.UMSException)ObjectException;
							// A missing answer from the modem is logged as a timeout,
							// ModemNotRespondingTryAgain writes no log row, and every other code
							// is logged as an error.
							if (umsEx.ExceptionCode == ELDANOR.UMSExceptionCode.Communication_CannotGetAnswerBackFromModem)
							{
								sms.Status = ELDANOR.Common.SMS.SMSStatus.Timeout;
								await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
							}
							else if (umsEx.ExceptionCode == ELDANOR.UMSExceptionCode.Communication_ModemNotRespondingTryAgain)
							{
							}
							else
							{
								sms.Status = ELDANOR.Common.SMS.SMSStatus.Error;
								await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
							}
							break;

						case 2:
							sms.Status = ELDANOR.Common.SMS.SMSStatus.Error;
							await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
							break;

						default:
							break;
					}

					// Reset so the next row starts without the previous row's exception.
					ObjectException = null;
				}
			}
			else
			{
				// Single-user path: the same steps as a CSV row, with number, name and password
				// taken from the form controls.
				if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSWelcomeLicense)
				{
					Message = await GetSMSWelcomeTemplateText();
				}

				if (!string.IsNullOrEmpty(Message))
				{
					Message = await Global_asax.GenerateGlobalSMS(Message, UserVariablesObject.WebSiteID, UserNameLabel.Text, UserPasswordLabel.Text);
				}
				else
				{
					Message = await Global_asax.GenerateGlobalSMS(Global_asax.SMSGlobalStrings.Find(x => x.LanguageID == UserVariablesObject.LanguageID).GuestUserPassword, UserVariablesObject.WebSiteID, UserNameLabel.Text, UserPasswordLabel.Text);
				}

				sms = new ELDANOR.Common.SMS.SMS
				{
					SendToPhone = lblMobileNumberTextBox.Text,
					Message = Message,
					ModemType = Global_asax.SMSSettings.ModemType,
					SendToUserName = UserNameLabel.Text,
					SendToDomain = UserVariablesObject.Domain,
					SendFromUserName = UserVariablesObject.UserName,
					SendFromDomain = UserVariablesObject.Domain,
					WhenSubmitted = DateTime.Now,
					AllowAnswerBack = false,
					Confidential = true,
					EntryType = ELDANOR.Common.SMS.EntryTypes.PortalSMS,
					UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID,
				};

				int ErrorCode = 0;
				try
				{
					var SMSID = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, sms);
					sms.SMS_ID = SMSID;
					sms.Status = ELDANOR.Common.SMS.SMSStatus.Sent;
					sms.WhenSent = DateTime.Now;
					await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
				}
				catch (Microsoft.Data.SqlClient.SqlException) { throw; }
				catch (ELDANOR.UMSException ex)
				{
					ObjectException = ex;
					ErrorCode = 1;
				}
				catch (Exception ex)
				{
					ObjectException = ex;
					ErrorCode = 2;
				}

				switch (ErrorCode)
				{
					case 1:
						ELDANOR.UMSException umsEx = (ELDANOR.UMSException)ObjectException;
						if (umsEx.ExceptionCode == ELDANOR.UMSExceptionCode.Communication_CannotGetAnswerBackFromModem)
						{
							sms.Status = ELDANOR.Common.SMS.SMSStatus.Timeout;
							await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
						}
						else if (umsEx.ExceptionCode == ELDANOR.UMSExceptionCode.Communication_ModemNotRespondingTryAgain)
						{
						}
						else
						{
							sms.Status = ELDANOR.Common.SMS.SMSStatus.Error;
							await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
						}
						break;

					case 2:
						sms.Status = ELDANOR.Common.SMS.SMSStatus.Error;
						await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, sms);
						break;

					default:
						break;
				}
			}



			// Ends by reloading the top window, whatever the SMS outcome.
			CloseThisWindow(sender, e);
		}
		/// <summary>
		/// Writes a script that opens the print page for the user and template ID in a new window.
		/// CloseThisWindow then adds the reload script, so both run in that order.
		/// </summary>
		protected async void ChangeConfirm_Print_Click(object sender, EventArgs e)
		{
			Response.Write("<script>window.open('/GU/GUPrintPage.aspx?User=" + UserNameLabel.Text + "&TemplateID=" + await Global_asax.HentConfigurationTable_ID_Via_TemplateName(TemplatesDropDownList.Text) + "','_blank');</script>");
			CloseThisWindow(sender, e);
		}
		/// <summary>
		/// Refreshes the maximum days, the CSV row and the help text for the newly selected
		/// template.
		/// </summary>
		protected void TemplatesDropDownList_SelectedIndexChanged(Object sender, EventArgs e)
		{
			UpdateTemplateInfo();
		}

        /// <summary>
        /// Registers a startup script that shows the upload window once the client application has
        /// loaded and then unhooks itself, so it fires only once.
        /// </summary>
        protected void btnSelectFile_Click(object sender, EventArgs e)
        {
            string show = "function f(){$find(\"" + radUploadCSVWindow.ClientID + "\").show(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "key", show, true);
        }

        protected void ReadGuestCSV_Click(object sender, EventArgs e)
        {
            // With more than one upload, every file is deleted and a fixed message is shown, so
            // nothing is read.
            if (radUploadCSV.UploadedFiles.Count > 1)
            {
                foreach (Telerik.Web.UI.UploadedFile file in radUploadCSV.UploadedFiles)
                {
                    System.IO.File.Delete(radUploadCSV.TargetFolder + "/" + file.FileName);
                }
                ConfirmText.Text = "Det kun muligt at uploade en csv af gangen.";
                ChangeConfirmDialog.Show();
                return;
            }
            else
            {
                // Reads the single uploaded file from the target folder using the default
                // encoding.
                List<String> lines = System.IO.File.ReadLines(radUploadCSV.TargetFolder + "/" + radUploadCSV.UploadedFiles[0].FileName, System.Text.Encoding.Default).ToList();
                // Blank lines are removed first so that a leading blank line is not taken for the
                // header.
                lines.RemoveAll(x => string.IsNullOrWhiteSpace(x));
                // The first remaining line is the header and is dropped only when at least one
                // more line follows; a file with a single line keeps it as data.
                if(lines.Count >1) { 
                    lines.RemoveAt(0);
                }
                // The file is deleted straight after reading; only the lines in session remain.
                System.IO.File.Delete(radUploadCSV.TargetFolder + "/" + radUploadCSV.UploadedFiles[0].FileName);

                var UserVariablesObject = (UserVariables)Session["UserVariables"];
                // Shows the number of rows to import together with the file name.
                CSVFilenameTextBox.Text = $"({lines.Count.ToString()} {Global_asax.GetTranslationText("users")}) {radUploadCSV.UploadedFiles[0].FileName}";
                CSVFilenameTextBox.Style["color"] = "black";
                // The single-user fields are disabled while CSV rows are pending;
                // CreateButton_Click takes the CSV path whenever Session["CSVUsers"] is set.
                FirstNameTextBox.Enabled = false;
                LastNameTextBox.Enabled = false;
                CompanyTextBox.Enabled = false;
                CommentTextBox.Enabled = false;
                lblMobileNumberTextBox.Enabled = false;
                txtEmail.Enabled = false;
                Session["CSVUsers"] = lines;
            }
        }
        /// <summary>
        /// Creates the account for one CSV row. It finds the row by its six-column text, inserts
        /// with a fresh name and password using the same retry rule as CreateUserInDB, and appends
        /// ";name;password" to the row. It then saves the phone number, logs, and creates the
        /// directory account when the start is no later than tomorrow.
        /// </summary>
        public async Task CreateGuestUserInDB_CSV(string FirstName, string LastName,string mobilePhone, string CompanyName, string Remarks, string MailAddress, DateTime startDate, DateTime endDate)
        {
            List<String> listOfUsers = (List<string>)Session["CSVUsers"];
            // Null entries are compared as empty strings; the match must equal the normalised row
            // that CreateButton_Click wrote back.
            var foundUser = listOfUsers.FindIndex(x => (x??"" ) == FirstName + ";" + LastName + ";" + mobilePhone + ";" + CompanyName + ";" + Remarks + ";" + MailAddress);
            string Username = "";
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            using (var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync(""))
            {
                int ConfigurationTable_ID = await Global_asax.HentConfigurationTable_ID_Via_TemplateName(TemplatesDropDownList.Text);
                // Same retry loop as in CreateUserInDB: a failure is retried with the next counter
                // value only when the name already exists in GuestUsers.
                while (true)
                {
                    Username = Convert.ToString(GetUserName());
                    var UserPassword = await Global_asax.userManagement.GeneratePassword(Username, "", TemplatesDropDownList.Text, false, null);
  

                    var SQLDBSTRING =
@"
Insert Into GuestUsers (UserName, FirstName, LastName, StartDato, EndDato, InitialPassword, ConfigurationTable_ID, CompanyName, Remarks, MailAddress)
Values (@Username, @FirstName, @LastName, @StartDate, @EndDate, @NewPassword, @ConfigID, @CompanyName, @Remarks, @MailAddress)
";
                    try
                    {
                        Microsoft.Data.SqlClient.SqlCommand SQLDBCommand = new Microsoft.Data.SqlClient.SqlCommand(
                            SQLDBSTRING,
                            LocalSQLDBConnection
                        );
                        SQLDBCommand.Parameters.AddWithValue("PerformedBy", UserVariablesObject.UserName);
                        SQLDBCommand.Parameters.AddWithValue("Username", Username);
                        SQLDBCommand.Parameters.AddWithValue("FirstName", FirstName);
                        SQLDBCommand.Parameters.AddWithValue("LastName", LastName);
                        SQLDBCommand.Parameters.AddWithValue("MailAddress", MailAddress);
                        SQLDBCommand.Parameters.AddWithValue("StartDate", startDate);
                        SQLDBCommand.Parameters.AddWithValue("EndDate", endDate);
                        SQLDBCommand.Parameters.AddWithValue("NewPassword", UserPassword);
                        SQLDBCommand.Parameters.AddWithValue("ConfigID", ConfigurationTable_ID);
                        SQLDBCommand.Parameters.AddWithValue("CompanyName", CompanyName);
                        SQLDBCommand.Parameters.AddWithValue("Remarks", Remarks);

        
                        await SQLDBCommand.ExecuteNonQueryAsync();
                        // Appending the name and password gives the row the eight columns that
                        // ChangeConfirm_SendSMS_Click reads.
                        listOfUsers[foundUser] = listOfUsers[foundUser] + ";" + Username + ";" + UserPassword;
                        break;
                    }
                    catch (Exception ex)
                    {
                        Global_asax.objEventLog.WriteEntry("Guest user creation error. Username = " + Username + "\r\n" + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                        if (string.IsNullOrEmpty(Username) || !await GuestUserNameExists(Username))
                            throw;
                    }
                }
                // Runs once for each created row, on the connection used for the insert.
                await Global_asax.userManagement.CopyGuestUsersToTables(false, LocalSQLDBConnection);
            }

            if (!string.IsNullOrEmpty(mobilePhone))
            {
                // UpdateMobileNumber reads the number from the text box, so the CSV value is
                // placed there first.
                lblMobileNumberTextBox.Text = mobilePhone;
                await UpdateMobileNumber(Username);
            }
            Write2GULog("Create", Username, FirstName, LastName, CompanyName, Remarks, MailAddress, startDate, endDate);
            // Same rule as the single-user path: accounts starting no later than tomorrow get
            // their directory account now.
            if (startDate <= DateTime.Today.AddDays(1))
            {
                if (!await CreateUserInAd(Username, TemplatesDropDownList.Text))
                {
                    // A failed directory creation deletes the new rows again and returns before
                    // the list is stored back in session.
                    await DeleteGuestUser(Username);
                    ConfirmText.Text = Global_asax.GetTranslationText("error_during_creation");
                    ChangeConfirmDialog.Show();
                    return;
                }
            }
            // Stores the list with this row's appended name and password for the SMS step.
            Session["CSVUsers"] = listOfUsers;
            
        }

        /// <summary>
        /// True when at least one GuestUsers row already has this name; the insert loops use it to
        /// tell a name clash from other failures.
        /// </summary>
        private async Task<bool> GuestUserNameExists(string UserName)
        {
            using (var con = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            using (var cmd = new Microsoft.Data.SqlClient.SqlCommand("Select Count(*) From GuestUsers Where (UserName = @Username)", con))
            {
                cmd.Parameters.AddWithValue("Username", UserName);
                return Convert.ToInt32(await cmd.ExecuteScalarAsync()) > 0;
            }
        }

        /// <summary>
        /// Closes the dialog by reloading the top window.
        /// </summary>
        protected void ChangeConfirm_Close_Click(object sender, EventArgs e)
        {
            CloseThisWindow(sender, e);
        }

    }
}
