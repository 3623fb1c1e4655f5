/*
 * Renders an information card for a user, course, department or activity picked by the TYPE and
 * LOGIN query values. NAME gives an activity caption, and BLOCKFROM and BLOCKTO give an
 * internet-block period. On first load Page_Load sends anonymous viewers to login and rejects
 * student or untyped viewers. For most types it then checks that the viewer's own search finds the
 * target. Activities go to FetchActivity; other types go to FetchStudentWithAbsence, which fills
 * courses and departments itself and passes people to FetchUser. FetchUser reads one Students row
 * and gets UPN and disabled state through FetchADAttributes, using the connection Page_Load opens.
 */
using System;
using System.Data.Common;
using System.DirectoryServices;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Searches;

namespace FenvoRo
{
    public class InfoPage : UMSPage
    {
        /// <summary>
        /// ASP.NET binds these protected fields to the server controls with the same IDs in the
        /// page markup. The code below sets a container's Visible alongside its label's Text.
        /// </summary>
        protected Telerik.Web.UI.RadCodeBlock rcbCssHandler;
        protected HtmlTable TableInfoHolder;
        protected HtmlImage pictureHolder;
        protected Label lblDisplayname;
        protected Label lblLogin;
        protected Label lblType;
        protected HtmlGenericControl UniloginContainer;
        protected Label lblUnilogin;
        protected HtmlGenericControl HomeGroup;
        protected Label lblHomeGroup;
        protected HtmlGenericControl UPNDiv;
        protected Label lblUPNName;
        protected HtmlGenericControl DatesDiv;
        protected Label lblDates;
        protected HtmlGenericControl PasswordDiv;
        protected Label LblPassword;
        protected HtmlGenericControl CellNumberDiv;
        protected Label lblCellNumber;
        protected Label lblWorkPhone;
        protected Label lblWorkMobilePhone;
        protected HtmlGenericControl MailDiv;
        protected Label lblMail;
        protected HtmlGenericControl SSNDiv;
        protected Label lblSSN;
        protected HtmlGenericControl GuestCompanyDiv;
        protected Label LblCompanyName;
        protected HtmlGenericControl BlockedDiv;
        protected Label LblBlocked;
        protected HtmlGenericControl SchoolComunity;
        protected Label LblSchoolComunity;
        protected Label lblIDFromAdminSystem;

        /// <summary>
        /// Wires the two lifecycle handlers. Page_Load runs on every request, postbacks included;
        /// only the login and role checks inside it are limited to the first load.
        /// </summary>
        public InfoPage() : base(needsAuthentication: true)
        {
            Load += Page_Load;
            PreRenderComplete += Page_PreRenderComplete;
        }

        protected async void Page_Load(object sender, EventArgs e)
        {
            var rawType = Request.QueryString["TYPE"];

            // Without a TYPE value nothing below runs, so the card keeps its markup defaults.
            if (string.IsNullOrWhiteSpace(rawType)) return;

            var userVariableObject = (UserVariables) Session["UserVariables"];
            var login = Request.QueryString["LOGIN"];
            var rawBlockFrom = Request.QueryString["BLOCKFROM"];
            var rawBlockTo = Request.QueryString["BLOCKTO"];
            var name = Request.QueryString["NAME"];

            // The login and role checks run only on the first load, not on postbacks.
            if (Page.IsPostBack == false)
            {
                if (Session["UserName"] == null)
                {
                    // Stores the requested path in FromHTTP, then hands the request to the login
                    // page with Server.Transfer, which keeps the browser URL unchanged.
                    Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }

                // Clears any stored return path once a logged-in user reaches this page.
                Session["FromHTTP"] = "";

                // An empty user type is treated the same as a student: both get error message 6.
                // Redirect with false plus CompleteRequest ends the request without aborting the
                // thread, so the explicit return is what stops the rest of this method.
                if (String.IsNullOrEmpty(userVariableObject.UserType) | userVariableObject.UserType == "student")
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6); //Bad request, employees only
                    Response.Redirect("/ErrorMessage.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    return;
                }
            }

            // Runs before the type dispatch, so a block period shows for any type. It hides
            // DatesDiv, but FetchActivity and the guest branch of FetchUser set DatesDiv visible
            // again later.
            InternetBlockInfo(rawBlockFrom, rawBlockTo);

            // Hidden by default. Only FetchUser turns the picture on, so courses, departments and
            // activities never display one.
            pictureHolder.Visible = false;

