/*
 * Builds an administrator dashboard showing job and service health, microcharts and per-template
 * user counts. A request gets in either through a logged-in global-admin session or through an
 * ApiKey query value, which sets up a new session. Each load makes sure a per-session
 * UMSDashboardObject exists in Session["DashboardStat"]. LoadData then resets its status list and
 * extra-check flags, checks the failsafe and missing-login states, and fills two job-log DataSets
 * into that object. DrawJobServicelist24H turns those DataSets into status records, and both list
 * views bind to that one list. A hidden field switched by a link button decides whether a
 * five-minute meta refresh is sent, and a separate button streams a per-template CSV.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Telerik.Web.UI;
using ELDANOR.Data.Models;
using FenvoRo.LoggedIn;
using System.Web.UI.WebControls;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web;
using UMS.API;
using System.Text;
using System.Web.Security;

namespace FenvoRo
{
	/// <summary>
	/// The protected fields are the page's markup controls, and all dashboard state between
	/// requests lives in the session object rather than in the class.
	/// </summary>
	public class UmsDashBoard : UMSPage
	{
		/// <summary>
		/// Made visible by LoadData when FailsafeCheckActive finds a matching row.
		/// </summary>
		protected Failsafe FailsafePanel;
		protected MissingUNILogin UNILoginsPanel;
		protected HtmlGenericControl microChartHolder;
		protected WebActivityMicroChart WebActivity_Count;
		protected SMSOutMicroChart SMSOut_Count;
		protected SMSInMicroChart SMSIn_Count;
		protected GetSkemabrikkerMicroChart GetSkemabrikker_Log;
		protected GetStudentsMicroChart GetStudents_Log;
		protected RunTemplatesMicroChart RunTemplates_Log;
		protected UserCountInfoPanel UsercountPanel;
		protected HtmlGenericControl JobStatusList_Holder;
		protected RadListView RADJobStatusList;
		protected LastRunDetails RunDetails;
		protected HtmlGenericControl ServiceStatusList_Holder;
		protected RadListView RADServiceStatusList;
		protected HtmlGenericControl TemplateList_Holder;
		protected RadListView RadTemplateList;
		protected HtmlGenericControl NoActiveTemplateFound;
		protected LinkButton lblDisableAutoRefresh;
		/// <summary>
		/// Holds "1" or "0"; Page_Load reads it to add or remove the meta refresh, and
		/// lblDisableAutoRefresh_Click flips it.
		/// </summary>
		protected HiddenField hfvAutoRefresh;
		protected RadToolTipManager AutoTooltips;
		protected HiddenField windowHeight;
		protected HiddenField windowWidth;
		protected RadWindow LogWindow;
		protected RadCodeBlock CodeBlock;

		#region Load

		/// <summary>
		/// Hooks Page_Load to the Load event, since the handler is not wired by markup here.
		/// </summary>
		public UmsDashBoard() : base(true)
		{
			Load += Page_Load;
		}

		protected async void Page_Load(object sender, EventArgs e)
		{
			// A missing or blank ApiKey means the caller must already have an admin session; any
			// other value takes the key-validation path below.
			var apikey = Request.QueryString["ApiKey"] as string;

			if (string.IsNullOrWhiteSpace(apikey))
			{
				// No UserVariables in session sends the user to the forms login page, and a
				// non-global admin is transferred to the normal logged-in start page, so only
				// global admins reach LoadData on this path.
				if (Session["UserVariables"] is not UserVariables UserVars)
				{
					FormsAuthentication.RedirectToLoginPage();
					return;
				}
				else
				{
					if (!UserVars.GlobalAdmin)
					{
						Server.Transfer("/LoggedIn/Default.aspx");
						return;
					}
				}
			}
			else
			{
				// Runs before any site lookup or session setup, so the session below is built only
				// after this call returns.
				await UMSDashboardKeyValidator.ValidateKey(apikey);

				var origHost = HttpContext.Current.Request.ServerVariables["HTTP_HOST"];
				var webSiteID = Global_asax.GetWebSiteIDFromHostHeaderName(origHost);
				// GetWebSiteIDFromHostHeaderName returns -1 for an unknown host; index 0 is used
				// in that case only so the settings lookups in the condition and log text never
				// index -1.
				var webSiteSettingsIndex = webSiteID;
				if (webSiteID == -1)
					webSiteSettingsIndex = 0;
				if (webSiteID == -1 || !string.IsNullOrEmpty(Global_asax.WebSiteSettings[webSiteSettingsIndex].LicenseError))
				{
					if (webSiteID == -1)
					{
						Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ") - " + "(WebSiteID) - " + webSiteID + "\r\n" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + "\r\n" + Global_asax.WebSiteSettings[webSiteSettingsIndex].LicenseError, System.Diagnostics.EventLogEntryType.Error);
						// An unknown host logs the host and goes to the error page; Redirect with
						// false plus CompleteRequest ends the request without aborting the thread,
						// and the return stops the rest of Page_Load.
						Session["ErrorMessage"] = Global_asax.SetErrorMessage(33);
						Response.Redirect("/ErrorMessage.aspx", false);
						Context.ApplicationInstance.CompleteRequest();
						return;
					}
					if (!string.IsNullOrEmpty(Global_asax.WebSiteSettings[webSiteSettingsIndex].LicenseError))
					{
						Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ") - " + "(LicenseError) - " + webSiteID + "\r\n" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + "\r\n" + Global_asax.WebSiteSettings[webSiteSettingsIndex].LicenseError, System.Diagnostics.EventLogEntryType.Error);
						// A site with a license error logs it and throws, so the dashboard is
						// never built for it.
						throw new Exception(Global_asax.WebSiteSettings[webSiteSettingsIndex].LicenseError);
					}
				}

				// The key path creates a UserVariables with only WebSiteID set, which later code
				// uses to index Global_asax.WebSiteSettings, and keeps the key in session as well.
				var UserVars = new UserVariables
				{
					WebSiteID = webSiteID
				};
				Session["UserVariables"] = UserVars;
				Session["UMSDashboardApiKey"] = apikey;
			}

			// The stat object is built only on the first load of a session; later loads reuse its
			// microchart list and extra-check keys, and LoadData resets only the status list and
			// flag values.
			if ((UMSDashboardObject)Session["DashboardStat"] == null)
			{
				GenerateNewStatObject();
			}

			// A value of 1 adds a meta tag that reloads the current URL after 300 seconds; any
			// other value removes the tag with ID metarefresh from the header.
			if (Convert.ToDouble(hfvAutoRefresh.Value) == 1)
			{
				//Adding refresh
				var metaRefresh = new HtmlMeta
				{
					ID = "metarefresh"
				};
				metaRefresh.Attributes.Add("http-equiv", "REFRESH");
				metaRefresh.Attributes.Add("content", "300;URL='" + HttpContext.Current.Request.Url.ToString() + "'");
				Page.Header.Controls.Add(metaRefresh);
			}
			else
			{
				//Removing refresh
				var metaRefresh = (HtmlMeta)Page.Header.FindControl("metarefresh");
				Page.Header.Controls.Remove(metaRefresh);
			}
			// Runs on every request, postbacks included, after the session and stat object are in
			// place.
			await LoadData();
		}

		/// <summary>
		/// Formats elapsed time since startTime as a truncated whole number: under 120 minutes
		/// gives minutes, under 1440 gives hours, else days. For example, 90 minutes gives "90
		/// mins", 150 minutes gives 2.5 hours shown as "2 hours", and 1500 minutes gives "1 days".
		/// </summary>
		public string CalculateTime(DateTime startTime)
		{
			var durationTimeSpan = DateTime.Now - startTime;

			var minutes = durationTimeSpan.TotalMinutes;

			if (minutes < 120) //Show minutes
				return ((int)durationTimeSpan.TotalMinutes) + " mins";
			if (minutes < 1440) //Show hours
				return ((int)durationTimeSpan.TotalHours) + " hours";
			else
				return ((int)durationTimeSpan.TotalDays) + " days";
		}

		/// <summary>
		/// Adds a danger record for each expected program whose flag is still true, meaning
		/// DrawJobServicelist24H saw no run of it in the last 24 hours. The time shown comes from
		/// JoblogLastRun_Dataset, so that DataSet must be filled first.
		/// </summary>
		public void DoExtraChecks(bool IsService, UMSDashboardObject DashboardStatObject)
		{
			// Keys are copied to lists and sorted, so records are appended in alphabetical order
			// of program name.
			var ECJ = DashboardStatObject.ExtraCheckJobs.Keys.ToList();
			var ECS = DashboardStatObject.ExtraCheckServices.Keys.ToList();

			ECJ.Sort();
			ECS.Sort();

			string ProgramName;
			string lastSuccessFriendlyDate;
			string lastSuccessRaw;
			string tooltip;

			if (IsService)
			{
				foreach (var ECSItem in ECS)
				{
					ProgramName = ECSItem;
					if (DashboardStatObject.ExtraCheckServices[ProgramName])
					{
						var SQLFilter = "ProgramName = '" + ProgramName + "'";
						var LastRun4ProgramRows = DashboardStatObject.JoblogLastRun_Dataset.Tables[0].Select(SQLFilter);

						// GetUpperBound(0) >= 0 means at least one matching row; the first row's
						// lastsuccess gives both the friendly age and the raw value shown in the
						// tooltip.
						if (LastRun4ProgramRows.GetUpperBound(0) >= 0)
						{
							lastSuccessFriendlyDate = CalculateTime(Convert.ToDateTime(LastRun4ProgramRows[0]["lastsuccess"]));
							lastSuccessRaw = Convert.ToString(LastRun4ProgramRows[0]["lastsuccess"]);
							tooltip = "The service did not run in the last 24H.<br>Last successful run: " + lastSuccessRaw;
						}
						else
						{
							// No row at all for the program gives "N/A" as the display time.
							lastSuccessFriendlyDate = "N/A";
							lastSuccessRaw = "";
							tooltip = "The service has never runned succesfully...";
						}

						tooltip += "<br>Click to view last log";

						MakeStatusRecord("text-danger", ProgramName, tooltip, lastSuccessFriendlyDate, IsService, DashboardStatObject);
					}
				}
			}
			else
			{
				foreach (var ECJItem in ECJ)
				{
					ProgramName = ECJItem;
					if (DashboardStatObject.ExtraCheckJobs[ProgramName])
					{
						var SQLFilter = "ProgramName='" + ProgramName + "'";
						var LastRun4ProgramRows = DashboardStatObject.JoblogLastRun_Dataset.Tables[0].Select(SQLFilter);

						if (LastRun4ProgramRows.GetUpperBound(0) >= 0)
						{
							lastSuccessFriendlyDate = CalculateTime(Convert.ToDateTime(LastRun4ProgramRows[0]["lastsuccess"]));
							lastSuccessRaw = Convert.ToString(LastRun4ProgramRows[0]["lastsuccess"]);
							tooltip = "The job did not run in the last 24H.<br>Last successful run: " + lastSuccessRaw;
						}
						else
						{
							lastSuccessFriendlyDate = "N/A";
							lastSuccessRaw = "";
							tooltip = "The job has never runned succesfully...";
						}

						tooltip += "<br>Click to view last log";

						MakeStatusRecord("text-danger", ProgramName, tooltip, lastSuccessFriendlyDate, IsService, DashboardStatObject);
					}
				}
			}
		}

		/// <summary>
		/// Builds status records for either jobs or services from the last-24-hours log. Rows are
		/// sorted by program name and then newest run first, so each program's rows are consecutive
		/// and a program change is detected by comparing with the previous name.
		/// </summary>
		public void DrawJobServicelist24H(UMSDashboardObject DashboardStatObject, bool isService)
		{
			var SQLFilter = "";
			if (isService)
				SQLFilter = "isservice = 1";
			else
				SQLFilter = "isservice = 0";

			var SortExpression = "ProgramName, runstart desc";

			DataRow[] jstatusSuccessRow, JstatusFailRow;
			var LogRows = DashboardStatObject.Joblog_Last24H_Dataset.Tables[0].Select(SQLFilter, SortExpression);

			var ProgramName = "";
			// With no log rows in the window, every expected program still flagged is reported by
			// DoExtraChecks, and nothing else is drawn.
			if (LogRows.GetUpperBound(0) < 0)
				DoExtraChecks(isService, DashboardStatObject);
			if (LogRows.GetUpperBound(0) >= 0)
			{
				// First pass: each program seen in the window has its extra-check flag cleared.
				// Services other than adduser clear it in ExtraCheckServices; every other case
				// clears it in ExtraCheckJobs. Names that are not keys are ignored.
				foreach (var Row in LogRows)
				{
					if (ProgramName != Row["ProgramName"].ToString()) 
					{
						ProgramName = Convert.ToString(Row["ProgramName"]);
						if (ProgramName.ToLower() != "adduser" && isService)
						{
							if (DashboardStatObject.ExtraCheckServices.ContainsKey(ProgramName))
								DashboardStatObject.ExtraCheckServices[ProgramName] = false;
						}
						else
						{
							if (DashboardStatObject.ExtraCheckJobs.ContainsKey(ProgramName))
								DashboardStatObject.ExtraCheckJobs[ProgramName] = false;
						}
					}
				}

				// Runs after the flags are cleared, so only expected programs with no run in the
				// window get the "did not run" record.
				DoExtraChecks(isService, DashboardStatObject);

				ProgramName = "";
				// Second pass: one record per program except adduser, built from counts of
				// error-free and failed runs in the window.
				foreach (var Row in LogRows)
				{
					if (ProgramName != Row["ProgramName"].ToString())
					{
						ProgramName = Convert.ToString(Row["ProgramName"]);
						if (ProgramName.ToLower() != "adduser")
						{
							// Single quotes are doubled so the name stays a valid string literal
							// in the DataTable filter expression.
							SQLFilter = "ProgramName = '" + ProgramName.Replace("'", "''") + "' AND HasErrors = 0";
							SortExpression = "RunStart Desc";
							jstatusSuccessRow = DashboardStatObject.Joblog_Last24H_Dataset.Tables[0].Select(SQLFilter, SortExpression);

							SQLFilter = "ProgramName = '" + ProgramName.Replace("'", "''") + "' AND HasErrors = 1";
							SortExpression = "RunStart Desc";
							JstatusFailRow = DashboardStatObject.Joblog_Last24H_Dataset.Tables[0].Select(SQLFilter, SortExpression);
							var displayTime = "";
							var lastSuccess = "";
							var tooltip = "";
							// With no error-free run in the window the record is always danger.
							// lastsuccess is the latest error-free RunEnd ever, or 1900-01-01 when
							// there is none, which shows "N/A". For example, 3 failures and 0
							// successes give "failed 3 times out of 3 total runs", since
							// GetUpperBound(0) + 1 is the row count.
							if (jstatusSuccessRow.GetUpperBound(0) < 0)
							{
								if (Convert.ToDateTime(Row["lastsuccess"]) != new DateTime(1900, 1, 1))
								{
									displayTime = CalculateTime(Convert.ToDateTime(Row["lastsuccess"]));
									lastSuccess = Convert.ToString(Row["lastsuccess"]);

									if (isService)
										tooltip = "The service has failed " + (JstatusFailRow.GetUpperBound(0) + 1).ToString() + " times out of " + (JstatusFailRow.GetUpperBound(0) + 1 + jstatusSuccessRow.GetUpperBound(0) + 1).ToString() + " total runs.<br>Last successful run: " + lastSuccess;
									else
										tooltip = "The job has failed " + (JstatusFailRow.GetUpperBound(0) + 1).ToString() + " times out of " + (JstatusFailRow.GetUpperBound(0) + 1 + jstatusSuccessRow.GetUpperBound(0) + 1).ToString() + " total runs.<br>Last successful run: " + lastSuccess;
								}
								else
								{
									displayTime = "N/A";
									if (isService)
										tooltip = "The service has never run succesfully";
									else
										tooltip = "The job has never run succesfully";
								}

								tooltip += "<br>Click to view last log.";

								MakeStatusRecord("text-danger", ProgramName, tooltip, displayTime, isService, DashboardStatObject);
							}
							else
							{
								// The lastsuccess column comes from the program-wide join, so
								// every row of a program carries the same value, not that run's
								// own RunEnd.
								displayTime = CalculateTime(Convert.ToDateTime(jstatusSuccessRow[0]["lastsuccess"]));
								lastSuccess = Convert.ToString(jstatusSuccessRow[0]["lastsuccess"]);

								// Successes with no failures in the window show as success.
								if (JstatusFailRow.GetUpperBound(0) < 0)
								{
									tooltip = "Super :-)<br>Last successful run: " + lastSuccess;
									tooltip += "<br>Click to view last log.";

									MakeStatusRecord("text-success", ProgramName, tooltip, displayTime, isService, DashboardStatObject);
								}
								else
								{
									if (isService)
									{
										tooltip = "The service has failed " + (JstatusFailRow.GetUpperBound(0) + 1).ToString() + " times out of " + (JstatusFailRow.GetUpperBound(0) + 1 + jstatusSuccessRow.GetUpperBound(0) + 1).ToString() + " total runs.<br>Last successful run: " + lastSuccess;
										tooltip += "<br>Click to view last log.";
									}
									else
									{
										tooltip = "The job has failed " + (JstatusFailRow.GetUpperBound(0) + 1).ToString() + " times out of " + (JstatusFailRow.GetUpperBound(0) + 1 + jstatusSuccessRow.GetUpperBound(0) + 1).ToString() + " total runs.<br>Last successful run: " + lastSuccess;
										tooltip += "<br>Click to view last log.";
									}

									// With both outcomes present, for example 2 failures and 5
									// successes ("2 times out of 7"), the record is green only if
									// the latest success ended after the newest failure's RunEnd;
									// otherwise it is red.
									if ((DateTime)jstatusSuccessRow[0]["lastsuccess"] > (DateTime)JstatusFailRow[0]["runend"])
									{
										MakeStatusRecord("text-success", ProgramName, tooltip, displayTime, isService, DashboardStatObject);
									}
									else
									{
										MakeStatusRecord("text-danger", ProgramName, tooltip, displayTime, isService, DashboardStatObject);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true when any Failsafe row has GetStudentsAllow2Run equal to 1 or 3. The
		/// connection is disposed when the method returns.
		/// </summary>
		public async Task<bool> FailsafeCheckActive()
		{
			var FailSafeSQL = "Select GetStudentsAllow2Run From Failsafe Where GetStudentsAllow2Run In (1, 3)";
			using SqlConnection conn1 = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
			var command1 = new SqlCommand(FailSafeSQL.ToString(), conn1);
			var adapter1 = new SqlDataAdapter(command1);
			var myDataSet = new DataSet();
			adapter1.Fill(myDataSet);

			return myDataSet.Tables[0].Rows.Count > 0;
		}

		/// <summary>
		/// Loads every ConfigurationTable template with its count of distinct StudieNr from
		/// Students, or 0 when none, and binds the result to RadTemplateList.
		/// </summary>
		public async Task GenerateTemplateCount()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append("\n");
			// Drops any #TempTable left on this connection before SELECT INTO creates it again,
			// since SELECT INTO fails if the table exists.
			sb.Append("If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempTable'))) \n");
			sb.Append("	Drop Table #TempTable\n");
			sb.Append("\n");
			sb.Append("Select Students.TemplateNumber, ISNULL(Count(Distinct StudieNr), 0) As UserCount\n");
			sb.Append("Into #TempTable\n");
			sb.Append("From Students\n");
			sb.Append("Group By Students.TemplateNumber\n");
			sb.Append("\n");
			sb.Append("Select ConfigurationTable.Template, ISNULL(#TempTable.UserCount, 0) As UserCount\n");
			// Templates with no RunTemplatesSettings row, or with Enabled 0, get the text-muted
			// class and an extra tooltip line.
			sb.Append(", (CASE WHEN IsNull(RunTemplatesSettings.Enabled, 0) = 0 THEN 'text-muted' ELSE '' END) As Class\n");
			sb.Append(", 'Previous usercount/current usercount on Template' + IIF(IsNull(RunTemplatesSettings.Enabled, 0) = 0, '<br>This template does not maintain AD', '') As Title\n");
			sb.Append("\n");
			sb.Append("From ConfigurationTable\n");
			sb.Append("Left Join RunTemplatesSettings On RunTemplatesSettings.ConfigurationTable_ID = ConfigurationTable.Number\n");
			sb.Append("Left Join #TempTable On #TempTable.TemplateNumber = ConfigurationTable.Number\n");
			sb.Append("Order By ConfigurationTable.Template\n");

			var TempDataset = new DataSet();
			using (SqlConnection conn1 = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
			{
				var command1 = new SqlCommand(sb.ToString(), conn1);
				var adapter1 = new SqlDataAdapter(command1);
				adapter1.Fill(TempDataset);
			}

			// An empty result shows the NoActiveTemplateFound element and leaves the list unbound.
			if (TempDataset.Tables[0].Rows.Count == 0)
			{
				NoActiveTemplateFound.Visible = true;
			}
			else
			{
				RadTemplateList.DataSource = TempDataset;
				RadTemplateList.Rebind();
			}
		}

		/// <summary>
		/// Refreshes the whole dashboard from the session stat object, which must already exist;
		/// Page_Load makes sure of this by calling GenerateNewStatObject first.
		/// </summary>
		public async Task LoadData()
		{
			var DashboardStatObject = (UMSDashboardObject)Session["DashboardStat"];

			// The status list and all flags are reset on every load because DrawJobServicelist24H
			// only appends records and only clears flags. Without this reset, results from the
			// previous load would remain in the session object.
			DashboardStatObject.JobServiceStatus_DataList.Clear();

			foreach (var Key in DashboardStatObject.ExtraCheckServices.Keys.ToList())
				DashboardStatObject.ExtraCheckServices[Key] = true;
			foreach (var Key in DashboardStatObject.ExtraCheckJobs.Keys.ToList())
				DashboardStatObject.ExtraCheckJobs[Key] = true;

			// The missing-login check runs only when the failsafe panel is hidden; otherwise
			// UNILoginsPanel keeps the visibility it already had.
			FailsafePanel.Visible = await FailsafeCheckActive();
			if (!FailsafePanel.Visible)
				UNILoginsPanel.Visible = await MissingUNILogins();

			MakeMicroCharts(DashboardStatObject.DaysBack);

			// Both fills must finish before drawing: DoExtraChecks reads JoblogLastRun_Dataset,
			// and DrawJobServicelist24H reads Joblog_Last24H_Dataset.
			await FillJoblogLastRunObject();
			await FillJoblog24HoursObject();

			DrawJobServicelist24H(DashboardStatObject, false);
			DrawJobServicelist24H(DashboardStatObject, true);

			// Both list views share one list and split it with an IsService filter. Sorting by
			// Order puts danger (0) before warning (1) before success (9), with ties sorted by
			// program name.
			RADJobStatusList.DataSource = DashboardStatObject.JobServiceStatus_DataList;
			RADJobStatusList.SortExpressions.AddSortExpression("Order");
			RADJobStatusList.SortExpressions.AddSortExpression("ProgramName");
			RADJobStatusList.FilterExpressions.BuildExpression().EqualTo<bool>("IsService", false).Build();
			RADJobStatusList.Rebind();

			RADServiceStatusList.DataSource = DashboardStatObject.JobServiceStatus_DataList;
			RADServiceStatusList.SortExpressions.AddSortExpression("Order");
			RADServiceStatusList.SortExpressions.AddSortExpression("ProgramName");
			RADServiceStatusList.FilterExpressions.BuildExpression().EqualTo<bool>("IsService", true).Build();
			RADServiceStatusList.Rebind();

			await GenerateTemplateCount();
		}

		/// <summary>
		/// Sets each listed microchart's DaysBack and a Bootstrap column width of 12 divided by
		/// MicroChartCount. With 4 charts this gives col-lg-3 and with 6 it gives col-lg-2, since a
		/// whole double prints without decimals. Names are matched case-insensitively, and unknown
		/// names are skipped.
		/// </summary>
		public void MakeMicroCharts(int DaysBack)
		{
			var DashboardStatObject = (UMSDashboardObject)Session["DashboardStat"];

			foreach (var ChartItem in DashboardStatObject.MicroChartList)
			{
				switch (ChartItem.ToLower())
				{
					case "webcount":
						((HtmlGenericControl)WebActivity_Count.FindControl("webActivity_column")).Attributes["class"] = "col-lg-" + (12d / DashboardStatObject.MicroChartCount) + " col-md-6";
						WebActivity_Count.DaysBack = DaysBack;
						break;

					case "smsout":
						((HtmlGenericControl)SMSOut_Count.FindControl("SMSOut_column")).Attributes["class"] = "col-lg-" + (12d / DashboardStatObject.MicroChartCount) + " col-md-6";
						SMSOut_Count.DaysBack = DaysBack;
						// Only the SMS charts are made visible here; the other charts keep the
						// visibility set in markup.
						SMSOut_Count.Visible = true;
						break;

					case "smsin":
						((HtmlGenericControl)SMSIn_Count.FindControl("SMSIn_column")).Attributes["class"] = "col-lg-" + (12d / DashboardStatObject.MicroChartCount) + " col-md-6";
						SMSIn_Count.DaysBack = DaysBack;
						SMSIn_Count.Visible = true;
						break;

					case "gettimetable":
						((HtmlGenericControl)GetSkemabrikker_Log.FindControl("GetSkemaBrikkerLog_column")).Attributes["class"] = "col-lg-" + (12d / DashboardStatObject.MicroChartCount) + " col-md-6";
						GetSkemabrikker_Log.DaysBack = DaysBack;
						break;

					case "getusers":
						((HtmlGenericControl)GetStudents_Log.FindControl("getstudentsLog_column")).Attributes["class"] = "col-lg-" + (12d / DashboardStatObject.MicroChartCount) + " col-md-6";
						GetStudents_Log.DaysBack = DaysBack;
						break;

					case "putusers":
						((HtmlGenericControl)RunTemplates_Log.FindControl("runtemplatesLog_column")).Attributes["class"] = "col-lg-" + (12d / DashboardStatObject.MicroChartCount) + " col-md-6";
						RunTemplates_Log.DaysBack = DaysBack;
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Appends one status record to the session list. Order and Icon are set only for
		/// text-danger, text-warning and text-success, and the shown callers pass only danger and
		/// success.
		/// </summary>
		public void MakeStatusRecord(string cssClass, string ProgramName, string tooltip, string DisplayTime, bool IsService, UMSDashboardObject DashboardStatObject)
		{
			//Make record in record
			var JobServiceStatusObject = new UMSDashboardObject.JobServiceStatus
			{
				ProgramName = ProgramName,
				DisplayTime = DisplayTime,
				ToolTip = tooltip,
				cssClass = cssClass,
				IsService = IsService
			};

			switch (cssClass)
			{
				case "text-danger":
					JobServiceStatusObject.Order = 0;
					JobServiceStatusObject.Icon = "<i class='fa fa-times " + cssClass + "' style='padding-left:20px;'></i>";
					break;

				case "text-warning":
					JobServiceStatusObject.Order = 1;
					JobServiceStatusObject.Icon = "<i class='fa fa-warning " + cssClass + "' style='padding-left:20px;'></i>";
					break;

				case "text-success":
					JobServiceStatusObject.Order = 9;
					JobServiceStatusObject.Icon = "<i class='fa fa-check " + cssClass + "' style='padding-left:20px;'></i>";
					break;
			}
			DashboardStatObject.JobServiceStatus_DataList.Add(JobServiceStatusObject);
		}

		/// <summary>
		/// Returns true only when UniSync is enabled and at least one user without a UNI login was
		/// added on an earlier calendar day. DATEDIFF(day) counts midnight crossings, so an entry
		/// added at 23:59 yesterday already counts at 00:00. The ELSE branch always returns a row,
		/// so Rows[0] exists.
		/// </summary>
		public async Task<bool> MissingUNILogins()
		{
			string UniSQL = @"
If Exists(Select Top 1 * From UniSyncSettings Where UseUniSync = 1)
BEGIN
    Select Count(id) As missingusers
	From SLI_UsersWihtNoUniLogin
    Where
	Datediff(day, WhenAdded, Getdate()) >= 1
END
ELSE
BEGIN
    Select 0 As missingusers
END
";
			using SqlConnection conn1 = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
			var command1 = new SqlCommand(UniSQL.ToString(), conn1);
			var adapter1 = new SqlDataAdapter(command1);
			var myDataSet = new DataSet();
			adapter1.Fill(myDataSet);
			return (int)myDataSet.Tables[0].Rows[0]["missingusers"] > 0;
		}

		/// <summary>
		/// Flips the hidden field between "1" and "0" and sets the link text to match. Page_Load
		/// runs before postback click events, so the header built on this request still uses the
		/// old value, and the new one takes effect on the next request.
		/// </summary>
		protected void lblDisableAutoRefresh_Click(object sender, EventArgs e)
		{
			if (Convert.ToDouble(hfvAutoRefresh.Value) == 1)
			{
				hfvAutoRefresh.Value = ((int)0).ToString();
				lblDisableAutoRefresh.Text = "Enable auto refresh";
			}
			else
			{
				hfvAutoRefresh.Value = ((int)1).ToString();
				lblDisableAutoRefresh.Text = "Disable auto refresh";
			}
		}

		/// <summary>
		/// Loads all job-log runs from the last 24 hours with a 120-second timeout and stores them
		/// in the session stat object for DrawJobServicelist24H.
		/// </summary>
		public async Task FillJoblog24HoursObject()
		{
			// Programs that map to a Services row with a non-empty RunOnServer are marked
			// isService 1, after four name renames. Programs matching no Services name are marked
			// 0, except "update" and names ending in Default with at least one character before
			// it, since _ is a single-character wildcard. DATEDIFF(HOUR) counts hour boundaries
			// crossed, and UNION drops duplicate rows. lastsuccess is each program's latest
			// error-free RunEnd, or 1900-01-01 when there is none.
			var SQLStr = @"
Select q1.*, ISNULL(q2.lastsuccess, '1900-01-01') As lastsuccess
From
(
	Select JobLogs.ProgramName, RunStart, RunEnd, ElapsedSeconds, HasErrors, 1 As isService
	From JobLogs
	Where
	ProgramName In (
		Select Distinct
		(CASE
		WHEN Name = 'Absence ExportToAdminSystems' THEN 'Absence_ExportToAdminSystems'
		WHEN Name = 'Subscription' THEN 'SMS Subscription'
		WHEN Name = 'Mail Forwarding' THEN 'MailForwarding'
		WHEN Name = 'RSS Feeds' THEN 'RSSFeeds'
		ELSE Name
		END) As ProgramName
		From Services
		Where
		RunOnServer <> ''
	)
	And DATEDIFF(HOUR, RunStart, GETDATE()) <= 24

	Union

	Select ProgramName, RunStart, RunEnd, ElapsedSeconds, HasErrors, 0 As isService
	From JobLogs
	Where
	ProgramName Not In (
		Select Distinct
		(CASE
		WHEN Name = 'Absence ExportToAdminSystems' THEN 'Absence_ExportToAdminSystems'
		WHEN Name = 'Subscription' THEN 'SMS Subscription'
		WHEN Name = 'Mail Forwarding' THEN 'MailForwarding'
		WHEN Name = 'RSS Feeds' THEN 'RSSFeeds'
		ELSE Name
		END) As ProgramName
		From Services
	)
	And DATEDIFF(HOUR, RunStart, GETDATE()) <= 24
	And ProgramName Not Like '%_Default'
	And ProgramName <> 'update'
) As q1 Left Join
(
	Select ProgramName, Max(RunEnd) As lastsuccess
	From JobLogs
	Where
	HasErrors = 0
	Group By ProgramName
) As q2 On q1.ProgramName = q2.ProgramName
";

			using SqlConnection conn1 = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
			var command1 = new SqlCommand(SQLStr, conn1) { CommandTimeout = 120 };
			var adapter1 = new SqlDataAdapter(command1);
			var Joblog_Last24H_Dataset = new DataSet();
			adapter1.Fill(Joblog_Last24H_Dataset);

			var DashboardStatObject = (UMSDashboardObject)Session["DashboardStat"];
			DashboardStatObject.Joblog_Last24H_Dataset = Joblog_Last24H_Dataset;
			// The DataSet is written onto the object already held in session, so the reassignment
			// keeps the same object under the key.
			Session["DashboardStat"] = DashboardStatObject;
		}

		/// <summary>
		/// Stores each program's latest RunEnd over all runs, whether or not it had errors, under
		/// the name lastsuccess; DoExtraChecks reads this value.
		/// </summary>
		public async Task FillJoblogLastRunObject()
		{
			var SQLStr = @"
Select ProgramName, Max(RunEnd) As lastsuccess
From JobLogs
Group By ProgramName
";

			using SqlConnection conn1 = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web");
			var command1 = new SqlCommand(SQLStr, conn1) { CommandTimeout = 120 };
			var adapter1 = new SqlDataAdapter(command1);
			var JoblogLastRun_Dataset = new DataSet();
			adapter1.Fill(JoblogLastRun_Dataset);

			var DashboardStatObject = (UMSDashboardObject)Session["DashboardStat"];
			DashboardStatObject.JoblogLastRun_Dataset = JoblogLastRun_Dataset;
			Session["DashboardStat"] = DashboardStatObject;
		}

		/// <summary>
		/// Fills the chart list with 4 names, or 6 when the site has an SMS license, so
		/// MicroChartCount always equals the number of names added.
		/// </summary>
		public void MakeMicroChartsList(UMSDashboardObject DashboardStatObject)
		{
			var UserVars = (UserVariables)Session["UserVariables"];
			DashboardStatObject.MicroChartCount = 4;
			DashboardStatObject.MicroChartList.Add("WebCount");

			if (Global_asax.WebSiteSettings[UserVars.WebSiteID].SMSLicense)
			{
				DashboardStatObject.MicroChartCount += 2;
				DashboardStatObject.MicroChartList.Add("SMSOut");
				DashboardStatObject.MicroChartList.Add("SMSIn");
			}

			DashboardStatObject.MicroChartList.Add("GetUsers");
			DashboardStatObject.MicroChartList.Add("PutUsers");
			DashboardStatObject.MicroChartList.Add("GetTimetable");
		}

		/// <summary>
		/// Builds the session stat object: the microchart list, plus the expected services and jobs
		/// allowed by the site's licenses, each flagged true. A key is reported by DoExtraChecks
		/// unless a log row has the same ProgramName as the key.
		/// </summary>
		public void GenerateNewStatObject()
		{
			var UserVars = (UserVariables)Session["UserVariables"];
			var DashboardStatObject = new UMSDashboardObject();

			MakeMicroChartsList(DashboardStatObject);

			if (Global_asax.WebSiteSettings[UserVars.WebSiteID].SMSLicense)
			{
				DashboardStatObject.ExtraCheckServices.Add("External notification", true);
				if (Global_asax.WebSiteSettings[UserVars.WebSiteID].SMSSubscriptionLicense)
					DashboardStatObject.ExtraCheckServices.Add("SMS SubScription", true);
			}

			if (Global_asax.WebSiteSettings[UserVars.WebSiteID].AbsenceExtendedLicense)
				DashboardStatObject.ExtraCheckServices.Add("Geocode", true);

			if (Global_asax.WebSiteSettings[UserVars.WebSiteID].InternetBlockLicense)
				DashboardStatObject.ExtraCheckServices.Add("Internet Block", true);

			if (Global_asax.WebSiteSettings[UserVars.WebSiteID].AbsenceLicense)
				DashboardStatObject.ExtraCheckServices.Add("Absence", true);

			if (Global_asax.WebSiteSettings[UserVars.WebSiteID].ExamLicense)
				DashboardStatObject.ExtraCheckServices.Add("Exam", true);

			DashboardStatObject.ExtraCheckJobs.Add("RunTemplates", true);
			DashboardStatObject.ExtraCheckJobs.Add("GetStudents", true);
			DashboardStatObject.ExtraCheckJobs.Add("GetSkemaBrikker", true);

			if (Global_asax.WebSiteSettings[UserVars.WebSiteID].GradesLicense)
				DashboardStatObject.ExtraCheckJobs.Add("GetGrades", true);

			Session["DashboardStat"] = DashboardStatObject;
		}

		/// <summary>
		/// Streams a CSV with one row per Students.Template, giving its distinct StudieNr count and
		/// the number of distinct template, user and age rows by age band. Page_Load has already
		/// run LoadData on this postback.
		/// </summary>
		protected async void btnExportTemplateCSV_Click(object sender, EventArgs e)
		{
			var sqlForUserCount = @"
If (EXISTS(select name from tempdb.sys.tables where object_id = object_id('tempdb..#TempTable')))
	Drop Table #TempTable

Select Distinct Students.Template, Students.StudieNr, Students.Age 
Into #TempTable
From Students

Select Template
    , Count(Distinct StudieNr) As UserCount
    , Sum(Case When Age >= 18 Then 1 Else 0 End) As Over18
    , Sum(Case When Age < 18 Then 1 Else 0 End) As Under18
    , Sum(Case When Age Is Null Then 1 Else 0 End) As NoAge
From #TempTable
Group By Template
";
			var csvData = new StringBuilder();
			csvData.AppendLine("Template,User Count,Over 18,Under 18,No Age");

			using (SqlConnection conn1 = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
			{
				var command1 = new SqlCommand(sqlForUserCount, conn1);
				var adapter1 = new SqlDataAdapter(command1);
				var templateData = new DataSet();
				adapter1.Fill(templateData);

				foreach (DataRow row in templateData.Tables[0].Rows)
				{
					// Process data in the specified format
					string templateName = row["Template"].ToString().Replace(",", ";");
					string userCount = row["UserCount"].ToString();
					string over18 = row["Over18"].ToString();
					string under18 = row["Under18"].ToString();
					string noAge = row["NoAge"].ToString();

					csvData.AppendLine($"{templateName},{userCount},{over18},{under18},{noAge}");
				}
			}

			// Send the CSV data to the client as the response content
			Response.Clear();
			Response.ContentType = "text/csv";
			Response.AddHeader("Content-Disposition", $"attachment;filename=ActiveUsersPerTemplate_{DateTime.Now:yyyyMMdd_HHmmss}.csv");
			Response.ContentEncoding = Encoding.UTF8;
			Response.Write(csvData.ToString());
			Response.Flush();
			// Once the CSV is flushed, SuppressContent keeps the rendered page markup out of the
			// download, and CompleteRequest skips the rest of the pipeline.
			Response.SuppressContent = true;

			HttpContext.Current.ApplicationInstance.CompleteRequest();
		}
	}
}
#endregion
