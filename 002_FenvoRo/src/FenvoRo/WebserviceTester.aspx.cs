/*
 * Lets a global administrator call several data export services and read their raw XML in the
 * browser. Page_Load turns non-logged-in users and non-admins away, shows one image button per
 * service the website is licensed for, sets labels for the user's language and, on the first
 * request only, fills the dropdowns. An image button (or btnClick with the hidden field hfvID)
 * registers a startup script that opens that service's client-side window. Its confirm button then
 * calls a Test method, which builds a request from the window's controls and serializes the result
 * to XML. It replaces the page's output with that XML, either inline or as an export.xml download.
 */
using System;
using Telerik.Web.UI;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using ELDANOR;
using Newtonsoft.Json;
using ELDANOR.Common;
using Microsoft.Data.SqlClient;
using System.Threading.Tasks;

namespace FenvoRo
{
    public partial class WebserviceTester : UMSPage
    {
        public WebserviceTester() : base(true)
        {
            // Page_Load is attached to Load here, so it runs on every request, postbacks included,
            // before any button click handler of that request.
            Load += Page_Load;
        }

        /// <summary>
        /// Requests student personal info for every department and every user, with no filters
        /// taken from the page. Only the chkBossDownloadFile checkbox affects the output.
        /// </summary>
        public void TestBoss()
        {
            Boss BossEvh = new Boss();
            Boss.StudentRequest reqStudent = new Boss.StudentRequest();

            reqStudent.AllDepartments = true;
            reqStudent.AllUsers = true;

            string strXML;

            // The XML string is built inside the using block, so the connection is disposed before
            // any response writing begins.
            using (SqlConnection localSQLDBconnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
            {
                Boss.StudentResult resStudent = BossEvh.RetrieveData_StudentPersonalInfo(localSQLDBconnection, reqStudent);
                strXML = Global_asax.userManagement.ConvertObjectToXmlString(resStudent);

            }
            // Clear discards the page markup buffered so far, so the response carries only the XML
            // written below.
            Response.Clear();

            if (chkBossDownloadFile.Checked)
            {
                // An attachment disposition makes the browser save the body as export.xml instead
                // of showing it. Without the checkbox, the same XML is shown as plain text.
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(strXML);
            // Flush sends the XML now. SuppressContent keeps the rest of the page's rendering from
            // being sent after it. CompleteRequest skips the remaining pipeline events without the
            // thread abort that Response.End would raise.
            Response.Flush();
            Response.SuppressContent = true;
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
        }


        /// <summary>
        /// Exports school information from the edCom retriever for one department or all of them,
        /// depending on the department dropdown. The response is written in the same way as
        /// TestBoss.
        /// </summary>
        public void TestedCom()
        {
            edCom EdComAPI = new edCom();
            edCom.Options oEdCom = new edCom.Options();

            // "-1" is the "(All)" entry that FillEdCommDepartments adds first. Any other value is
            // a DepartmentCode read from edComSettings and is passed as the only department in the
            // list.
            if (ddlEdComDepartments.SelectedValue == "-1")
                oEdCom.AllDepartments = true;
            else
                oEdCom.Departments.Add(ddlEdComDepartments.SelectedValue);

            string strXML;

            using (SqlConnection localSQLDBconnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
            {
                edCom.SchoolInformation jResult = EdComAPI.RetrieveData(localSQLDBconnection, oEdCom);
                strXML = Global_asax.userManagement.ConvertObjectToXmlString(jResult);
            }
            Response.Clear();

            if (chkEdComDownloadFile.Checked)
            {
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(strXML);
            Response.Flush();
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }


        /// <summary>
        /// Same flow as TestBoss, but for employee personal info across all departments, and it
        /// shares the Boss window's download checkbox.
        /// </summary>
        public void TestEmployeeBoss()
        {
            Boss BossEvh = new Boss();
            Boss.EmployeeRequest reqEmployee = new Boss.EmployeeRequest();

            reqEmployee.AllDepartments = true;

            string strXML;

            using (SqlConnection localSQLDBconnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
            {
                Boss.EmployeeResult resEmployee = BossEvh.RetrieveData_EmployeePersonalInfo(localSQLDBconnection, reqEmployee);
                strXML = Global_asax.userManagement.ConvertObjectToXmlString(resEmployee);

            }
            Response.Clear();

            if (chkBossDownloadFile.Checked)
            {
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(strXML);
            Response.Flush();
            Response.SuppressContent = true;
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Exports every employee for the customer chosen in ddlEVcustomers and writes the XML as
        /// the other Test methods do.
        /// </summary>
        public void TestEVfag()
        {
            NorvoRix NorvoRixEvh = new NorvoRix();
            NorvoRix.UserRequest reqEmployees = new NorvoRix.UserRequest();

            reqEmployees.AllUsers = true;
            // The dropdown value is the numeric string ("0" or "1") stored by FillEVCustomers,
            // cast straight to the CustomerName enum. A non-numeric value would make
            // Convert.ToInt32 throw a FormatException before any connection is opened.
            reqEmployees.Customer = (NorvoRix.CustomerName)Convert.ToInt32(ddlEVcustomers.SelectedItem.Value);

            string strXML;

            using (SqlConnection localSQLDBconnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
            {
                NorvoRix.EmployeesResult resEmployees = NorvoRixEvh.RetrieveData_RetrieveEmployees(localSQLDBconnection, reqEmployees);
                strXML = Global_asax.userManagement.ConvertObjectToXmlString(resEmployees);

            }
            Response.Clear();
            if (chkEVDownloadFile.Checked)
            {
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(strXML);
            Response.Flush();
            Response.SuppressContent = true;
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        /// <summary>
        /// Exports employee personal info from the Intranote retriever, limited to one department
        /// unless the select-all checkbox is ticked.
        /// </summary>
        public void TestIntraNoteEmployees()
        {
            Intranote IntraNoteEvh = new Intranote();
            Intranote.EmployeeRequest reqEmployee = new Intranote.EmployeeRequest();

            // The select-all checkbox takes precedence. The dropdown's DepartmentCode is used only
            // when the checkbox is cleared.
            if (chkIntraNoteSelectAll.Checked)
            {
                reqEmployee.AllDepartments = true;
            }
            else
            {
                reqEmployee.Departments.Add(ddlIntraNoteDepartments.SelectedValue);
            }

            string strXML;

            using (SqlConnection localSQLDBconnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
            {
                Intranote.EmployeeResult resEmployee = IntraNoteEvh.RetrieveData_EmployeePersonalInfo(localSQLDBconnection, reqEmployee);
                strXML = Global_asax.userManagement.ConvertObjectToXmlString(resEmployee);

            }
            Response.Clear();

            if (chkIntraNoteDownloadFile.Checked)
            {
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(strXML);
            Response.Flush();
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        /// <summary>
        /// Async variant of the export flow. Both the connection and the retrieval are awaited, and
        /// the response is written only after they complete. customerID comes from
        /// btnConfirm_Click, which has already parsed it.
        /// </summary>
        public async Task TestReindex(int customerID)
        {
            Reindex ReindexEvh = new Reindex();

            string strXML;
            using (SqlConnection localSQLDBconnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync())
            {
                Reindex.UserResult resUsers = await ReindexEvh.RetrieveData(localSQLDBconnection, customerID);
                strXML = Global_asax.userManagement.ConvertObjectToXmlString(resUsers);

            }
            Response.Clear();
            if (chkReindexDownloadFile.Checked)
            {
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(strXML);
            Response.Flush();
            Response.SuppressContent = true;
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // The session object set at login; every later step of this page, including
            // ChangeLanguage, depends on it being present.
            ELDANOR.Data.Models.UserVariables UserVariables = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            if (UserVariables == null)
            {
                // Saves the requested path under FromHTTP before moving to the login page, so the
                // user can be returned here afterwards. The return stops any further use of the
                // null UserVariables.
                Session["FromHTTP"] = HttpContext.Current.Request.Url.AbsolutePath;
                Server.Transfer("/Login/Default.aspx");

                return;
            }
            // Any logged-in user who is not a global administrator is transferred to the logged-in
            // start page.
            if (!UserVariables.GlobalAdmin)
                Server.Transfer("/LoggedIn/Default.aspx");

            //Setup Master page
            Master.FindControl("home_button").Visible = true;
            // The master page's home and back buttons are shown for this page.
            Master.FindControl("back_button").Visible = true;

            // Set visibility for the Webservice Test buttons
            ibtnBoss.Visible = Global_asax.WebSiteSettings[UserVariables.WebSiteID].BossLicense;
            // Each service button is shown only when the current website's settings carry the
            // matching license flag. A service without a license has no button to open its window.
            ibtnReindex.Visible = Global_asax.WebSiteSettings[UserVariables.WebSiteID].ReindexLicense;
            ibtnEVfag.Visible = Global_asax.WebSiteSettings[UserVariables.WebSiteID].ElbekOfVejrup_FagsystemLicense;
            ibtnSafeticket.Visible = Global_asax.WebSiteSettings[UserVariables.WebSiteID].SafeticketLicense;
            ibtnEdCom.Visible = Global_asax.WebSiteSettings[UserVariables.WebSiteID].edComLicense;
            ibtnIntraNote.Visible = Global_asax.WebSiteSettings[UserVariables.WebSiteID].DocuNoteLicense;

            ChangeLanguage();
            // Each Fill method adds items only when IsPostBack is false. The lists then persist in
            // view state, so later postbacks neither repeat nor lose them.
            FillBossMethodes();
            FillEVCustomers();
            FillEdCommDepartments();
            FillIntraNoteDepartment();
            FillIntraNoteMethods();
        }

        protected void btnBossConfirm_Click(object sender, EventArgs e)
        {
            // The values 0, 1 and 2 are those added by FillBossMethodes. Any other value, for
            // example a tampered post, throws NotSupportedException instead of silently running
            // nothing.
            int nValue = Convert.ToInt32(ddlBossFunctions.SelectedValue);
            switch (nValue)
            {
                case 0:
                    TestBoss();
                    break;
                case 1:
                    TestEmployeeBoss();
                    break;
                case 2:
                    TestActivitiesBoss();
                    break;
                default:
                    throw new NotSupportedException("Unsupported value in boss tester");
            }
        }
        /// <summary>
        /// Opens a service window from the value a client-side script has put into the hidden field
        /// hfvID, mirroring the ibtn click handlers. An empty value does nothing, and the values
        /// are distinct, so at most one branch runs.
        /// </summary>
        protected void btnClick_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(hfvID.Value))
            {
                if (hfvID.Value == "boss")
                {
                    // Inside the script, Sys.Application.add_load delays the call until the
                    // ASP.NET AJAX client framework has loaded. $find locates the Telerik window
                    // by ClientID and shows it, and $get focuses its first input. The function
                    // then removes itself, so later partial-page loads do not reopen the window.
                    string myScript = "function f(){$find(\"" + radBossWindow.ClientID + "\").show();$get('" + ddlBossFunctions.ClientID + "').focus(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    // The key identifies the script for this page type, so a second registration
                    // under the same key in one request is ignored.
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "bosswindow", myScript, true);

                }
                if (hfvID.Value == "reindex")
                {
                    string myScript = "function f(){$find(\"" + reIndexWindow.ClientID + "\").show();$get('" + txtReindexCustomerID.ClientID + "').focus(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "reindexwindow", myScript, true);

                }
                if (hfvID.Value == "eogv")
                {
                    string myScript = "function f(){$find(\"" + radEVWindow.ClientID + "\").show();$get('" + ddlEVcustomers.ClientID + "').focus(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "evwindow", myScript, true);

                }
                if (hfvID.Value == "safeticket")
                {
                    string myScript = "function f(){$find(\"" + radSafeTicketWindow.ClientID + "\").show();$get('" + txtUsername.ClientID + "').focus(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "safeticketwindow", myScript, true);

                }
                if (hfvID.Value == "edcom")
                {
                    string myScript = "function f(){$find(\"" + radEdComWindow.ClientID + "\").show();Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "edcomwindow", myScript, true);
                }
                if (hfvID.Value == "intranote")
                {
                    string myScript = "function f(){$find(\"" + radWindowIntraNote.ClientID + "\").show();Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "intranotewindow", myScript, true);
                }
                if (hfvID.Value == "ums")
                {
                    string myScript = "function f(){$find(\"" + radUMSWeb.ClientID + "\").show();Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "umswindow", myScript, true);
                    // The UMS window is the only one whose dropdown is refilled each time it
                    // opens, not just on the first request.
                    PopulateUMSWebMethods();
                }
            }
        }
        /// <summary>
        /// async void, so the page lifecycle does not wait on an ordinary Task here. The customer
        /// ID is converted only when IsNumeric accepts the trimmed text; otherwise the click does
        /// nothing and the page renders normally.
        /// </summary>
        protected async void btnConfirm_Click(object sender, EventArgs e)
        {
            if (Global_asax.userManagement.IsNumeric(txtReindexCustomerID.Text.Trim()))
                await TestReindex(Convert.ToInt32(txtReindexCustomerID.Text.Trim()));
        }
        protected void btnEdComOK_Click(object sender, EventArgs e)
        {
            TestedCom();
        }
        protected void btnEVConfirm_Click(object sender, EventArgs e)
        {
            TestEVfag();
        }
        /// <summary>
        /// Checks the entered username and password first and, only if that succeeds, returns the
        /// SafeTicket XML for that user. Every outcome, including a failure, ends in an XML
        /// document written to the response.
        /// </summary>
        protected void btnSafeTicketConfirm_Click(object sender, EventArgs e)
        {
            string strUsername;
            string strPassword;
            string XML = "";
            int nReturnCode = 0;

            strUsername = txtUsername.Text;
            strPassword = txtPassword.Text;

            try
            {
                int tmpWebSiteID = 0;
                // First check username and password
                SqlConnection localSQLDBconnection = null;


                // The call logs in with the application's anonymous web service credentials along
                // with the entered credentials. It passes 1 as the fifth argument and returns a
                // message in XML, a return code, a connection and a website ID through out
                // parameters.
                Global_asax.CheckUserAndPassword(Global_asax.WebServiceAnonymousUserName, Global_asax.WebServiceAnonymousPassword, strUsername, strPassword, 1, out XML, out nReturnCode, out localSQLDBconnection, out tmpWebSiteID);
                // Wraps the message in a CheckUserAndPasswordResult envelope with the return code
                // as ErrorCode. A caller therefore gets the same shape whether the check passed or
                // failed.
                XML = "<CheckUserAndPasswordResult>\r\n<ErrorCode>" + nReturnCode.ToString() + "</ErrorCode>\r\n<ErrorMessage>" + XML + "</ErrorMessage>\r\n</CheckUserAndPasswordResult>";

                // A non-zero code is thrown as a UMSException carrying the whole envelope, so the
                // catch below writes it out unchanged and the student lookup is skipped.
                if (nReturnCode != 0)
                    throw new UMSException(XML);

                // Now get the webuser
                Safeticket SafeticketEvh = new Safeticket();
                // On success the envelope is discarded and replaced by the student XML for the
                // entered username.
                XML = SafeticketEvh.RetrieveStudent(strUsername);
            }
            catch (UMSException ex)
            {
                XML = ex.Message;
            }
            catch (Exception ex)
            {
                // Any other exception is reported with ErrorCode 9 inside the same envelope.
                // Passing a single exception to string.Join yields its ToString text, which
                // includes the message and the stack trace.
                XML = "<CheckUserAndPasswordResult>\r\n<ErrorCode>9</ErrorCode>\r\n<ErrorMessage>Unknown error for user: " + strUsername + "\r\n" + string.Join("\r\n", ex) + "</ErrorMessage>\r\n</CheckUserAndPasswordResult>";
            }

            Response.Clear();
            if (chkSafeTicketDownloadFile.Checked)
            {
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(XML);
            Response.Flush();
            Response.SuppressContent = true;
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        protected void btnTestIntraNote_Click(object sender, EventArgs e)
        {
            // The values 0 and 1 come from FillIntraNoteMethods and map to the students and
            // employees exports. Other values throw NotSupportedException.
            int nValue = Convert.ToInt32(ddlIntranoteFunctions.SelectedValue);
            switch (nValue)
            {
                case 0:
                    TestIntraNoteStudents();
                    break;
                case 1:
                    TestIntraNoteEmployees();
                    break;
                default:
                    throw new NotSupportedException("Unsupported value in boss tester");
            }
        }
        /// <summary>
        /// Runs the DataExport method named by ddlUMSWeb and writes its XML. Unlike the other Test
        /// methods, these calls pass the application's anonymous web service credentials instead of
        /// a SQL connection.
        /// </summary>
        protected async void btnTestUMSWeb_Click(object sender, EventArgs e)
        {
            DataExport obj = new DataExport();
            string rtnStr = "";
            // Both activity methods read the same four checkboxes, so the options the user sees
            // apply to whichever of the two is chosen.
            if (ddlUMSWeb.SelectedItem.Value == "UsersOnActivities")
            {
                DataExport.ActivityRequest reqActivities = new DataExport.ActivityRequest();
                reqActivities.AllActivities = chkAllActivities.Checked;
                reqActivities.OnlyActiveActivities = chkOnlyActiveActivities.Checked;
                reqActivities.AllDepartments = chkAllDepartments.Checked;
                reqActivities.OnlyActiveUsers = chkOnlyActiveUsers.Checked;
                // A non-empty activity text box narrows the request to that single activity. When
                // it is empty, Activities is left at the request's default.
                if (!string.IsNullOrEmpty(txtUMSWebActivity.Text))
                {
                    reqActivities.Activities = new string[] { txtUMSWebActivity.Text };
                }
                DataExport.UsersOnActivitiesResult result = obj.UsersOnActivities(Global_asax.WebServiceAnonymousUserName, Global_asax.WebServiceAnonymousPassword, reqActivities, DataExport.UserRecordType.All);
                rtnStr = Global_asax.userManagement.ConvertObjectToXmlString(result);
            }
            if (ddlUMSWeb.SelectedItem.Value == "ActivitiesInfo")
            {
                DataExport.ActivityRequest reqActivities = new DataExport.ActivityRequest();
                reqActivities.AllActivities = chkAllActivities.Checked;
                reqActivities.OnlyActiveActivities = chkOnlyActiveActivities.Checked;
                reqActivities.AllDepartments = chkAllDepartments.Checked;
                reqActivities.OnlyActiveUsers = chkOnlyActiveUsers.Checked;
                if (!string.IsNullOrEmpty(txtUMSWebActivity.Text))
                {
                    reqActivities.Activities = new string[] { txtUMSWebActivity.Text };
                }

                DataExport.ActivitiesResult result = obj.ActivitiesInfo(Global_asax.WebServiceAnonymousUserName, Global_asax.WebServiceAnonymousPassword, reqActivities);
                rtnStr = Global_asax.userManagement.ConvertObjectToXmlString(result);
            }
            if (ddlUMSWeb.SelectedItem.Value == "StudentPersonalInfo")
            {
                DataExport.UserRequest reqUsers = new DataExport.UserRequest();
                reqUsers.AllUsers = chkAllUsers.Checked;
                reqUsers.OnlyActiveUsers = chkStudentOnlyActiveUsers.Checked;
                // ShowInitialPassword is read only for StudentPersonalInfo. The two employee
                // methods share the other user checkboxes and the username text box.
                reqUsers.ShowInitialPassword = chkShowInitialPassword.Checked;
                if (!string.IsNullOrEmpty(txtUMSWebStudent.Text))
                {
                    reqUsers.Usernames = new string[] { txtUMSWebStudent.Text };
                }

                // StudentPersonalInfo and EmployeePersonalInfo return tasks and are awaited; the
                // other three methods return their results directly.
                Task<DataExport.StudentResult> task = obj.StudentPersonalInfo(Global_asax.WebServiceAnonymousUserName, Global_asax.WebServiceAnonymousPassword, reqUsers);
                rtnStr = Global_asax.userManagement.ConvertObjectToXmlString(await task);
            }
            if (ddlUMSWeb.SelectedItem.Value == "EmployeeEmploymentInfo")
            {
                DataExport.UserRequest reqUsers = new DataExport.UserRequest();
                reqUsers.AllUsers = chkAllUsers.Checked;
                reqUsers.OnlyActiveUsers = chkStudentOnlyActiveUsers.Checked;
                if (!string.IsNullOrEmpty(txtUMSWebStudent.Text))
                {
                    reqUsers.Usernames = new string[] { txtUMSWebStudent.Text };
                }

                DataExport.EmployeeEmploymentResult result = obj.EmployeeEmploymentInfo(Global_asax.WebServiceAnonymousUserName, Global_asax.WebServiceAnonymousPassword, reqUsers);
                rtnStr = Global_asax.userManagement.ConvertObjectToXmlString(result);
            }
            if (ddlUMSWeb.SelectedItem.Value == "EmployeePersonalInfo")
            {
                DataExport.UserRequest reqUsers = new DataExport.UserRequest();
                reqUsers.AllUsers = chkAllUsers.Checked;
                reqUsers.OnlyActiveUsers = chkStudentOnlyActiveUsers.Checked;
                if (!string.IsNullOrEmpty(txtUMSWebStudent.Text))
                {
                    reqUsers.Usernames = new string[] { txtUMSWebStudent.Text };
                }

                Task<DataExport.EmployeeResult> task = obj.EmployeePersonalInfo(Global_asax.WebServiceAnonymousUserName, Global_asax.WebServiceAnonymousPassword, reqUsers);
                rtnStr = Global_asax.userManagement.ConvertObjectToXmlString(await task);
            }

            // If the selected value matches none of the five names, rtnStr stays empty, and an
            // empty body is still written with the chosen content type.
            Response.Clear();

            if (chkUMSDownloadFile.Checked)
            {
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(rtnStr);
            Response.Flush();
            Response.SuppressContent = true;
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
        /// <summary>
        /// Danish users get Danish label and tooltip texts, and users of every other language get
        /// the English set.
        /// </summary>
        protected void ChangeLanguage()
        {
            if (((ELDANOR.Data.Models.UserVariables)Session["UserVariables"]).LanguageID == LanguageTypes.Danish)
            {
                lblModuleHeader.Text = "Vælg hvilken service du vil teste";
                lblHeader.Text = "Vælg hvilken service du vil teste";

                ibtnBoss.ToolTip = "Klik her for at se XML for boss trækket";
                ibtnReindex.ToolTip = "Klik her for at se XML for reIndex trækket";
                ibtnEVfag.ToolTip = "Klik her for at se XML for E&V trækket";
                ibtnSafeticket.ToolTip = "Klik for at teste SafeTicket";

                lblHeadline.Text = "Test af reIndex data";
                lblDescriptionText.Text = "Indsæt CustomerID i feltet";

                lblBossWindowHeader.Text = "Test af boss data";
                lblBossDetails.Text = "Vælg hvilken metode som du vil teste op i mod boss webservices.";

                lblEVHeadline.Text = "Test af E&V data";
                lblEVdetails.Text = "Vælg hvilken kunde som du vil teste op i mod E&V webservices.";

                lblSafeTicketHeader.Text = "Test SafeTicket";
                lblSafeTicketDetails.Text = "Indtast brugernavn og password til test";

                lblEdComHeadline.Text = "Test edCom";
                lblEdComDetails.Text = "Test din EdCom services, vælg en afdeling i dropdown listen.";

                lblSTusername.Text = "Brugernavn";
                lblSTpassword.Text = "Password";
            }
            else
            {
                lblModuleHeader.Text = "Select a service to test";
                lblHeader.Text = "Select a service to test";

                ibtnBoss.ToolTip = "Click to see XML for boss";
                ibtnReindex.ToolTip = "Click to see XML for reIndex";
                ibtnEVfag.ToolTip = "Click to see XML for E&V";
                ibtnSafeticket.ToolTip = "Click to see XML for SafeTicket";

                lblHeadline.Text = "Test reIndex data";
                lblDescriptionText.Text = "Insert CustomerID in the field";

                lblBossWindowHeader.Text = "Test boss data";
                lblBossDetails.Text = "Select witch method to test against boss.";

                lblEVHeadline.Text = "Test E&V data";
                lblEVdetails.Text = "Select witch customertype to test with.";

                lblSafeTicketHeader.Text = "Test SafeTicket";
                lblSafeTicketDetails.Text = "Enter username and password to test";

                lblEdComHeadline.Text = "Test edCom";
                lblEdComDetails.Text = "Test your EdCom services, choose a department from the dropdown list.";

                lblSTusername.Text = "Username";
                lblSTpassword.Text = "Password";
            }
        }
        protected void chkIntraNoteSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // An empty department list stays disabled whatever the checkbox says. Otherwise the
            // dropdown is disabled while "select all" is ticked, because the Intranote tests then
            // ignore it.
            if (ddlIntraNoteDepartments.Items.Count == 0)
            {
                ddlIntraNoteDepartments.Enabled = false;
            }
            else if (chkIntraNoteSelectAll.Checked)
            {
                ddlIntraNoteDepartments.Enabled = false;
            }
            else
            {
                ddlIntraNoteDepartments.Enabled = true;
            }
        }
        protected void ddlUMSWeb_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The single | evaluates both comparisons but gives the same result as ||. The
            // activity panel is shown for the two activity methods. The user panel is shown for
            // the three user methods, so each of the five values shows exactly one panel.
            if (ddlUMSWeb.SelectedItem.Value == "ActivitiesInfo" | ddlUMSWeb.SelectedItem.Value == "UsersOnActivities")
            {
                activityHolder.Visible = true;
            }
            else
            {
                activityHolder.Visible = false;
            }
            if (ddlUMSWeb.SelectedItem.Value == "StudentPersonalInfo" | ddlUMSWeb.SelectedItem.Value == "EmployeeEmploymentInfo" | ddlUMSWeb.SelectedItem.Value == "EmployeePersonalInfo")
            {
                studentHolder.Visible = true;
            }
            else
            {
                studentHolder.Visible = false;
            }
        }

        void FillBossMethodes()
        {
            if (!IsPostBack)
            {
                // These values are the cases handled by btnBossConfirm_Click, for example
                // "Employees" posts 1 and runs TestEmployeeBoss.
                ddlBossFunctions.Items.Add(new ListItem() { Text = "Students", Value = 0.ToString() });
                ddlBossFunctions.Items.Add(new ListItem() { Text = "Employees", Value = 1.ToString() });
                ddlBossFunctions.Items.Add(new ListItem() { Text = "Activities", Value = 2.ToString() });
            }
        }
        void FillEdCommDepartments()
        {
            if (!IsPostBack)
            {
                // "(All)" is added before the database rows, so it is the default selection and
                // maps to "-1" in TestedCom.
                ddlEdComDepartments.Items.Add(new ListItem() { Text = "(All)", Value = (-1).ToString() });

                using (SqlConnection localSQLDBconnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
                {
                    SqlCommand command = new SqlCommand("Select Description, DepartmentCode from edComSettings", localSQLDBconnection);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {

                            while (reader.Read())
                            {
                                // Description becomes the visible text and DepartmentCode the
                                // posted value that TestedCom sends as the department.
                                ddlEdComDepartments.Items.Add(new ListItem() { Text = Convert.ToString(reader["Description"]), Value = Convert.ToString(reader["DepartmentCode"]) });
                            }

                        }
                    }
                }
                if (ddlEdComDepartments.Items.Count == 0)
                {
                    ddlEdComDepartments.Enabled = false;
                }
            }
        }
        void FillEVCustomers()
        {
            if (!IsPostBack)
            {
                // The visible texts are the enum member names, and the values 0 and 1 are read
                // back and cast to CustomerName by TestEVfag.
                ddlEVcustomers.Items.Add(new ListItem() { Text = NorvoRix.CustomerName.dalleFen.ToString(), Value = 0.ToString() });
                ddlEVcustomers.Items.Add(new ListItem() { Text = NorvoRix.CustomerName.LANNEVIO.ToString(), Value = 1.ToString() });
            }
        }
        void FillIntraNoteDepartment()
        {
            if (!IsPostBack)
            {
                //Fill ddls from DB
                using (SqlConnection localSQLDBconnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
                {
                    // Only departments whose DocuNote settings are referenced by a configuration
                    // row that also references UNICAccountSettings are listed. Distinct removes
                    // repeats when several configuration rows point to the same settings, and the
                    // rows are sorted by description.
                    SqlCommand comd = new SqlCommand(@"
Select Distinct DocuNoteSettings.Description, DocuNoteSettings.DepartmentCode
From ConfigurationTable
Join DocuNoteSettings On (ConfigurationTable.DocuNoteSettings_ID = DocuNoteSettings.ID)
Join UNICAccountSettings On (ConfigurationTable.UNICAccountSettings_ID = UNICAccountSettings.ID)
Order By DocuNoteSettings.Description
", localSQLDBconnection);
                    using (SqlDataReader reader = comd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {

                            while (reader.Read())
                            {
                                ddlIntraNoteDepartments.Items.Add(new ListItem() { Text = Convert.ToString(reader["Description"]), Value = Convert.ToString(reader["DepartmentCode"]) });
                            }

                        }
                    }
                }
                // This list has no "(All)" entry, so a query with no rows leaves it empty. It is
                // then disabled, and the select-all checkbox is the only usable choice.
                if (ddlIntraNoteDepartments.Items.Count == 0)
                {
                    ddlIntraNoteDepartments.Enabled = false;
                }
            }
        }
        void FillIntraNoteMethods()
        {
            if (!IsPostBack)
            {
                // These values are the cases handled by btnTestIntraNote_Click: 0 for students and
                // 1 for employees.
                ddlIntranoteFunctions.Items.Add(new ListItem() { Text = "Students", Value = 0.ToString() });
                ddlIntranoteFunctions.Items.Add(new ListItem() { Text = "Employees", Value = 1.ToString() });
            }
        }
        /// <summary>
        /// Opens the Boss window and focuses its method dropdown, using the same script as the
        /// "boss" branch of btnClick_Click.
        /// </summary>
        protected void ibtnBoss_Click(object sender, ImageClickEventArgs e)
        {
            string myScript = "function f(){$find(\"" + radBossWindow.ClientID + "\").show();$get('" + ddlBossFunctions.ClientID + "').focus(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "bosswindow", myScript, true);
        }
        /// <summary>
        /// Opens the edCom window; this script sets no focus.
        /// </summary>
        protected void ibtnEdCom_Click(object sender, ImageClickEventArgs e)
        {
            string myScript = "function f(){$find(\"" + radEdComWindow.ClientID + "\").show();Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "edcomwindow", myScript, true);
        }
        /// <summary>
        /// Opens the E&amp;V window and focuses the customer dropdown.
        /// </summary>
        protected void ibtnEVfag_Click(object sender, ImageClickEventArgs e)
        {
            string myScript = "function f(){$find(\"" + radEVWindow.ClientID + "\").show();$get('" + ddlEVcustomers.ClientID + "').focus(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "evwindow", myScript, true);
        }
        protected void ibtnIntraNote_Click(object sender, ImageClickEventArgs e)
        {
            string myScript = "function f(){$find(\"" + radWindowIntraNote.ClientID + "\").show();Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "intranotewindow", myScript, true);
        }
        /// <summary>
        /// Opens the reIndex window and focuses the customer ID box that btnConfirm_Click reads.
        /// </summary>
        protected void ibtnReindex_Click(object sender, ImageClickEventArgs e)
        {
            string myScript = "function f(){$find(\"" + reIndexWindow.ClientID + "\").show();$get('" + txtReindexCustomerID.ClientID + "').focus(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "reindexwindow", myScript, true);
        }
        /// <summary>
        /// Opens the SafeTicket window and focuses the username box.
        /// </summary>
        protected void ibtnSafeticket_Click(object sender, ImageClickEventArgs e)
        {
            string myScript = "function f(){$find(\"" + radSafeTicketWindow.ClientID + "\").show();$get('" + txtUsername.ClientID + "').focus(); Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "safeticketwindow", myScript, true);
        }

        protected void ibtnUMSWeb_Click(object sender, ImageClickEventArgs e)
        {
            string myScript = "function f(){$find(\"" + radUMSWeb.ClientID + "\").show();Sys.Application.remove_load(f);}Sys.Application.add_load(f);";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "intranotewindow", myScript, true);
            // Refills the method list each time the window opens, so it always holds the five
            // DataExport methods.
            PopulateUMSWebMethods();
        }

        void PopulateUMSWebMethods()
        {
            // Clearing first is what keeps repeated openings from duplicating items, since this
            // method has no IsPostBack guard. ActivitiesInfo is added first and so becomes the
            // default selection.
            ddlUMSWeb.Items.Clear();
            ddlUMSWeb.Items.Add(new ListItem() { Text = "ActivitiesInfo", Value = "ActivitiesInfo" });
            ddlUMSWeb.Items.Add(new ListItem() { Text = "StudentPersonalInfo", Value = "StudentPersonalInfo" });
            ddlUMSWeb.Items.Add(new ListItem() { Text = "UsersOnActivities", Value = "UsersOnActivities" });
            ddlUMSWeb.Items.Add(new ListItem() { Text = "EmployeeEmploymentInfo", Value = "EmployeeEmploymentInfo" });
            ddlUMSWeb.Items.Add(new ListItem() { Text = "EmployeePersonalInfo", Value = "EmployeePersonalInfo" });
        }

        /// <summary>
        /// Exports users on activities for all departments and all activities, asking for every
        /// user record type. It shares the Boss window's download checkbox.
        /// </summary>
        void TestActivitiesBoss()
        {
            Boss BossEvh = new Boss();
            Boss.ActivityRequest reqActivities = new Boss.ActivityRequest();

            reqActivities.AllDepartments = true;
            reqActivities.AllActivities = true;

            string strXML;

            using (SqlConnection localSQLDBconnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
            {
                Boss.UsersOnActivitiesResult resActivities = BossEvh.RetrieveData_UsersOnActivities(localSQLDBconnection, reqActivities, Boss.UserRecordType.All);
                strXML = Global_asax.userManagement.ConvertObjectToXmlString(resActivities);

            }
            Response.Clear();
            if (chkBossDownloadFile.Checked)
            {
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(strXML);
            Response.Flush();
            Response.SuppressContent = true;
            System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Exports Intranote student data through DocuNoteSettings_RecieveData, using the same rule
        /// for departments as TestIntraNoteEmployees: select-all, or else the one chosen
        /// department.
        /// </summary>
        void TestIntraNoteStudents()
        {
            Intranote IntraNoteEvh = new Intranote();
            Intranote.DocuNote_Options oOptions = new Intranote.DocuNote_Options();
            if (chkIntraNoteSelectAll.Checked)
            {
                oOptions.AllDepartments = true;
            }
            else
            {
                oOptions.Departments.Add(ddlIntraNoteDepartments.SelectedValue);
            }

            string strXML;

            using (SqlConnection localSQLDBconnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling())
            {
                Intranote.students resStudent = IntraNoteEvh.DocuNoteSettings_RecieveData(localSQLDBconnection, oOptions);
                strXML = Global_asax.userManagement.ConvertObjectToXmlString(resStudent);

            }
            Response.Clear();

            if (chkIntraNoteDownloadFile.Checked)
            {
                Response.AppendHeader("content-disposition", "attachment; filename=export.xml");
                Response.ContentType = "application/octet-stream; charset=UTF-8";
            }
            else
                Response.ContentType = "text/plain; charset=UTF-8";

            Response.Write(strXML);
            Response.Flush();
            Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }

    }
}
