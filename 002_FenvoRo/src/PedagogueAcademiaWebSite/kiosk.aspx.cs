/*
 * Runs a kiosk page where a user resets their directory password by typing a personal number.
 * Page_Load first requires a kiosk-mode session, then arms a browser timer that returns to the
 * kiosk login and, on the first request, sets the labels' language. The button handler looks up
 * the user by number with LookupUser. It then calls ResetPassword4User, which checks the user's
 * group through a domain service account, sets a generated password in the directory and stores
 * it. The result is shown in a modal popup, and an SMS is sent when licensed; Confirm_Close
 * reloads the page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
	public class kiosk : UMSPage
	{
		protected Label module_header;
		protected Label module_text;
		protected ScriptManager ScriptManager1;
		protected ListBox ResetPasswordForGroups;
		protected Button ShowChangeConfirmButton;
		protected Panel ShowChangeConfirmPopup;
		protected Label ChangeConfirmHeaderLbl;
		protected Label ChangeConfirmTextLbl;
		protected Button Confirm_Close;
		protected AjaxControlToolkit.ModalPopupExtender ChangeConfirmDialog;
		protected Panel PanelHolder;
		protected HtmlGenericControl SearchHolder;
		protected Label ExplainHeader;
		protected Label ExplainText;
		protected TextBox SearchCPRTextBox;
		protected Button ChangePasswordButton;
		protected AjaxControlToolkit.MaskedEditExtender CPRValidator;

		public kiosk()
			: base(true)
		{
			Load += Page_Load;
		}

		protected void Page_Load(Object sender, EventArgs e)
		{
			#region Security

			// The page runs only in a kiosk session; the return stops the rest of the load,
			// including the UserVariables cast further down that a null session value would break.
			if ((Session["UserVariables"] == null || !((UserVariables)Session["UserVariables"]).KioskMode))
			{
				Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
				Response.Write("<script>top.location.replace('/ErrorMessage.aspx');</script>");
				return;
			}

			#endregion


			ChangeConfirmTextLbl.Text = "";

			string sScript;
			// Session.Timeout is in minutes, so the interval is half of it in milliseconds: a 20
			// minute timeout gives 10 * 60000 = 600000, and the browser moves to winlogin.aspx
			// after ten minutes.
			sScript = "<script language=javascript type='text/javascript'>" +
			   " window.setInterval('self.location=\"/UMSLogin/winlogin.aspx\";', " + Convert.ToString((Session.Timeout / (double)2) * 60000) + "); " +
			   "</script> ";

			//Switch to kiosk login when time has run out:
			Page.ClientScript.RegisterStartupScript(this.GetType(), "LoginExpiresKiosk", sScript);

			// Only Danish and the two English variants change Session["Language"]; any other
			// LanguageID leaves it as it was before ChangeLanguage fills the labels.
			if (!Page.IsPostBack)
			{
				switch (((UserVariables)Session["UserVariables"]).LanguageID)
				{
					case ELDANOR.Common.LanguageTypes.Danish: //DANISH
						Session["Language"] = "danish";
						break;
					case ELDANOR.Common.LanguageTypes.International_English: //INT ENGLISH
					case ELDANOR.Common.LanguageTypes.UK_English: //ENGLISH
						Session["Language"] = "english";
						break;
				}
				ChangeLanguage();
			}

			// Focus is put back on the number box on every request, postbacks included, so the
			// next user can type at once.
			ScriptManager.GetCurrent(this.Page).SetFocus(SearchCPRTextBox.ClientID);
		}

		private void ChangeLanguage()
		{
			module_header.Text = Global_asax.GetTranslationText("reset_your_password");
			module_text.Text = Global_asax.GetTranslationText("reset_your_password_by_entering_your_ssn");
			ExplainHeader.Text = Global_asax.GetTranslationText("please_enter_your_ssn");
			ExplainText.Text = Global_asax.GetTranslationText("when_you_enter_your_snn_you_will_be_able_to_reset_your_password");
			ChangePasswordButton.Text = Global_asax.GetTranslationText("reset_password");

			Confirm_Close.Text = Global_asax.GetTranslationText("ok");

			//Hide the SSN digits:
			if (!((UserVariables)Session["UserVariables"]).KioskSSNClearText)
			{
				SearchCPRTextBox.TextMode = TextBoxMode.Password;
			}
		}

		protected async void ChangePasswordButton_Click(Object sender, EventArgs e)
		{
			// Input shorter than 10 characters, or still holding the mask's underscore prompt
			// characters, gets the same "not found" message as an unknown number.
			if (SearchCPRTextBox.Text.Length >= 10 & !(SearchCPRTextBox.Text.Contains("_")))
			{
				DataSet UserInformation = new DataSet();
				string MessageReturned = "";

				// Dashes are stripped first, so "010203-1234" is looked up as "0102031234"; null
				// means either no match or a failed query.
				UserInformation = LookupUser(SearchCPRTextBox.Text.Replace("-", ""));
				if (UserInformation != null)
				{
					string NewPassword;
					try
					{
						// Only the first row is used; the query returns "Template" and "DOMAIN",
						// which are read here as "TEMPLATE" and "Domain" through the DataTable's
						// case-insensitive column lookup.
						NewPassword = await ResetPassword4User(Convert.ToString(UserInformation.Tables[0].Rows[0]["LOGIN"]), Convert.ToString(UserInformation.Tables[0].Rows[0]["TEMPLATE"]));
					}
					catch (Exception ex)
					{
						// Any failure in the reset is logged with the login and stack trace, a
						// generic error is shown, and the return skips the SMS step.
						Global_asax.objEventLog.WriteEntry(String.Format("{0} - {1}\r\nFULL STACK: {2}", UserInformation.Tables[0].Rows[0]["LOGIN"], ex.Message, ex.StackTrace), EventLogEntryType.Error);
						ChangeConfirmHeaderLbl.Text = Global_asax.GetTranslationText("error_during_reset_of_your_password");
						ChangeConfirmTextLbl.Text = Global_asax.GetTranslationText("try_again_or_contact_the_it_department");
						SearchCPRTextBox.Text = "";
						ChangeConfirmDialog.Show();
						return;
					}
					ChangeConfirmHeaderLbl.Text = Global_asax.GetTranslationText("your_password_has_now_been_reset");
					// The new password is shown on screen as HTML together with the login.
					ChangeConfirmTextLbl.Text = string.Format("{0}: {1}\n<br>{2}: {3}<br>",
						Global_asax.GetTranslationText("username"),
						UserInformation.Tables[0].Rows[0]["LOGIN"],
						Global_asax.GetTranslationText("password"),
						NewPassword);
					//SMS Confirmations etc
					if (Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].SMSLicense
						& UserInformation.Tables[0].Rows[0]["Mobile"] != DBNull.Value)
					{
						// An SMS is only attempted when the website has an SMS licence and the
						// Mobile column is not DBNull.
						ELDANOR.Data.Models.UserVariables UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];
						// The SMS text comes from the template for the session's language, filled
						// with the login and the new password.
						MessageReturned = await Global_asax.GenerateGlobalSMS(Global_asax.SMSGlobalStrings.Find(x => x.LanguageID == UserVariablesObject.LanguageID).NewPasswordKiosk, UserVariablesObject.WebSiteID,
							Convert.ToString(UserInformation.Tables[0].Rows[0]["LOGIN"]), NewPassword);
						ELDANOR.Common.SMS.SMS SMSMessage = new ELDANOR.Common.SMS.SMS
						{
							SendToPhone = Convert.ToString(UserInformation.Tables[0].Rows[0]["Mobile"]),
							Message = MessageReturned,
							ModemType = Global_asax.SMSSettings.ModemType,
							SendToUserName = Convert.ToString(UserInformation.Tables[0].Rows[0]["LOGIN"]),
							SendToDomain = Convert.ToString(UserInformation.Tables[0].Rows[0]["Domain"]),
							SendFromUserName = "Kiosk",
							SendFromDomain = "Kiosk",
							WhenSubmitted = DateTime.Now,
							AllowAnswerBack = false,
							Confidential = true,
							EntryType = ELDANOR.Common.SMS.EntryTypes.Normal,
							UMSWebGeneralSettings_ID = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].UMSWebGeneralSettings_ID
						};
						// A successful send records the provider's message id, the sent status and
						// time before writing the log row.
						try
						{
							string MessageSendResult = await Global_asax.SMS.SendSMS2User(Global_asax.SMSSettings, SMSMessage);
							SMSMessage.SMS_ID = MessageSendResult;
							SMSMessage.Status = ELDANOR.Common.SMS.SMSStatus.HasBeenSend;
							SMSMessage.WhenSent = DateTime.Now;
							//Log to table on server:
							await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, SMSMessage);
						}
						catch (UMSException ex)
						{
							// Running out of credit logs the message as Pending, a bad mobile
							// format writes no log row, and any other UMSException logs it as
							// Error.
							if (ex.ExceptionCode == UMSExceptionCode.SMS_NoMoneyLeft)
							{
								/* No money so log as pending: */
								SMSMessage.Status = ELDANOR.Common.SMS.SMSStatus.Pending;
								await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, SMSMessage);
							}
							else if (ex.ExceptionCode == UMSExceptionCode.SMS_WrongMobileFormat)
							{
								/* No mobile number can be defined! -> Do not send to the log! */
							}
							else
							{
								/* Something went wrong logged as error */
								SMSMessage.Status = ELDANOR.Common.SMS.SMSStatus.Error;
								await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, SMSMessage);
							}
						}
						catch (Exception)
						{
							// Exceptions that are not UMSException are also logged with Error
							// status.
							SMSMessage.Status = ELDANOR.Common.SMS.SMSStatus.Error;
							await Global_asax.SMS.WriteSMS2Log(Global_asax.SMSSettings, SMSMessage);
						}
						// The confirmation line is appended whatever the send outcome was.
						ChangeConfirmTextLbl.Text += "<br>" + Global_asax.GetTranslationText("an_sms_has_been_sent_as_confirmation");
					}
					// The number is cleared from the box before the popup opens, so it is not left
					// for the next person.
					SearchCPRTextBox.Text = "";
					ChangeConfirmDialog.Show();

					///This FORM has the following elements:
					///Textbox - SearchCPRTextBox
					///Button - ChangePasswordButton
				}
				else
				{
					// No user matched the number, or the lookup failed.
					ChangeConfirmHeaderLbl.Text = Global_asax.GetTranslationText("info");
					ChangeConfirmTextLbl.Text = Global_asax.GetTranslationText("unable_to_find_the_ssn_number_entered");
					SearchCPRTextBox.Text = "";
					ChangeConfirmDialog.Show();
				}
			}
			else
			{
				ChangeConfirmHeaderLbl.Text = Global_asax.GetTranslationText("info");
				ChangeConfirmTextLbl.Text = Global_asax.GetTranslationText("unable_to_find_the_ssn_number_entered");
				SearchCPRTextBox.Text = "";
				ChangeConfirmDialog.Show();
			}
			new ScriptManager();
			ScriptManager.GetCurrent(this.Page).SetFocus(SearchCPRTextBox.ClientID);
		}

		/// <summary>
		/// Finds one student by personal number, with the login, the domain and template from the
		/// student's primary configuration row, and a mobile number. The mobile is the activities
		/// SMS number when that is non-empty, otherwise the student's own mobile, otherwise an
		/// empty string. Returns null when nothing matches or when any error occurs.
		/// </summary>
		private DataSet LookupUser(string CPR)
		{
			using (SqlConnection myConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling(""))
			{
				string SQLString = @"
SELECT TOP 1 Students.FORNAVNE, Students.STUDIENR AS LOGIN, ConfigurationTable.FQDNAddUser AS DOMAIN, ConfigurationTable.Template 
, Case When ISNULL(ActivitiesSMSPhoneNumbers.PhoneNumber, '') <> '' Then ActivitiesSMSPhoneNumbers.PhoneNumber Else IsNull(Students.MobilePhone, '') End AS Mobile 
FROM Students 
JOIN ConfigurationTable ON Students.PrimaryTemplateNumber = ConfigurationTable.Number
LEFT JOIN ActivitiesSMSPhoneNumbers ON Students.STUDIENR = ActivitiesSMSPhoneNumbers.UserName 
WHERE 
(Students.CPR = @CPR)
";
				try
				{
					SqlCommand myCommand = new SqlCommand(SQLString, myConnection);
					myCommand.Parameters.AddWithValue("CPR", CPR);
					DataSet oDataSet1 = new DataSet();
					SqlDataAdapter dAdapter4AD = new SqlDataAdapter(myCommand);
					dAdapter4AD.Fill(oDataSet1);
					if (oDataSet1.Tables[0].Rows.Count > 0)
						return oDataSet1;
					else
						return null;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Resets the directory password for UserName and returns the new password; it throws when
		/// no service account, directory user or allowed group is found, and the button handler
		/// turns that into the error popup.
		/// </summary>
		public async Task<string> ResetPassword4User(string UserName, string Template)
		{
			using (SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
			{
				SqlCommand myCommand = new SqlCommand(@"
Select Distinct DomainAccounts.DomainAccounts_ID 
From DomainAccounts
Join ConfigurationTable On (ConfigurationTable.FQDNAddUser = DomainAccounts.Domain)
Where
(ConfigurationTable.Template = @Template) 
", LocalSQLDBConnection);
				myCommand.Parameters.AddWithValue("Template", Template);
				using (SqlDataReader myReader1 = myCommand.ExecuteReader())
				{
					// Only the first service account for the template's domain is used; HasRows is
					// checked after Read, and no rows raise an exception.
					myReader1.Read();
					if (!myReader1.HasRows)
					{
						myReader1.Close();
						throw new Exception("No rows found in database");
					}
					//Get service account with READ and WRITE on the AD:
					ELDANOR.Common.DomainAccount LocalServiceAccount = Global_asax.userManagement.GetDomainAccount((int)myReader1["DomainAccounts_ID"]);

					//Check group membership:
					DirectoryEntry LDAPImpersonatedServiceAccount = new DirectoryEntry("LDAP://" + LocalServiceAccount.Domain, LocalServiceAccount.Domain + "\\" + LocalServiceAccount.Username, LocalServiceAccount.Password);
					// The user's groups are read through the service account's credentials; the
					// directory entry is disposed straight after, and null means the user was not
					// found.
					System.Collections.Generic.List<string> UsersMemberOfGroups = Global_asax.AD_WEB.GetMemberOfGroups(UserName, LDAPImpersonatedServiceAccount);
					LDAPImpersonatedServiceAccount.Dispose();
					if (UsersMemberOfGroups == null)
					{
						throw new Exception("Could not find domain user to use for reset.");
					}
					bool MemberOfGroup = false;
					foreach (string sGroup in UsersMemberOfGroups)
					{
						string[] sStr = sGroup.Split(new string[] { "\r\n" }, StringSplitOptions.None);
						// Each group entry is cut at the first CRLF and lowercased before an exact
						// comparison with the session's allowed group. For example,
						// "Students\r\n..." becomes "students", so a configured value with
						// capitals never matches.
						if ((((UserVariables)Session["UserVariables"]).Kiosk_AllowPasswordChangeGroup ?? "") == (sStr[0].ToLower() ?? ""))
						{
							MemberOfGroup = true;
							break;
						}
					}
					if (!MemberOfGroup)
					{
						throw new Exception("Could not find the group membership that gives the rights to reset password.");
					}
					//Create new password for the user:
					System.Collections.Generic.List<KeyValuePair<string, string>> Password = await Global_asax.userManagement.GeneratePassword(new System.Collections.Generic.List<string>() { UserName }, true, LocalSQLDBConnection);
					//Change the password on the AD:
					string NewPassword = Password.First().Value;
					// The first generated password is set in the directory with the service
					// account's credentials. The database insert runs afterwards, so an exception
					// there reaches the caller's error path after the directory password has
					// already changed.
					Global_asax.AD_WEB.ResetPassword4User(UserName, NewPassword, false, LocalServiceAccount.Domain, LocalServiceAccount.Username, LocalServiceAccount.Password);

					await Global_asax.InsertPasswordIntoDB(UserName, NewPassword, "UMS Web");
					return NewPassword;
				}
			}
		}

		/// <summary>
		/// Reloading kiosk.aspx in the top window brings back an empty form for the next user.
		/// </summary>
		protected void Confirm_Close_Click(object sender, EventArgs e)
		{
			Response.Write("<script>top.location.replace('kiosk.aspx');</script>");
		}
	}
}
