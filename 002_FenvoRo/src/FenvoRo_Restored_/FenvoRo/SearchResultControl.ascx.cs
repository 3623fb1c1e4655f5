using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELDANOR;
using ELDANOR.Data.Models;
using UMS.GraphAPI.Interfaces;
using UMS.GraphAPI.V1;
using UMS.GraphAPI.V1.Microsoft.Graph.Models;
using FenvoRo.Event_Log;
using UserManagement;
using Utilities;
using ELDANOR.Common;
using FenvoRo.External_Sign_In;
using System.Data.SqlTypes;
using static UserManagement.Classes.UserManagementFunctions;
using System.Text.Json;
using FenvoRo.Absence;
using Telerik.Web.UI.Calendar;
using static ELDANOR.Common.EnumExtansions;
using ELDANOR.Data.Interfaces;
using ELDANOR.Data.BusinessLogic;
using ELDANOR.Data.Services;

namespace FenvoRo
{
    /// <summary>
    /// UMS-AVD-ID: PWE-0188
    /// Search displays the results of a search or list of a search category on a web page.
    /// The web page shows a search field which allows the user to search for user accounts using all kinds of search criteria,
    /// the result of the search is shown in a grid below. All the searchresults have an color index.
    /// 
    /// operation of the web based search function
    /// 1	To perform a search you have to type either an employee number, student number,
    /// a complete last name or a part of it in the search box and press ENTER or click on the search button.
    /// 
    /// 2	A list of found accounts is presented.
    /// 
    /// 3	To show a list of all accounts/users in a specified category,
    /// choose either the "select category" or "select sub category" option from the left bar,
    /// search field setup panel - if present - the appointed category becomes highlighted if entered correctly.
    /// 
    ///     - all categories are mutually exclusive i.e. required input in one, removes previous selection
    /// </summary>
    public partial class SearchResultControl : UserControl
    {
        #region Classes and enums
        protected enum PageFunctions
        {
            SMS,
            SMSShowNoNumbers,
            SMSGuardian,
            ActivateDeactivate,
            Print,
            CSVExport,
            CSV,
            Timetable,
            Multi,
            MultiDelete,
            MultiEdit,
            Guest,
            GuestDelete,
            GuestEdit,
            Block,
            RemoveBlock,
            BlockHour,
            ShowBlocks,
            InternetBlockCSV,
            COP,
            PaperCut,
            PaperCutSaveInfo,
            ExcludeAdminCreate,
            ExcludeAdminCreateCourse,
            ExcludeAdminDelete,
            ExcludeAdminShowExclusions,
            CardAdminCreate,
            CardAdminCheckIn,
            CardAdminCheckOut,
            AbsenceAdminManageExceptionsButton,
            AbsenceAdminManageCardsButton,
            TakePhotoButton,
            TakePhotoUploadButton,
            TakePhotoErrorButton,
            AbsenceProtocol,
            AbsenceProtocolChangeStatusButton,
            AbsenceProtocolSelectAppointmentButton,
            AbsenceProtocolMinutesLateSaveButton,
            AbsenceProtocolCheckoutOnStudentButton,
            AbsenceProtocolCheckinOnStudentButton,
            AddToShoppingCart,
            CheckShoppingCart,
            RemoveFromShoppingCart,
            ShowShoppingCart,
            SaveShoppingCart,
            AbsenceProtocolCardCheckIn,
            AbsenceProtocolCardCheckOut,
            AbsenceProtocolDeleteCardEntry
        }
        #endregion Classes and enums