            var UserVariablesObject = (UserVariables) Session["UserVariables"];
            // The connection is disposed when Page_Load finishes, so every helper that receives it
            // must finish its queries first; each helper is awaited below.
            using var LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");

            // The prefix test is case-sensitive: only an uppercase A or B selects the activity
            // branch. A lowercase b falls through to the employee case of the switch below.
            if (rawType.StartsWith("A") || rawType.StartsWith("B"))
            {
                // Looks the login up as an activity first and falls back to multiple-user groups.
                // If the viewer's search finds neither, the page stays empty.
                var activities =
                    await Global_asax.Search.GetActivities(UserVariablesObject, login, false, true);
                if (!activities.Any())
                {
                    activities =
                        await Global_asax.Search.GetMultipleUsersGroups(UserVariablesObject, login, false,
                            true);
                }

                if (!activities.Any()) return;

                await FetchActivity(login, name, LocalSQLDBConnection);
                return;
            }

            // Each case reruns the viewer's own search for the login and stops when it finds
            // nothing, so the card fills only for someone the viewer could have found. Types
            // outside e, b, s, m and g, such as c and d, skip this check and go straight on.
            switch (rawType.ToLower() ?? "")
            {
                case "e":
                case "b":
                    var employees =
                        await Global_asax.Search.GetEmployees(UserVariablesObject, login, false, false, false, 300,
                            true);
                    if (employees.Any() == false) return;
                    break;
                case "s":
                    var students = await Global_asax.Search.GetStudents(UserVariablesObject, login, false, false,
                        false, 300, true);
                    if (students.Any() == false) return;
                    break;
                case "m":
                    var mutipleUsers =
                        await Global_asax.Search.GetMultipleUsers(UserVariablesObject, login, false, true);
                    if (mutipleUsers.Any() == false) return;
                    break;
                case "g":
                    var guestUsers =
                        await Global_asax.Search.GetGuestUsers(UserVariablesObject, login, false, true);
                    if (guestUsers.Any() == false) return;
                    break;
            }

            // Courses (c), departments (d) and every other type, treated as people, are dispatched
            // from here.
            await FetchStudentWithAbsence(login, rawType, userVariableObject, LocalSQLDBConnection);
        } //Sætter siden op afhængig af valgt type bruger/resource

