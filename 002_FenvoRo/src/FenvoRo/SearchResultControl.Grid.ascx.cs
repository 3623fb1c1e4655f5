/*
 * Runs the search behind the result grid of the search user control and shapes the grid's
 * surroundings. RemoveUnwantedSearchFilters trims the scope dropdown by page and license.
 * DataBindGrid fills a DataSet through one of three routes: the initial listing for block, mass or
 * guest pages, a drill-down into an activity, or the general search. It turns the rows into a
 * sorted DataView and assigns it as SearchDataList's DataSource. SetPageTextInfo, SetCheckBoxes
 * and ShowNoNumbers then work on SearchDataList.Items, which only hold rows after the list is
 * bound; NoRecordfounds builds the empty-result HTML. State is shared through dataBindGrid
 * (PageID, SubPageID, SearchObject, SearchScope, Sort, TypeOfUser), Session values and hidden text
 * boxes.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using static FenvoRo.Global_asax;
using System.Collections;
using ELDANOR.Data.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenvoRo
{
    public partial class SearchResultControl : System.Web.UI.UserControl
    {

        #region Controls
        #endregion Controls

        #region Private Methods
        /// <summary>
        /// Drops scope options that do not apply to the current page or to the user's licenses,
        /// then adds a departments option on the sick-employee page. Each option is matched by the
        /// value prefix up to the pipe, compared case-insensitively.
        /// </summary>
        private void RemoveUnwantedSearchFilters()
        {
            // Only the guest and mass checks use this, reading the license flags through
            // WebSiteSettings indexed by its WebSiteID.
            UserVariables userVariables = (UserVariables)Session["UserVariables"];

            SearchControls searchControl = GetSearchControl();

            // With no search control there is nothing to trim, and the autocomplete setup at the
            // end is skipped as well.
            if (searchControl == null)
                return;

            // Walks from the end so removing an item does not shift the indexes still to visit;
            // with five items, removing index 3 leaves 0 to 2 where they were.
            for (int i = searchControl.SearchOption.Items.Count - 1; i >= 0; i--)
            {
                ListItem listItem = searchControl.SearchOption.Items[i];
                // A guest option survives only when the GU license flag is set, the user is in at
                // least one GU group, and the page is none of those listed.
                if (listItem.Value.StartsWith("guest|", StringComparison.OrdinalIgnoreCase))
                {
                    if (!WebSiteSettings[userVariables.WebSiteID].GULicense || userVariables.GU_Groups.Count == 0 || dataBindGrid.PageID == PageIDs.MultipleUser ||
                        dataBindGrid.SubPageID == PageIDs.AbsenceExcludeAdmin || dataBindGrid.SubPageID == PageIDs.AbsenceCardAdmin || dataBindGrid.PageID == PageIDs.SickEmployee)
                        searchControl.SearchOption.Items.Remove(listItem);
                }
                else if (listItem.Value.StartsWith("mass|", StringComparison.OrdinalIgnoreCase))
                {
                    // Same rule as the guest branch, using the MU flag and groups, but this one is
                    // removed on the guest-user page instead of the multiple-user page.
                    if (!WebSiteSettings[userVariables.WebSiteID].MULicense || userVariables.MU_Groups.Count == 0 || dataBindGrid.PageID == PageIDs.GuestUser ||
                        dataBindGrid.SubPageID == PageIDs.AbsenceExcludeAdmin || dataBindGrid.SubPageID == PageIDs.AbsenceCardAdmin || dataBindGrid.PageID == PageIDs.SickEmployee)
                        searchControl.SearchOption.Items.Remove(listItem);
                }
                else if (listItem.Value.StartsWith("student|", StringComparison.OrdinalIgnoreCase))
                {
                    if (dataBindGrid.PageID == PageIDs.MultipleUser || dataBindGrid.PageID == PageIDs.GuestUser || dataBindGrid.PageID == PageIDs.SickEmployee)
                        searchControl.SearchOption.Items.Remove(listItem);
                }
                else if (listItem.Value.StartsWith("teacher|", StringComparison.OrdinalIgnoreCase))
                {
                    // Teacher scope is the only one dropped on the absence-protocol subpage, and
                    // it is kept on the sick-employee page.
                    if (dataBindGrid.PageID == PageIDs.MultipleUser || dataBindGrid.PageID == PageIDs.GuestUser ||
                        dataBindGrid.SubPageID == PageIDs.AbsenceExcludeAdmin || dataBindGrid.SubPageID == PageIDs.AbsenceCardAdmin || dataBindGrid.SubPageID == PageIDs.AbsenceProtocol)
                        searchControl.SearchOption.Items.Remove(listItem);
                }
                else if (listItem.Value.StartsWith("course|", StringComparison.OrdinalIgnoreCase))
                {
                    if (dataBindGrid.PageID == PageIDs.MultipleUser || dataBindGrid.PageID == PageIDs.GuestUser ||
                        dataBindGrid.SubPageID == PageIDs.AbsenceCardAdmin || dataBindGrid.PageID == PageIDs.TakePhoto || dataBindGrid.PageID == PageIDs.SickEmployee)
                        searchControl.SearchOption.Items.Remove(listItem);
                }
                else if (listItem.Value.StartsWith("all|", StringComparison.OrdinalIgnoreCase))
                {
                    if (dataBindGrid.PageID == PageIDs.MultipleUser || dataBindGrid.PageID == PageIDs.GuestUser ||
                        dataBindGrid.SubPageID == PageIDs.AbsenceCardAdmin || dataBindGrid.PageID == PageIDs.SickEmployee)
                        searchControl.SearchOption.Items.Remove(listItem);
                }
                else if (listItem.Value.StartsWith("autocomplete|", StringComparison.OrdinalIgnoreCase))
                {
                    // Autocomplete is kept on the sick-employee page, and the departments insert
                    // below looks for it by its prefix.
                    if (dataBindGrid.PageID == PageIDs.MultipleUser || dataBindGrid.PageID == PageIDs.GuestUser ||
                        dataBindGrid.SubPageID == PageIDs.AbsenceCardAdmin)
                        searchControl.SearchOption.Items.Remove(listItem);
                }
            }

            // The departments option goes directly before the first option whose prefix is exactly
            // "autocomplete", so it shows up just ahead of it in the list.
            if (dataBindGrid.PageID == PageIDs.SickEmployee)
            {
                ListItem item1 = new ListItem(GetTranslationText("departments"), "man_depart|");

                searchControl.SearchOption.Items.Insert(searchControl.SearchOption.Items.IndexOf(searchControl.SearchOption.Items.Cast<ListItem>().FirstOrDefault(i => i.Value.Split('|')[0] == "autocomplete")), item1);
            }

            // The extender's ContextKey takes the value of whichever option now sits at index 0.
            // For example, if the guest option was removed and "all|..." is first, that value is
            // sent.
            var AutoCompleteExtender = (AjaxControlToolkit.AutoCompleteExtender)GetSearchControl().FindControl("SearchAutoCompleteExtender");
            AutoCompleteExtender.ContextKey = searchControl.SearchOption.Items[0].Value;
        }

        /// <summary>
        /// Colours crimson each non-"A" row whose login is missing from the list GetPhoneNumbers
        /// returns. Logins are gathered in one pass and looked up in a second pass, comparing
        /// case-insensitively.
        /// </summary>
        private async Task ShowNoNumbers()
        {
            // Any earlier select-all state is cleared before rows are marked.
            AllSelected.Checked = false;
            List<string> logins = new List<string>();
            foreach (DataListItem item in SearchDataList.Items)
            {
                // Rows of type "A" are skipped in both passes, so their text never reaches
                // GetPhoneNumbers.
                if (((Label)item.FindControl("lblObjectTypeShort")).Text != "A")
                {
                    Label UserNameValue = (Label)item.FindControl("lblLoginName");
                    logins.Add(UserNameValue.Text);
                }
            }
            List<Dallefen.Common.UserInfo> distictUsers = new List<Dallefen.Common.UserInfo>();
            // GetPhoneNumbers is only called when at least one login was collected. With none, the
            // empty list leaves every row unmarked because the second pass also skips "A" rows.
            if (logins.Count > 0)
            {
                distictUsers = await GetPhoneNumbers(logins);
            }
            foreach (DataListItem item in SearchDataList.Items)
            {
                if (((Label)item.FindControl("lblObjectTypeShort")).Text != "A")
                {
                    Label UserNameValue = (Label)item.FindControl("lblLoginName");
                    var phoneNumber = distictUsers.FirstOrDefault(x => x.Username.Equals(UserNameValue.Text, StringComparison.OrdinalIgnoreCase));
                    // A matched entry is removed, so it can match only one row. If two rows show
                    // login "abc" and the list holds "abc" once, the first row consumes the entry
                    // and the second turns crimson.
                    if (phoneNumber == null)
                        item.ForeColor = System.Drawing.Color.Crimson;
                    else
                        distictUsers.Remove(phoneNumber);
                }
            }

            // The flag is cleared once the rows are marked.
            dataBindGrid.ShowNoNumbers = false;
        }

        /// <summary>
        /// Hides the result panels and returns an HTML message chosen first by PageID and then by
        /// SubPageID. Because the subpage switch runs second, its message replaces the page one
        /// when both match. Any other combination returns an empty string, with the panels still
        /// hidden.
        /// </summary>
        private string NoRecordfounds()
        {
            RightSideContentDiv.Visible = false;
            FunctionPanelHeaderDiv.Visible = false;
            LeftContentDiv.Visible = false;
            SearchDataList.Visible = false;
            SearchResults.Visible = true;

            string resultString = "";
            switch (dataBindGrid.PageID)
            {
                case PageIDs.SickEmployee:
                    resultString = @"
<div style='text-align:center;'>
<span class='HeaderText'>Ingen sygemeldinger</span><br/>
<hr style='width:500px; left: 20px; color: gray'/>
<span>Der er ingen aktive sygemeldinger</span>
</div>
";
                    break;
                // These branches turn the right-side content and the function panel back on after
                // the hiding above, so the search tools stay usable next to the message.
                case PageIDs.InternetBlock:
                    RightSideContentDiv.Visible = true;
                    FunctionPanel.Visible = true;
                    FunctionPanelHeaderDiv.Visible = true;
                    resultString = @"
<div style='text-align:center;'>
<span class='HeaderText'>" + GetTranslationText("no_active_blocks_found") + @"</span><br/>
<hr style='width:500px; color: gray'/>
<span>" + GetTranslationText("to_begin_a_search_type_in_the_search_box") + @"<br/>
" + GetTranslationText("for_a_more_specific_search_refine_search_area") + @"</span>
</div>
";
                    break;
                case PageIDs.PaperCut:
                    RightSideContentDiv.Visible = true;
                    FunctionPanel.Visible = true;
                    FunctionPanelHeaderDiv.Visible = true;
                    resultString = @"
<div style='text-align:center;'>
<span class='HeaderText'>PaperCut</span><br/>
<hr style='width:500px; color: gray'/>
<span>" + GetTranslationText("search_for_a_user_or_a_course") + @"<br/>
" + GetTranslationText("to_assign_papercut_bricks") + @"</span>
</div>
";
                    break;
                case PageIDs.GuestUser:
                case PageIDs.MultipleUser:
                    RightSideContentDiv.Visible = true;
                    FunctionPanel.Visible = true;
                    FunctionPanelHeaderDiv.Visible = true;
                    resultString = @"
<div style='text-align:center;'>
<span class='HeaderText'>" + GetTranslationText("your_search_did_not_return_any_results") + @"</span><br/>
<hr style='width:500px; color: gray'/>
<span>" + GetTranslationText("to_begin_a_search_type_in_the_search_box") + @"<br/>
" + GetTranslationText("for_a_more_specific_search_refine_search_area") + @"</span>
</div>
";
                    break;
                case PageIDs.Search:
                case PageIDs.TakePhoto:
                case PageIDs.COP:
                case PageIDs.SMS:
                case PageIDs.PrintPage:
                    // Removing the inline style from Wrapper drops any styling set on it in
                    // markup.
                    Wrapper.Attributes.Remove("style");
                    resultString = @"
<div style='text-align:center;'>
<span class='HeaderText'>" + GetTranslationText("your_search_did_not_return_any_results") + @"</span><br/>
<hr style='width:500px; color: gray'/>
<span>" + GetTranslationText("to_begin_a_search_type_in_the_search_box") + @"<br/>
" + GetTranslationText("for_a_more_specific_search_refine_search_area") + @"</span>
</div>
";
                    break;
            }

            // Checked after the page switch, so a matching subpage decides both the message and
            // any panel visibility it sets.
            switch (dataBindGrid.SubPageID)
            {
                case PageIDs.AbsenceExcludeAdmin:
                    RightSideContentDiv.Visible = true;
                    FunctionPanel.Visible = true;
                    FunctionPanelHeaderDiv.Visible = true;
                    resultString = @"
<div style='text-align:center;'>
<span class='HeaderText'>Ingen undtagelser fundet</span><br/>
<hr style='width:500px; color: gray'/>
<span>" + GetTranslationText("to_begin_a_search_type_in_the_search_box") + @"<br/>
" + GetTranslationText("for_a_more_specific_search_refine_search_area") + @"</span>
</div>
";
                    break;
                case PageIDs.AbsenceCardAdmin:
                    RightSideContentDiv.Visible = true;
                    FunctionPanel.Visible = true;
                    FunctionPanelHeaderDiv.Visible = true;
                    resultString = @"
<div style='text-align:center;'>
<span class='HeaderText'>Ingen kortdata</span><br/>
<hr style='width:500px; left: 20px; color: gray'/>
<span>Der er ingen aktive kortstemplinger</span>
</div>
";
                    break;
                case PageIDs.AbsenceProtocol:
                    // The absence-protocol area is hidden while the generic no-results text is
                    // shown in its place.
                    SearchResults.Visible = true;
                    AbsenceProtocolDiv.Visible = false;
                    Wrapper.Attributes.Remove("style");
                    resultString = @"
<div style='text-align:center;'>
<span class='HeaderText'>" + GetTranslationText("your_search_did_not_return_any_results") + @"</span><br/>
<hr style='width:500px; color: gray'/>
<span>" + GetTranslationText("to_begin_a_search_type_in_the_search_box") + @"<br/>
" + GetTranslationText("for_a_more_specific_search_refine_search_area") + @"</span>
</div>
";
                    break;
            }

            return resultString;
        }
        
        /// <summary>
        /// Turns a drill-down click into a precise search. The login from GetLogin is HTML-decoded
        /// and becomes the search object, and GetSearchType supplies the scope. Both are copied
        /// into Session together with a Precise flag stored as the integer 1.
        /// </summary>
        protected void DrillDownNew_Click(object sender, EventArgs e)
        {
            dataBindGrid.SearchObject = HttpUtility.HtmlDecode(GetLogin().Value);
            dataBindGrid.SearchScope = GetSearchType().Value;
            Precise.Checked = true;
            Session["SearchObject"] = dataBindGrid.SearchObject;
            Session["SearchScope"] = dataBindGrid.SearchScope;
            Session["Precise"] = 1;
        }
        #endregion Private Methods

        #region Public Methods  
        /// <summary>
        /// Fills the header labels with the hit count, column titles, sort icons and the prefix and
        /// postfix text around the count. Several later checks overwrite the prefix and postfix set
        /// earlier, so their order decides which text wins.
        /// </summary>
        public void SetPageTextInfo(DataList SearchDataList, bool IsStudentsActivities, bool IsEmployeeActivities, bool init)
        {
            int LanguageID = (int)((UserVariables)Session["UserVariables"]).LanguageID;

            // A changed search text clears the select-all box and records the new text. For the
            // same text, checkboxes are restored from hiddenCatIDs when it holds anything.
            var searchText = dataBindGrid.SearchObject;
            if (!PrevSearch.Text.Equals(searchText, StringComparison.OrdinalIgnoreCase))
            {
                PrevSearch.Text = searchText;
                AllSelected.Checked = false;
            }
            else if (!string.IsNullOrWhiteSpace(hiddenCatIDs.Text))
            {
                SetCheckBoxes(SearchDataList);
            }

            // The labels, anchors and images are used without null checks; only PeriodHeaderLbl is
            // tested, since it may be absent from the header.
            Label searchResultPrefixLbl = (Label)HeaderLeftSideDiv.FindControl("searchResultPrefixLbl");
            Label hitCountLbl = (Label)HeaderLeftSideDiv.FindControl("hitCountLbl");
            Label searchResultPostfixLbl = (Label)HeaderLeftSideDiv.FindControl("searchResultPostfixLbl");
            Label idHeaderLbl = (Label)HeaderLeftSideDiv.FindControl("idHeaderLbl");
            Label nameHeaderLbl = (Label)HeaderLeftSideDiv.FindControl("nameHeaderLbl");
            Label PeriodHeaderLbl = (Label)HeaderLeftSideDiv.FindControl("PeriodHeaderLbl");
            Label typeHeaderLbl = (Label)HeaderLeftSideDiv.FindControl("typeHeaderLbl");

            HtmlAnchor A1 = (HtmlAnchor)HeaderLeftSideDiv.FindControl("A1");
            HtmlAnchor A2 = (HtmlAnchor)HeaderLeftSideDiv.FindControl("A2");
            HtmlImage A1_image = (HtmlImage)HeaderLeftSideDiv.FindControl("A1_image");
            HtmlImage A2_image = (HtmlImage)HeaderLeftSideDiv.FindControl("A2_image");

            hitCountLbl.Text = SearchDataList.Items.Count.ToString();

            // In drill-down for student activities the shown count is one less than the item
            // count; six items display as 5.
            if (IsStudentsActivities && DrillDown.Checked)
            {
                hitCountLbl.Text = Convert.ToString(SearchDataList.Items.Count - 1);
            }
            // A precise search outside drill-down always shows a count of 1, whatever the item
            // count.
            if (Precise.Checked && !DrillDown.Checked)
            {
                hitCountLbl.Text = "1";
            }

            idHeaderLbl.Text = GetTranslationText("id");
            nameHeaderLbl.Text = GetTranslationText("name");
            typeHeaderLbl.Text = GetTranslationText("type");
            if (dataBindGrid.SubPageID == PageIDs.AbsenceExcludeAdmin && PeriodHeaderLbl != null)
            {
                PeriodHeaderLbl.Text = GetTranslationText("exclusion_period");
            }
            A1.Title = GetTranslationText("click_to_sort");
            A2.Title = GetTranslationText("click_to_sort");
            // Sort is compared in lower case. A1 carries the login sort and A2 the display-name
            // sort, with down for ascending and up for descending. An empty or unknown sort shows
            // A1 as login ascending.
            switch (dataBindGrid.Sort.ToLower())
            {
                case "":
                    A1_image.Src = "../images/sort_down.png";
                    A2_image.Src = "../images/sort_blank.png";
                    break;
                case "type, login asc":
                    A1_image.Src = "../images/sort_down.png";
                    A2_image.Src = "../images/sort_blank.png";
                    break;
                case "type, login desc":
                    A1_image.Src = "../images/sort_up.png";
                    A2_image.Src = "../images/sort_blank.png";
                    break;
                case "type, displayname asc":
                    A1_image.Src = "../images/sort_blank.png";
                    A2_image.Src = "../images/sort_down.png";
                    break;
                case "type, displayname desc":
                    A1_image.Src = "../images/sort_blank.png";
                    A2_image.Src = "../images/sort_up.png";
                    break;
                default:
                    A1_image.Src = "../images/sort_down.png";
                    A2_image.Src = "../images/sort_blank.png";
                    break;
            }

            if (DrillDown.Checked)
            {
                searchResultPrefixLbl.Text = GetTranslationText("course") + " " + searchText + " " + GetTranslationText("consist_of");
                searchResultPostfixLbl.Text = " " + GetTranslationText("student");
            }
            else
            {
                // The init flag limits the block and exclusion wording to the initial listing;
                // later searches fall through to the generic hits text.
                if (dataBindGrid.PageID == PageIDs.InternetBlock && init)
                {
                    searchResultPrefixLbl.Text = GetTranslationText("found") + " ";
                    searchResultPostfixLbl.Text = " " + GetTranslationText("current_blocks");
                }
                else if (dataBindGrid.SubPageID == PageIDs.AbsenceExcludeAdmin && init)
                {
                    // These texts are hard-coded per language code, with English for anything
                    // other than Danish or German.
                    switch (GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes((LanguageTypes)LanguageID))
                    {
                        case LanguageCodes.Danish:
                            searchResultPrefixLbl.Text = "Der er fundet ";
                            searchResultPostfixLbl.Text = " undtagelser";
                            break;
                        case LanguageCodes.German:
                            searchResultPrefixLbl.Text = "Es wurde gefunden ";
                            searchResultPostfixLbl.Text = " Ausnahmen";
                            break;
                        default:
                            searchResultPrefixLbl.Text = "There has been found ";
                            searchResultPostfixLbl.Text = " exceptions";
                            break;
                    }
                }
                else
                {
                    searchResultPrefixLbl.Text = GetTranslationText("your_search_returns");
                    searchResultPostfixLbl.Text = " " + GetTranslationText("hits");
                }

                // Caps the shown count at 200 while keeping the real total in the postfix. With
                // 350 hits the count reads 200 and the postfix reads " hits of 350". This only
                // happens outside drill-down, where the label always holds a number at this point.
                if (Convert.ToInt32(hitCountLbl.Text) > 200)
                {
                    searchResultPostfixLbl.Text = searchResultPostfixLbl.Text + " " + GetTranslationText("of") + " " + hitCountLbl.Text;
                    hitCountLbl.Text = "200";
                }
            }
            // Overrides the drill-down course text set above when the drill-down lists a student's
            // activities.
            if (DrillDown.Checked && IsStudentsActivities)
            {
                searchResultPrefixLbl.Text = GetTranslationText("found");
                searchResultPostfixLbl.Text = " " + GetTranslationText("activities_for_the_selected_student");
            }
            if (IsEmployeeActivities)
            {
                searchResultPrefixLbl.Text = GetTranslationText("your_search_returns");
                searchResultPostfixLbl.Text = " " + GetTranslationText("hits");
            }

            // If only one hit automatically select the checkbox
            if (SearchDataList.Items.Count == 1)
            {
                // The checkbox is looked up through the list's Controls collection at index 1
                // rather than through Items; if it is not found there, nothing is checked.
                CheckBox Selected = (CheckBox)SearchDataList.Controls[1].FindControl("Selected");
                if (Selected != null)
                    Selected.Checked = true;
            }
            // Runs last, so when the list behind this panel is visible its heading replaces all
            // earlier text and the count is blanked.
            if (PaperCutDataList.Visible)
            {
                searchResultPrefixLbl.Text = GetTranslationText("assign_papercut_bricks_to") + " " + GetDisplayName().Value;
                searchResultPostfixLbl.Text = "";
                hitCountLbl.Text = "";
            }
        }

        /// <summary>
        /// hiddenCatIDs holds '|'-separated keys of the form type¤login¤name, such as
        /// "E¤abc¤Ann|S¤x1¤Bo". Each row with a Selected checkbox is checked exactly when its key
        /// is in that list.
        /// </summary>
        public void SetCheckBoxes(DataList SearchDataList)
        {
            ArrayList catIds = new ArrayList(hiddenCatIDs.Text.Split('|'));

            foreach (DataListItem item in SearchDataList.Items)
            {
                CheckBox Selected = (CheckBox)item.FindControl("Selected");
                if (Selected != null)
                {
                    Label lblLoginName = (Label)item.FindControl("lblLoginName");
                    Label lblObjectName = (Label)item.FindControl("lblObjectName");
                    Label lblObjectTypeShort = (Label)item.FindControl("lblObjectTypeShort");

                    string tmpStr = lblObjectTypeShort.Text + "¤" + lblLoginName.Text + "¤" + lblObjectName.Text;
                    // The key is built in the same order as the stored entries, type then login
                    // then name, so any change to one side must match the other.
                    Selected.Checked = catIds.Contains(tmpStr);

                    if (Selected.Checked)
                    {
                        // A matched key is removed so later rows search a shorter list. Once the
                        // list is empty the method returns, and rows after that point are not
                        // visited.
                        catIds.Remove(tmpStr);
                        if (catIds.Count == 0) return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the search and assigns the sorted result as SearchDataList's DataSource without
        /// calling DataBind. It opens a connection, picks a project path by page, and fills a
        /// DataSet by one of three routes. The rows are then mapped to SearchInfo objects, written
        /// into a DataTable by FillOutDatatable, and sorted through SetDataView.
        /// </summary>
        public async Task DataBindGrid()
        {
            TextBox SearchText = GetSearchText();
            string sSearchType = dataBindGrid.SearchType;
            string SearchObject = dataBindGrid.SearchObject;
            string SearchScope = dataBindGrid.SearchScope;
            SearchDataList.Visible = true;
            RightSideContentDiv.Visible = true;
            FunctionPanelHeaderDiv.Visible = true;
            UserVariables UserVariablesObject = (UserVariables)HttpContext.Current.Session["UserVariables"];
            string ProjectPathsUrl = "";
            // The connection is disposed when the using block ends, so FillOutDatatable must
            // complete inside it.
            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // Only these three page or subpage values give a path; otherwise it stays empty.
                // It is embedded in the scope string as "scope|path|", for example "guest||" when
                // empty.
                if (dataBindGrid.SubPageID == PageIDs.AbsenceProtocol)
                {
                    ProjectPathsUrl = "~/Absence_protocol/protocol.aspx";
                }
                else if (dataBindGrid.PageID == PageIDs.COP)
                {
                    ProjectPathsUrl = "~/cop/default.aspx";
                }
                else if (dataBindGrid.PageID == PageIDs.EnableDisable)
                {
                    ProjectPathsUrl = "~/enabledisable/default.aspx";
                }

                // Opret dataset og tabel.
                DataSet SearchDataSet = new DataSet();
                DataTable dt;
                Search Search = new Search();

                // INIT lists existing data for the page type instead of searching for typed text.
                if (sSearchType.ToUpper() == "INIT")
                {
                    switch (dataBindGrid.TypeOfUser.ToLower())
                    {
                        case "block":
                            // Lists blocks that are not old as two sets joined by Union.
                            // Activity-wide blocks become type "A" rows with blockid -1, and
                            // per-user blocks carry the block's ID and the first letter of the
                            // record type.
                            new SqlDataAdapter(new SqlCommand($@"
Select Distinct activity as login, IsNull(Students.Kort_Betegnelse, Students.Aktivitet) as displayname
, 'A' as type, Null As UserTypes_ID, -1 as blockid, BlockFrom, BlockTo 
From InternetBlock
Join Students On Students.Aktivitet = InternetBlock.Activity
Where
IsNull(InternetBlock.Activity, '') <> ''
And Students.Aktivitet Is Not Null
And InternetBlock.Old = 'false'

Union

Select Distinct username as login, Students.fullname as displayname
, UPPER(LEFT(Students.recordtype, 1)) AS TYPE, Students.UserTypes_ID, InternetBlock.ID as blockid, BlockFrom, BlockTo
From InternetBlock
Join Students On InternetBlock.UserName = Students.StudieNr
Where
IsNull(InternetBlock.Activity, '') = ''
And InternetBlock.Old = 'false'
", LocalSQLDBConnection)).Fill(SearchDataSet);

                            // An empty result returns before DataSource is assigned, so the list
                            // keeps whatever source it had; the mass and guest branches do the
                            // same.
                            if (SearchDataSet.Tables[0].Rows.Count == 0)
                                return;

                            break;
                        case "mass":
                            // The initial listing passes "*" as the search object with a
                            // non-precise search.
                            SearchDataSet = Search.SearchAllDataTable(UserVariablesObject, "*", "massgroups|" + ProjectPathsUrl + "|", dataBindGrid.TypeOfUser, false, sSearchType);
                            if (SearchDataSet.Tables[0].Rows.Count == 0)
                                return;

                            break;
                        case "guest":
                            SearchDataSet = Search.SearchAllDataTable(UserVariablesObject, "*", "guest|" + ProjectPathsUrl + "|", dataBindGrid.TypeOfUser, false, sSearchType);
                            if (SearchDataSet.Tables[0].Rows.Count == 0)
                                return;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // The general search runs unless drill-down is on for a scope other than
                    // student, employee or mass; only that case lists students on an activity.
                    if (!DrillDown.Checked || SearchScope.ToLower() == "student" || SearchScope.ToLower() == "employee" || SearchScope.ToLower() == "mass")
                    {
                        SearchDataSet = Search.SearchAllDataTable(UserVariablesObject, SearchObject, SearchScope + "|" + ProjectPathsUrl + "|", dataBindGrid.TypeOfUser, Precise.Checked, sSearchType);
                    }
                    else if (DrillDown.Checked)
                    {
                        // Lists the students enrolled on the activity held in SearchObject. Extra
                        // filter fragments are appended to the Where clause, and the papercut user
                        // type also requires a settings ID on the configuration.
                        SqlCommand drillDownCommand = new SqlCommand(@"
Select Distinct IsNull(Students.FullName, '') as DISPLAYNAME, Students.StudieNr AS LOGIN, LEFT(RecordType, 1) AS TYPE, UserTypes_ID, PrimaryTemplateNumber 
From Students
Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number) 
Where 
(Aktivitet = @Aktivitet)
" + Global_asax.userManagement.UsersOnActivityStr + @"
" + UserVariablesObject.SearchAccessGroupsSQL + @"
" + (dataBindGrid.TypeOfUser.Equals("papercut", StringComparison.OrdinalIgnoreCase) ? "And (ConfigurationTable.papercutsettings_id Is Not Null)" : "") + @"
ORDER BY TYPE, UserTypes_ID, DISPLAYNAME, LOGIN
", LocalSQLDBConnection);
                        // The activity value goes in as a parameter rather than being joined into
                        // the SQL text.
                        drillDownCommand.Parameters.AddWithValue("@Aktivitet", SearchObject);
                        new SqlDataAdapter(drillDownCommand).Fill(SearchDataSet);
                    }

                    if (SearchDataSet.Tables[0].Rows.Count > 0)
                    {
                        if (DrillDown.Checked)
                        {
                            SearchText.Text = dataBindGrid.SearchObject;
                            SearchText.CssClass = "";
                        }
                        else
                        {
                            // An absence search with exactly one hit is treated as precise, which
                            // also changes the hit count SetPageTextInfo later shows.
                            if (dataBindGrid.TypeOfUser.ToLower() == "absence" && SearchDataSet.Tables[0].Rows.Count == 1)
                                Precise.Checked = true;

                            if (Precise.Checked)
                            {
                                SearchText.Text = SearchDataSet.Tables[0].Rows[0]["DISPLAYNAME"].ToString();
                                // For absence, the found LOGIN replaces SearchObject, and that
                                // value is what FillOutDatatable receives below.
                                if (dataBindGrid.TypeOfUser.ToLower() == "absence")
                                    SearchObject = SearchDataSet.Tables[0].Rows[0]["LOGIN"].ToString();

                                SearchText.CssClass = "";
                            }
                            else
                            {
                                SearchText.Text = SearchObject;
                                SearchText.CssClass = "";
                            }
                        }
                    }
                }

                // The table's columns depend on TypeOfUser, and it is built even when no rows were
                // found.
                dt = DefineSearchDataTable(dataBindGrid.TypeOfUser);

                if (SearchDataSet.Tables[0].Rows.Count > 0)
                {
                    List<SearchInfo> searchInfos = new List<SearchInfo>();
                    foreach (DataRow row in SearchDataSet.Tables[0].Rows)
                    {
                        SearchInfo info;
                        // Initial block rows carry blockid, BlockFrom and BlockTo, so they use the
                        // block-aware mapper; every other row uses RowToSearchInfo.
                        if (dataBindGrid.TypeOfUser.ToLower() == "block" && sSearchType.ToLower() == "init")
                            info = ReaderToSearchInfoWithBlock(row);
                        else
                            info = RowToSearchInfo(row);
                        searchInfos.Add(info);
                    }
                    
                    await FillOutDatatable(SearchObject, LocalSQLDBConnection, dt, searchInfos);
                }

                DataView dataView;
                // With no hits, dt stays empty and the list is bound to an empty but still sorted
                // view.
                dataView = SetDataView(dataBindGrid.Sort, dt, true);

                SearchDataList.DataSource = dataView;
            }
        }
        #endregion Public Methods
    }
}