        #region menu functions
        public void TakePhoto(DataTable SelectedObjects)
        {
            if (SelectedObjects.Rows.Count > 1)
            {
                UserVariables UserVariables = (UserVariables)Session["UserVariables"];

                NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("invalid_selection");
                NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("you_can_only_edit_one_user_at_a_time");
                NoneSelectedDialog.Show();
                return;
            }

            if (SelectedObjects.Rows[0]["Type"].ToString().ToLower() == "a")
            {
                ShowErrorHandler(new UMSException(UMSExceptionCode.CantTakePhotoOnAbsenceEntry));
                return;
            }

            string Username = SelectedObjects.Rows[0]["UserName"].ToString();
            Session["TakePhotoUserName"] = Username;

            Telerik.Web.UI.RadAjaxManager AjaxManager = (Telerik.Web.UI.RadAjaxManager)Telerik.Web.UI.RadAjaxManager.GetCurrent(Page);
            AjaxManager.ResponseScripts.Add("openWindow('" + RadTakePhoto.ClientID + "');");
        }

        # region Class DataGridSearchResult

        /// <summary>
        /// Is used as the json object returned by the paging.
        /// </summary>
        public class DataGridSearchResult
        {
            public bool recordFound;
        }
        /// <summary>
        /// Is used as the json object that is sent to the server when the user searches.
        /// </summary>
        public class SearchInfo
        {
            public string login;
            public string displayName;
            public string type;
            public string upperType;
            public string typeOfUser;
            public string escapedDisplayName;
            public string escapedLogin;
        }
        /// <summary>
        /// Is used as json object when the user searches for internet blocks.
        /// </summary>
        public class SearchInfoWithBlock : SearchInfo
        {
            public int blockId;
            public string blockFrom;
            public string blockTo;
        }
        #endregion Class DataGridSearchResult        

        #endregion menu functions