        /// <summary>
        /// Function to fetch start and end dates for a given user name
        /// </summary>
        /// <param name="UserName">The given user name</param>
        /// <param name="PrimmaryTemplate_ID">The primary template</param>
        /// <param name="TableName">The table name to grab dates from</param>
        /// <param name="localSQLDBConnection"></param>
        /// <returns>Returns a string containing the start date and end date for the user</returns>
        public async Task<string> GetUserDates(string UserName, string PrimmaryTemplate_ID, string TableName,
            SqlConnection localSQLDBConnection)
        {
            // Table names cannot be SQL parameters, so TableName is part of the command text. The
            // configuration ID and user name go in as parameters, and this page passes only
            // GuestUsers or MultipleUsers as the table.
            var SqlCommand = new SqlCommand($@"
SELECT StartDato, EndDato
From {TableName}
Where 
(ConfigurationTable_ID = @Configuration)
AND (UserName = @UserName)
", localSQLDBConnection);
            SqlCommand.Parameters.AddWithValue("@Configuration", PrimmaryTemplate_ID);
            SqlCommand.Parameters.AddWithValue("@UserName", UserName);

            using var myReader = await SqlCommand.ExecuteReaderAsync();

            // With no matching row the result is an empty string, so callers show their caption
            // with nothing after it.
            if (myReader.HasRows == false) return "";

            // Only the first row is used. Its two dates are formatted day-month-year around the
            // translated word for "to", as in "dd-MM-yyyy to dd-MM-yyyy".
            myReader.Read();

            //If startdate/enddate are null, they will be 01.01.0001 0:00:00
            return string.Format("{0:dd-MM-yyyy} {1} {2:dd-MM-yyyy}", Convert.ToDateTime(myReader["StartDato"]),
                Global_asax.GetTranslationText("to"), Convert.ToDateTime(myReader["EndDato"]));
        }

        /// <summary>
        /// Runs late in the page lifecycle and forces the four core labels visible, whatever
        /// earlier steps set.
        /// </summary>
        private void Page_PreRenderComplete(object sender, EventArgs e)
        {
            lblDisplayname.Visible = true;
            lblLogin.Visible = true;
            lblType.Visible = true;
            lblDates.Visible = true;
        }

        /// <summary>
        /// Shows the block period only when both ends are present. The values come straight from
        /// the query string, so they are HTML-encoded before going into the label.
        /// </summary>
        private void InternetBlockInfo(string blockFrom, string blockTo)
        {
            if (string.IsNullOrWhiteSpace(blockFrom) == false & string.IsNullOrWhiteSpace(blockTo) == false)
            {
                //Information om tidsrum for internetblokering bliver vist
                DatesDiv.Visible = false;
                BlockedDiv.Visible = true;
                LblBlocked.Text = "Blokeret: " + HttpUtility.HtmlEncode(blockFrom) + " til " + HttpUtility.HtmlEncode(blockTo);
            }
        }

        private async Task FetchStudentWithAbsence(string login, string type, UserVariables userVariableObject,
            SqlConnection localSQLDBConnection)
        {
            // Course view: LOGIN holds the course key, and the first matching timetable entry
            // supplies the short and long descriptions.
            if (type.StartsWith("c", StringComparison.OrdinalIgnoreCase))
            {
                pictureHolder.Visible = false;
                var componentsCommand = new SqlCommand(@"
Select Top 1 Description, DescriptionShort 
From Absence_TimeTableNewEntries
Where Course = @Course
", localSQLDBConnection);
                componentsCommand.Parameters.AddWithValue("Course", login);
                // The reader is closed by hand on both the empty and the filled path before the
                // method returns.
                var components = await componentsCommand.ExecuteReaderAsync();

                if (components.HasRows == false)
                {
                    components.Close();
                    return;
                }

                components.Read();

                // The short description goes to the display name and the long one to the login
                // label. Text over 30 characters is cut to the prefix LowestLength(30, text)
                // allows, followed by "...".
                if (components["DescriptionShort"].ToString().Length > 30)
                    lblDisplayname.Text = components["DescriptionShort"].ToString().Substring(0,
                        Global_asax.userManagement.LowestLength(30, components["DescriptionShort"].ToString())) + "...";
                else
                    lblDisplayname.Text = Convert.ToString(components["DescriptionShort"]);

                if (components["Description"].ToString().Length > 30)
                    lblLogin.Text = components["Description"].ToString().Substring(0,
                        Global_asax.userManagement.LowestLength(30, components["Description"].ToString())) + "...";
                else
                    lblLogin.Text = Convert.ToString(components["Description"]);
                components.Close();
            }
            else if (type.StartsWith("D", StringComparison.OrdinalIgnoreCase))
            {
                // Department view needs no lookup; only the login label is filled, with fixed text
                // before the login.
                lblLogin.Text = "Afdeling " + login;
            }
            else
            {
                // Any other type, including unrecognised ones, is treated as a person record.
                await FetchUser(login, type, userVariableObject, localSQLDBConnection);
            }
        }

        private async Task FetchUser(string login, string type, UserVariables userVariableObject,
            SqlConnection localSQLDBConnection)

        {
            // Types outside e, b, m and g query as students. IsUserDisabled stays false unless
            // FetchADAttributes sets it.
            var sqlstring = new StringBuilder();
            var Email = "";
            var PicturePath = "";
            var userTypes = UserTypes.Student;
            var IsUserDisabled = false;

            // Columns shared by every type. ISNULL turns a missing home group or initial password
            // into an empty string, so later comparisons and formatting need no null handling.
            sqlstring.AppendLine(@"
SELECT TOP 1 CPR As SSN, STUDIENR, PrivateMail, WorkMail, SchoolCommunityHome, FullName, ISNULL(Students.HomeGroupName, '') AS HomeGroupName
, IDFromAdministrativeSystem, PicturePrivacySetting, IsNull(InitialPassword, '') As InitialPassword
, UniLogin, NeverReceiveSMS
, ConfigurationTable.Number
, DomainAccounts.DomainAccounts_ID
");
            // Extra columns are added per type, and later reads depend on them. WorkPhoneNumber
            // and WorkMobilePhone exist only for e and b, and IsEmployee only for s, so each read
            // below is guarded by the same type.
            switch (type.ToLower() ?? "")
            {
                case "e":
                case "b":
                    userTypes = UserTypes.Employee;
                    sqlstring.AppendLine(", WorkPhoneNumber, WorkMobilePhone");
                    break;
                case "s":
                    // IsEmployee is 1 when any Students row with the same STUDIENR has
                    // UserTypes_ID 0, otherwise 0. The outer Convert keeps the column a bit, so
                    // the later (bool) cast works.
                    sqlstring.AppendLine(
                        ", Convert(Bit, IsNull((select top 1 Convert(Bit, 'True') from Students where STUDIENR = @UserName and UserTypes_ID = 0), 'False')) As IsEmployee");
                    break;
                case "m":
                    userTypes = UserTypes.MultipleUser;
                    break;
                case "g":
                    userTypes = UserTypes.Guest;
                    break;
            }

            // UserTypes_ID comes from the enum value chosen above rather than from input, so it is
            // written into the text while the login stays a parameter. With TOP 1 and
            // HomeGroupName DESC, a row with a home group beats one with the ISNULL empty string:
            // rows with '' and '2A' yield '2A'.
            sqlstring.AppendLine($@"
FROM Students 
Join ConfigurationTable ON Students.PrimaryTemplateNumber = ConfigurationTable.Number 
LEFT JOIN DomainAccounts ON ConfigurationTable.FQDNAddUser = DomainAccounts.Domain 
WHERE
(UserTypes_ID = {(int) userTypes}) 
And (StudieNr = @UserName)
ORDER BY HomeGroupName DESC
");

            var SqlCommand = new SqlCommand(sqlstring.ToString(), localSQLDBConnection);
            SqlCommand.Parameters.AddWithValue("UserName", login);

            var myReader = await SqlCommand.ExecuteReaderAsync();

            // With no matching row every label keeps its markup default, and the picture stays
            // hidden from Page_Load.
            if (myReader.HasRows == false)
            {
                myReader.Close();
                return;
            }

            myReader.Read();

            // Unless the privacy setting is Hide, the thumbnail path is fetched. With Hide the
            // picture is still made visible, but with an empty Src.
            if ((PicturePrivacySettings) myReader["PicturePrivacySetting"] != PicturePrivacySettings.Hide)
                PicturePath = Global_asax.userManagement.GetImage(PictureTypes.User, login, useThumbnail: true);
            pictureHolder.Src = PicturePath;
            pictureHolder.Visible = true;

            // DomainAccounts_ID is null when the LEFT JOIN finds no account for the configured
            // domain. Then no directory lookup happens, the UPN row stays hidden and the card is
            // never marked disabled.
            if (myReader["DomainAccounts_ID"] != DBNull.Value)
            {
                var serviceAccount =
                    Global_asax.userManagement.GetDomainAccount((int) myReader["DomainAccounts_ID"]);
                FetchADAttributes(serviceAccount, Convert.ToString(myReader["Studienr"]), ref IsUserDisabled);
            }

            // Must run after FetchADAttributes, the only code here that fills lblUPNName. A
            // translation of "UPN:" with an empty value gives "UPN: ", which lowercases to "upn: "
            // and stays hidden.
            if (string.IsNullOrEmpty(lblUPNName.Text) == false && lblUPNName.Text.ToLower() != "upn: ")
            {
                //vi viser kun UPN hvis UPN'en faktisk har en værdi
                UPNDiv.Visible = true;
            }


            // The disabled background is chosen by the viewer's language. Languages other than
            // Danish and English leave the style as it was.
            if (IsUserDisabled)
            {
                switch (userVariableObject.LanguageID)
                {
                    case LanguageTypes.Danish:
                        TableInfoHolder.Style["background-image"] = "url('../images/disabled_image_dk.png');";
                        break;
                    case LanguageTypes.English:
                        TableInfoHolder.Style["background-image"] = "url('../images/disabled_image_uk.png');";
                        break;
                }
            }
            else
            {
                TableInfoHolder.Style["background-image"] = "none;";
            }


            // Set before the blocks below, because the phone lookups, the UniLogin comparison and
            // the guest and multiple-user queries all read lblLogin back.
            lblLogin.Text = Convert.ToString(myReader["studienr"]);
            // Names longer than 26 characters are shortened through LowestLength and suffixed with
            // "..."; names of 26 or fewer are shown whole.
            if (myReader["Fullname"].ToString().Length > 26)
                lblDisplayname.Text =
                    myReader["Fullname"].ToString().Substring(0,
                        Global_asax.userManagement.LowestLength(26, myReader["Fullname"].ToString())) + "...";
            else
                lblDisplayname.Text = Convert.ToString(myReader["Fullname"]);


            // Mobile numbers come from GetPhoneNumber by login, not from this row, and show only
            // when the viewer's setting allows it for this user type. A set NeverReceiveSMS flag
            // turns the cell-number label red.
            if (userVariableObject.ShowMobilephoneStudent && userTypes == UserTypes.Student)
            {
                var pn = await Global_asax.userManagement.GetPhoneNumber(lblLogin.Text);
                if (!string.IsNullOrEmpty(pn) && myReader["NeverReceiveSMS"] != DBNull.Value &&
                    (bool) myReader["NeverReceiveSMS"])
                {
                    lblCellNumber.Style["color"] = "red";
                }

                if (!string.IsNullOrEmpty(pn))
                {
                    lblCellNumber.Text = Global_asax.GetTranslationText("mobile") + " " + pn;
                    lblCellNumber.Visible = true;
                }
            }

            // Same rule as the student block above, applied to employees under
            // ShowMobilephoneEmployee.
            if (userVariableObject.ShowMobilephoneEmployee && userTypes == UserTypes.Employee)
            {
                var pn = await Global_asax.userManagement.GetPhoneNumber(lblLogin.Text);
                if (!string.IsNullOrEmpty(pn) && myReader["NeverReceiveSMS"] != DBNull.Value &&
                    (bool) myReader["NeverReceiveSMS"])
                {
                    lblCellNumber.Style["color"] = "red";
                }

                if (!string.IsNullOrEmpty(pn))
                {
                    lblCellNumber.Text = Global_asax.GetTranslationText("mobile") + " " + pn;
                    lblCellNumber.Visible = true;
                }
            }

            // The work phone comes from this row's WorkPhoneNumber column, which the query selects
            // only for e and b. userTypes is Employee only for those types, so this read is never
            // reached for others.
            if (userVariableObject.ShowWorkphoneEmployee && userTypes == UserTypes.Employee)
            {
                var workPnumber = myReader["WorkPhoneNumber"].ToString();
                if (!string.IsNullOrEmpty(workPnumber) && myReader["NeverReceiveSMS"] != DBNull.Value &&
                    (bool) myReader["NeverReceiveSMS"])
                {
                    lblCellNumber.Style["color"] = "red";
                }

                if (!string.IsNullOrEmpty(workPnumber))
                {
                    lblWorkPhone.Text = Global_asax.GetTranslationText("work_phone") + " " + workPnumber;
                    lblWorkPhone.Visible = true;
                }
            }

            // Same pattern for the work mobile number, again reading a column present only in the
            // employee query.
            if (userVariableObject.ShowWorkmobilephoneEmployee && userTypes == UserTypes.Employee)
            {
                var workMPnumber = myReader["WorkMobilePhone"].ToString();
                if (!string.IsNullOrEmpty(workMPnumber) && myReader["NeverReceiveSMS"] != DBNull.Value &&
                    (bool) myReader["NeverReceiveSMS"])
                {
                    lblCellNumber.Style["color"] = "red";
                }

                if (!string.IsNullOrEmpty(workMPnumber))
                {
                    lblWorkMobilePhone.Text = Global_asax.GetTranslationText("work_mobile") + " " + workMPnumber;
                    lblWorkMobilePhone.Visible = true;
                }
            }


            // SSN is the aliased CPR column. A null converts to an empty string, which every
            // display check below treats as nothing to show.
            var _CPR = Convert.ToString(myReader["SSN"]);

            // A second switch on the same type fills the type-specific rows. Types with no case
            // here leave lblType empty.
            switch (type.ToLower() ?? "")
            {
                case "e":
                case "b":
                    lblType.Text = Global_asax.GetTranslationText("employee");
                    // UniLogin is shown only when allowed and different from the login, compared
                    // without case: a UniLogin of "Abc1" next to login "abc1" stays hidden.
                    if (userVariableObject.ShowUniLoginEmployees && myReader["UniLogin"] != DBNull.Value)
                    {
                        if ((myReader["UniLogin"].ToString().ToLower() ?? "") != (lblLogin.Text.ToLower() ?? ""))
                        {
                            // Dont show UniLogin if its the same as Email/UserPrincipleName
                            lblUnilogin.Text = Convert.ToString(myReader["UniLogin"]);
                            UniloginContainer.Visible = true;
                        }
                    }

                    // The full SSN takes precedence. Otherwise the birthday setting shows only the
                    // leading part: a 10-character value keeps its first six characters followed
                    // by "-xxxx".
                    if (userVariableObject.ShowEmployeeSSN & string.IsNullOrEmpty(_CPR) == false)
                    {
                        lblSSN.Text = Global_asax.GetTranslationText("ssn") + " " + _CPR;
                        lblSSN.Visible = true;
                    }
                    else if (userVariableObject.ShowBirthdayEmployees & string.IsNullOrEmpty(_CPR) == false)
                    {
                        lblSSN.Text = Global_asax.GetTranslationText("ssn") + " " +
                                      _CPR.Substring(0, Global_asax.userManagement.LowestLength(6, _CPR)) + "-xxxx";
                        lblSSN.Visible = true;
                    }

                    // Employees show their work address; students, further down, use PrivateMail
                    // instead.
                    if (myReader["WorkMail"] != DBNull.Value)
                        Email = Convert.ToString(myReader["WorkMail"]);
                    if (string.IsNullOrEmpty(Email) == false)
                    {
                        lblMail.Text = "Email: " + Email;
                        lblMail.Visible = true;
                    }
                    else
                    {
                        lblMail.Visible = false;
                    }

                    break;
                case "s":
                    // HomeGroupName is never null here thanks to ISNULL, so the empty-string test
                    // is enough.
                    if (myReader["HomeGroupName"].ToString() != "")
                    {
                        lblHomeGroup.Text =
                            $"{Global_asax.GetTranslationText("home_group")} {myReader["HomeGroupName"]}";
                        HomeGroup.Visible = true;
                    }

                    if (userVariableObject.ShowUniLoginStudents && myReader["UniLogin"] != DBNull.Value)
                    {
                        if ((myReader["UniLogin"].ToString().ToLower() ?? "") != (lblLogin.Text.ToLower() ?? ""))
                        {
                            // Dont show UniLogin if its the same as Email/UserPrincipleName
                            lblUnilogin.Text = Convert.ToString(myReader["UniLogin"]);
                            UniloginContainer.Visible = true;
                        }
                    }

                    // A student who also has an employee row follows the employee SSN settings, so
                    // ShowCPR alone does not show such a person's full number. Other students show
                    // the full value. When ShowCPR is off, ShowBirthdayStudents can still show the
                    // masked form.
                    if (userVariableObject.ShowCPR & string.IsNullOrEmpty(_CPR) == false)
                    {
                        if ((bool) myReader["IsEmployee"])
                        {
                            if (userVariableObject.ShowEmployeeSSN)
                            {
                                lblSSN.Text = Global_asax.GetTranslationText("ssn") + " " + _CPR;
                                lblSSN.Visible = true;
                            }
                            else if (userVariableObject.ShowBirthdayEmployees)
                            {
                                lblSSN.Text = Global_asax.GetTranslationText("ssn") + " " +
                                              _CPR.Substring(0, Global_asax.userManagement.LowestLength(6, _CPR)) +
                                              "-xxxx";
                                lblSSN.Visible = true;
                            }
                        }
                        else
                        {
                            lblSSN.Text = Global_asax.GetTranslationText("ssn") + " " + _CPR;
                            lblSSN.Visible = true;
                        }
                    }
                    else if (userVariableObject.ShowBirthdayStudents & string.IsNullOrEmpty(_CPR) == false)
                    {
                        lblSSN.Text = Global_asax.GetTranslationText("ssn") + " " +
                                      _CPR.Substring(0, Global_asax.userManagement.LowestLength(6, _CPR)) + "-xxxx";
                        lblSSN.Visible = true;
                    }

                    if (myReader["PrivateMail"] != DBNull.Value)
                        Email = Convert.ToString(myReader["PrivateMail"]);
                    if (string.IsNullOrEmpty(Email) == false)
                    {
                        lblMail.Text = "Email: " + Email;
                        lblMail.Visible = true;
                    }
                    else
                    {
                        lblMail.Visible = false;
                    }

                    lblType.Text = Global_asax.GetTranslationText("student");
                    // SchoolCommunityHome is cast straight to bool. The row also needs
                    // AbsenceLicense on the site found by the session's WebSiteID.
                    if ((bool) myReader["SchoolCommunityHome"] &&
                        Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].AbsenceLicense)
                    {
                        LblSchoolComunity.Text = Global_asax.GetTranslationText("schoolcommnunity");
                        SchoolComunity.Visible = true;
                    }

                    // The administrative-system ID is shown only when it differs from the login,
                    // so there is no duplicate row when the two match.
                    if (lblLogin.Text != myReader["IDFromAdministrativeSystem"].ToString())
                    {
                        lblIDFromAdminSystem.Text =
                            $"{Global_asax.GetTranslationText("administrative_id")}: {myReader["IDFromAdministrativeSystem"]}";
                        lblIDFromAdminSystem.Visible = true;
                    }

                    break;
                case "g":
                    // Guest: the creator is the PerformedBy value of the newest "create" entry in
                    // GuestUsersLog for this login, and it is appended to the type text when
                    // present.
                    lblType.Text = Global_asax.GetTranslationText("guest");
                    var CreatedBy = "";

                    var creatorCommand =
                        new SqlCommand(
                            @"
Select Top 1 PerformedBy AS Owner 
From GuestUsersLog
Where Action = 'create' 
and UserName = @UserName
Order By WhenPerformed Desc
", localSQLDBConnection);
                    creatorCommand.Parameters.AddWithValue("UserName", lblLogin.Text);
                    var myReader2 = await creatorCommand.ExecuteReaderAsync();
                    if (myReader2.HasRows)
                    {
                        myReader2.Read();
                        CreatedBy = Convert.ToString(myReader2["Owner"]);
                    }

                    myReader2.Close();

                    if (string.IsNullOrEmpty(CreatedBy) == false)
                    {
                        lblType.Text = lblType.Text + " " + Global_asax.GetTranslationText("_created_by") + " " +
                                       CreatedBy;
                    }

                    // The configuration Number of this user's primary template picks the matching
                    // GuestUsers row. An empty result leaves just the caption.
                    lblDates.Text = Global_asax.GetTranslationText("duration") +
                                    " " + await GetUserDates(lblLogin.Text,
                                        Convert.ToString(myReader["Number"]),
                                        "GuestUsers",
                                        localSQLDBConnection);
                    // InitialPassword is an empty string when null, thanks to ISNULL in the main
                    // query, so the label then shows only its caption.
                    LblPassword.Text = string.Format("{0} {1}", Global_asax.GetTranslationText("password"),
                        myReader["InitialPassword"]);
                    LblPassword.Visible = true;
                    DatesDiv.Visible = true;
                    break;
                case "m":
                    // Multiple user: the same creator and duration steps as guests, reading
                    // MultipleUsersLog and the MultipleUsers table. Unlike the guest case,
                    // DatesDiv visibility is left unchanged here.
                    lblType.Text = Global_asax.GetTranslationText("multiple_user");
                    CreatedBy = "";

                    var ownerCommand =
                        new SqlCommand(
                            @"
Select Top 1 PerformedBy As Owner
From MultipleUsersLog
Where Action = 'create' 
And UserName = @UserName
Order By WhenPerformed Desc
", localSQLDBConnection);
                    ownerCommand.Parameters.AddWithValue("UserName", lblLogin.Text);
                    myReader2 = await ownerCommand.ExecuteReaderAsync();
                    if (myReader2.HasRows)
                    {
                        myReader2.Read();
                        CreatedBy = Convert.ToString(myReader2["Owner"]);
                    }

                    myReader2.Close();

                    if (string.IsNullOrEmpty(CreatedBy) == false)
                    {
                        lblType.Text = lblType.Text + " " + Global_asax.GetTranslationText("_created_by") + " " +
                                       CreatedBy;
                    }

                    lblDates.Text = Global_asax.GetTranslationText("duration") + " " + await GetUserDates(
                        lblLogin.Text,
                        Convert.ToString(myReader["Number"]),
                        "MultipleUsers",
                        localSQLDBConnection);
                    LblPassword.Text = string.Format("{0} {1}", Global_asax.GetTranslationText("password"),
                        myReader["InitialPassword"]);
                    LblPassword.Visible = true;
                    break;
            }

            // Closed only after every branch is done with it, since the guest and multiple-user
            // branches still read Number and InitialPassword from this row.
            myReader.Close();
        }

        private void FetchADAttributes(DomainAccount ServiceAccount, string StudieNr, ref bool isUserDisabled)
        {
            var deService = new DirectoryEntry("LDAP://" + ServiceAccount.Domain,
                ServiceAccount.Domain + "\\" + ServiceAccount.Username, ServiceAccount.Password);
            var result = Global_asax.AD_WEB.GetUserInfoNew(StudieNr, deService);
            // A null result, or one with no properties, leaves both the UPN label and the disabled
            // flag untouched.
            if (result != null)
            {
                if (result.Properties.Count
                    > 0)
                {
                    if (((UserVariables) Session["UserVariables"]).ShowUPN &&
                        result.Properties["userPrincipalName"].Count > 0)
                    {
                        lblUPNName.Text =
                            $"{Global_asax.GetTranslationText("upn")} {result.Properties["userPrincipalName"][0]}";
                    }

                    // Any exception from the disabled check is swallowed, leaving isUserDisabled
                    // at the caller's false, so the card is then not marked disabled.
                    try
                    {
                        var _userdisabled = Global_asax.AD_WEB.IsUserDisabledInAD(StudieNr, deService);
                        isUserDisabled = _userdisabled;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Activity view: LOGIN is the activity key and NAME is its caption.
        /// </summary>
        private async Task FetchActivity(string login, string name, SqlConnection localSQLDBConnection)
        {
            var startDate = DateTime.MinValue;
            var endDate = DateTime.MinValue;
            var UserTypes_ID = UserTypes.Student;
            var Counter = 0;
            lblLogin.Text = login;
            // Each participant yields one grouped row with their earliest start and latest end.
            // Style 105 parses the stored text as dd-mm-yyyy, and UsersOnActivityStr appends its
            // text after the activity condition.
            var myReaderCommand = new SqlCommand($@"
 SELECT Students.Studienr AS LOGIN, UserTypes_ID
 , MIN(CONVERT(DateTime, Aktiviteter_StartDato, 105)) AS STARTDATE
 , MAX(CONVERT(DateTime, Aktiviteter_SlutDato, 105)) AS ENDDATE
 FROM Students
 Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)
 WHERE
 Aktiviteter_StartDato Is Not Null
 AND (Aktivitet = @Activity)
 {Global_asax.userManagement.UsersOnActivityStr}
 Group By Students.Studienr, UserTypes_ID
", localSQLDBConnection);
            myReaderCommand.Parameters.AddWithValue("Activity", login);
            var myReader = await myReaderCommand.ExecuteReaderAsync();
            if (myReader.HasRows == false)
            {
                myReader.Close();
                return;
            }

            // Every row overwrites the dates and user type, so the card shows the last row read,
            // while Counter counts rows: three participants give "3 participants". STARTDATE is
            // never null because null start dates are filtered out; a null ENDDATE becomes
            // MinValue.
            while (myReader.Read())
            {
                startDate = Convert.ToDateTime(myReader["STARTDATE"]);
                endDate = Convert.ToDateTime(myReader["ENDDATE"] == DBNull.Value
                    ? DateTime.MinValue
                    : myReader["ENDDATE"]);
                UserTypes_ID = (UserTypes) myReader["UserTypes_ID"];
                Counter = Counter + 1;
            }

            myReader.Close();

            // NAME comes from the query string, so it is HTML-encoded after any shortening. Names
            // over 30 characters get "...".
            if (name.Length > 30)
                lblDisplayname.Text = HttpUtility.HtmlEncode(name.Substring(0, Global_asax.userManagement.LowestLength(30, name))) + "...";
            else
                lblDisplayname.Text = HttpUtility.HtmlEncode(name);

            // Both branches set the same participant count. Only the date caption differs: "valid"
            // for multiple-user groups and "duration" otherwise.
            if (UserTypes_ID == UserTypes.MultipleUser)
            {
                lblType.Text = $"{Counter} {Global_asax.GetTranslationText("participants")}";
                lblDates.Text = Global_asax.GetTranslationText("valid");
            }
            else
            {
                lblType.Text = $"{Counter} {Global_asax.GetTranslationText("participants")}";
                lblDates.Text = Global_asax.GetTranslationText("duration");
            }

            // A date still at MinValue renders as a blank around the translated "to", so with no
            // end date the text ends right after "to".
            DatesDiv.Visible = true;
            lblDates.Text = lblDates.Text + " " + (startDate != DateTime.MinValue
                                ? startDate.ToShortDateString()
                                : "") + " " + Global_asax.GetTranslationText("to") + " " + (endDate != DateTime.MinValue
                                ? endDate.ToShortDateString()
                                : "");
        }
    }
}