        #region Page load / updatepanel
        private async void Page_Load(object sender, System.EventArgs e)
        {
            #region  prologue

            // the page has refused the user (it gave the list no search) and sends him to the error page
            if (dataBindGrid == null)
                return;

            UserVariables UserVariables = (UserVariables)Session["UserVariables"];

            if (!IsPostBack)
            {
                RemoveUnwantedSearchFilters();

                ChangeLanguage();
                SetButtonCommandArguments();
            }
            else if (!dataBindGrid.RanFunction)
            {
                if (Precise.Checked)
                {
                    dataBindGrid.SearchObject = HttpUtility.HtmlDecode(GetLogin().Value);
                }
                else
                {
                    dataBindGrid.SearchObject = HttpUtility.HtmlDecode(GetSearchText().Text);
                    if (dataBindGrid.SearchObject.Equals(Global_asax.GetTranslationText("enter_search_text"), StringComparison.OrdinalIgnoreCase))
                    {
                        dataBindGrid.SearchObject = "";
                    }
                }
                dataBindGrid.SearchScope = GetSearchType().Value;
            }

            dataBindGrid.RanFunction = false;

            ShowFunctionPanel();

            // Permission to this part is checked belove.
            ExcludeAdminDataList.Visible = false;
            DataListInternetBlock.Visible = false;
            PaperCutDataList.Visible = false;
            CardAdminDataList.Visible = false;
            Select_All.Checked = false;

            #endregion prologue

            if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceAdmin)
            {
                await FillOverview();
            }
            else if (dataBindGrid.ShowNoNumbers)
            {
                await ShowNoNumbers();
            }
            else if (dataBindGrid.AllowShoppingCart && UserVariables.ShowShoppingCart)
            {
                ShowShoppingCartMethod();
            }
            else if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceProtocol)
            {
                if (!Page.IsPostBack)
                {
                    LoadTeacherAbsenceProtocol(UserVariables);
                }
                SetSelectedType(UserVariables);

                AbsenceProtocolPrerender(UserVariables);

                await LoadAllowedAbsenceObjects(UserVariables);

                radGotoDate.Calendar.EnableWeekends = Global_asax.WebSiteSettings[UserVariables.WebSiteID].AbsenceShowWeekends;
            }
            else
            {
                if (dataBindGrid.PageID == Global_asax.PageIDs.InternetBlock)
                {
                    DrillDown.Checked = false;
                }

                DataView ResultView = new DataView();

                if (string.IsNullOrWhiteSpace(dataBindGrid.SearchObject) && !UserVariables.ShowShoppingCart && dataBindGrid.ShowActiveTimetable)
                {
                    if (UserVariables.SchemaActive != null)
                    {
                        ResultView = Global_asax.SetDataView(dataBindGrid.Sort, UserVariables.SchemaActive, true);
                    }

                    SearchDataList.DataSource = ResultView;
                }
                else
                {
                    SearchDataList.DataSource = ResultView;

                    await DataBindGrid();
                }

                SearchDataList.DataBind();

                SearchDataList.Visible = true;

                if (dataBindGrid.PageID == Global_asax.PageIDs.InternetBlock && dataBindGrid.SearchType.Equals("INIT", StringComparison.OrdinalIgnoreCase))
                {
                    DataListInternetBlock.DataSource = SearchDataList.DataSource;
                    DataListInternetBlock.DataBind();
                    DataListInternetBlock.Visible = true;
                    SearchDataList.Visible = false;
                }

                if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceExcludeAdmin && dataBindGrid.SearchType.Equals("Start", StringComparison.OrdinalIgnoreCase))
                {
                    await AbsenceExcludeAdminGetExeptions();
                }
                else if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceCardAdmin &&
                        (dataBindGrid.SearchType.Equals("Start", StringComparison.OrdinalIgnoreCase) || (Precise.Checked && !string.IsNullOrWhiteSpace(dataBindGrid.SearchObject))))
                {
                    await CardAdminShowCardInDataList();
                }

                if (((DataView)SearchDataList.DataSource)?.Table == null || ((DataView)SearchDataList.DataSource)?.Table?.Rows.Count == 0)
                {
                    // If the exsludeAdminCtrl visible there is no results displayed as the Exceptions list is shown.
                    if ((dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceExcludeAdmin && ExcludeAdminDataList.Visible)
                        || (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceCardAdmin && CardAdminDataList.Visible))
                    {
                        // Hides the seaarch result to prevent the header and footer of the table from being displayed.
                        LeftContentDiv.Visible = true;
                        SearchResults.Visible = false;
                    }
                    else
                    {
                        SearchResults.InnerHtml = NoRecordfounds();
                    }
                }
                else
                {
                    LeftContentDiv.Visible = true;
                    SearchResults.Visible = false;
                }

                #region layout based on search result


                System.Web.UI.WebControls.DataList ActiveDataList = SearchDataList;
                bool PreciseFound = false;

                if (DataListInternetBlock.Visible)
                {
                    ActiveDataList = DataListInternetBlock;
                    PreciseFound = true;
                }
                else if (ExcludeAdminDataList.Visible)
                {
                    ActiveDataList = ExcludeAdminDataList;
                    PreciseFound = true;
                }
                else if (CardAdminDataList.Visible)
                {
                    ActiveDataList = CardAdminDataList;
                    PreciseFound = true;
                }

                if (dataBindGrid.PageID == Global_asax.PageIDs.PaperCut)
                {
                    if (Precise.Checked)
                    {
                        await ShowActivityPaperCut();
                        ActiveDataList = PaperCutDataList;
                        PreciseFound = true;
                    }
                    else
                    {
                        FunctionPanel.Visible = true;
                    }
                }

                bool SearchScopeStudentOrMass = dataBindGrid.SearchScope?.ToLower() == "student" ||
                    dataBindGrid.SearchScope?.ToLower() == "mass";
                bool SearchScopeEmployee = dataBindGrid.SearchScope?.ToLower() == "employee";

                SetPageTextInfo(ActiveDataList, SearchScopeStudentOrMass, SearchScopeEmployee, PreciseFound);

                #endregion layout based on search result

            }

            await HideFunctionPanel();

            if (dataBindGrid.SearchType.Equals("INIT", StringComparison.OrdinalIgnoreCase) ||
                dataBindGrid.SearchType.Equals("Start", StringComparison.OrdinalIgnoreCase) ||
                string.IsNullOrWhiteSpace(dataBindGrid.SearchType))
            {
                dataBindGrid.SearchType = "Init done";
            }

            Session["dataBindGrid" + (int)dataBindGrid.PageID] = dataBindGrid;
        }
        #endregion Page load / updatepanel

    }
}
