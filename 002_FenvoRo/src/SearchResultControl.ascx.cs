/*
 * Drives the action panel beside a search result grid: it decides which function buttons to show
 * from the site's licences, the current page or sub-page, and the signed-in user's session data,
 * then adjusts them once the result lists are filled, and finally dispatches a clicked function.
 * ShowFunctionPanel mostly switches buttons on, HideFunctionPanel reads the lists' visibility and
 * item counts to switch some back off, and DoStuff first records the ticked rows through
 * SethiddenCatIDs and then acts on them. State is shared through the Session keys "UserVariables",
 * "SelectedIDs" and "SelectedObjects", through dataBindGrid's page IDs, search type and search
 * object, and through control visibility. Because later writes to the same Visible property win,
 * the order of these calls and of the blocks inside them matters.
 */
using Graph.API;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Threading.Tasks;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using FenvoRo.Helpers;
using FenvoRo.StaticHelpers;
using UMS.API;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.XmlConversionModels;

namespace FenvoRo
{
    public partial class SearchResultControl : UserControl
    {
        /// <summary>
        /// Each block pairs a licence from WebSiteSettings, looked up by the session's WebSiteID,
        /// with a PageID or SubPageID check. Any block that reveals a button sets
        /// ShowFunctionPanelFlag. Only the absence-protocol block and the final collapse hide
        /// anything.
        /// </summary>
        private void ShowFunctionPanel()
        {
            // Unlike DoStuff, there is no null check here, so a missing "UserVariables" entry
            // makes the first WebSiteID access throw a NullReferenceException.
            var UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Stays false unless at least one block below reveals a button; if it stays false, the
            // right-hand panel and its header are hidden at the end.
            bool ShowFunctionPanelFlag = false;

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].PaperCutLicense && (dataBindGrid.PageID == Global_asax.PageIDs.PaperCut))
            {
                FindUserByIDdiv.Visible = true;
                ShowFunctionPanelFlag = true;
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].InternetBlockLicense && dataBindGrid.PageID == Global_asax.PageIDs.InternetBlock)
            {
                // The schema panel needs an active schema in the session, but the create and show
                // block buttons appear on the internet-block page regardless.
                InternetBlockDiv.Visible = UserVariablesObject.SchemaActive != null;
                CreateBlockDiv.Visible = true;
                ShowBlocksDiv.Visible = true;
                SchemaPanelLbl.Visible = true;
                ShowFunctionPanelFlag = true;
            }

            // SMS needs both the licence and the user's own send access. The guardian button also
            // needs its separate licence, so on the Default or SMS page the plain SMS button can
            // show while the guardian one stays hidden.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSLicense && UserVariablesObject.SMSSendAccess)
            {
                if (dataBindGrid.PageID == Global_asax.PageIDs.Default || (dataBindGrid.PageID == Global_asax.PageIDs.SMS))
                {
                    SMSGuardianDiv.Visible = Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].SMSGuardianLicense;
                    SendSMSButtonDiv.Visible = true;
                    MissingNumbersDiv.Visible = true;
                    ShowFunctionPanelFlag = true;
                }
            }

            // Only a null check is made here, so an empty CSP_Groups collection still enables the
            // change-password button.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].CSPLicense && UserVariablesObject.CSP_Groups != null)
            {
                if (dataBindGrid.PageID == Global_asax.PageIDs.Default || (dataBindGrid.PageID == Global_asax.PageIDs.COP))
                {
                    ChangeOthersPasswordButtonDiv.Visible = true;
                    ShowFunctionPanelFlag = true;
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].MergeListLicense)
            {
                // Printing is offered on four pages under the merge-list licence; the guest and
                // multiple-user blocks further down also show it without that licence.
                if (dataBindGrid.PageID == Global_asax.PageIDs.Default || (dataBindGrid.PageID == Global_asax.PageIDs.PrintPage) || (dataBindGrid.PageID == Global_asax.PageIDs.GuestUser) || (dataBindGrid.PageID == Global_asax.PageIDs.MultipleUser))
                {
                    PrintButtonDiv.Visible = true;
                    ShowFunctionPanelFlag = true;
                }
            }

            // CSV export needs no licence and is shown on five pages; HideFunctionPanel may hide
            // it again when the list is empty or on the photo page.
            if (dataBindGrid.PageID == Global_asax.PageIDs.Default || (dataBindGrid.PageID == Global_asax.PageIDs.PrintPage) || (dataBindGrid.PageID == Global_asax.PageIDs.InternetBlock) || (dataBindGrid.PageID == Global_asax.PageIDs.GuestUser) || (dataBindGrid.PageID == Global_asax.PageIDs.MultipleUser))
            {
                CsvButtonDiv.Visible = true;
                ShowFunctionPanelFlag = true;
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].WebSchemaLicense)
            {
                if (dataBindGrid.PageID == Global_asax.PageIDs.Default)
                {
                    SchemaLookupDiv.Visible = true;
                    ShowFunctionPanelFlag = true;
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].DisableEnableLicense && UserVariablesObject.DisableEnable_Groups != null && dataBindGrid.PageID == Global_asax.PageIDs.EnableDisable)
            {
                ActivateDeactivateButtonDiv.Visible = true;
                ShowFunctionPanelFlag = true;
            }

            // Count is read directly, so GU_Groups must be non-null whenever the licence is on;
            // the && short-circuits when the licence is off, so it is never read in that case.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].GULicense && UserVariablesObject.GU_Groups.Count > 0 && dataBindGrid.PageID == Global_asax.PageIDs.GuestUser)
            {
                CreateGuestUserDiv.Visible = true;
                EditGuestUserDiv.Visible = true;
                DeleteGuestUserDiv.Visible = true;
                PrintButtonDiv.Visible = true;
                ShowFunctionPanelFlag = true;
            }

            // Same shape as the guest block: the licence, a non-empty MU_Groups and the
            // multiple-user page together reveal create, edit, delete and print.
            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].MULicense && UserVariablesObject.MU_Groups.Count > 0 && dataBindGrid.PageID == Global_asax.PageIDs.MultipleUser)
            {
                CreateMassUsersDiv.Visible = true;
                EditMassUsersDiv.Visible = true;
                DeleteMassUsersDiv.Visible = true;
                PrintButtonDiv.Visible = true;
                ShowFunctionPanelFlag = true;
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceExtendedLicense)
            {
                if (dataBindGrid.PageID == Global_asax.PageIDs.Default)
                {
                    if (UserVariablesObject.AbsenceStatStandardGroup || UserVariablesObject.AbsenceStatCounselorGroup || UserVariablesObject.AbsenceStatHeadmasterGroup)
                    {
                        // The viewer needs a non-empty user type other than "student" (exact,
                        // case-sensitive match), a search object must be set, and the search scope
                        // must equal "student" ignoring case. For example, SearchObject "abc1"
                        // yields the link "../asdashboard/absencestatistics.aspx/Student/abc1/".
                        if (!string.IsNullOrWhiteSpace(UserVariablesObject.UserType) && UserVariablesObject.UserType != "student" && !string.IsNullOrWhiteSpace(dataBindGrid.SearchObject) && dataBindGrid.SearchScope.Equals("student", StringComparison.OrdinalIgnoreCase))
                        {
                            Absense_StatDiv.Visible = true;
                            Absense_StatLink.HRef = @"../asdashboard/absencestatistics.aspx/Student/" + dataBindGrid.SearchObject + "/";
                            ShowFunctionPanelFlag = true;
                        }
                    }
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense)
            {
                if (dataBindGrid.PageID == Global_asax.PageIDs.Default)
                {
                    if (UserVariablesObject.AbsenceRegisterGroup)
                    {
                        if (!string.IsNullOrWhiteSpace(UserVariablesObject.UserType) && UserVariablesObject.UserType != "student" && !string.IsNullOrWhiteSpace(dataBindGrid.SearchObject) && dataBindGrid.SearchScope.Equals("student", StringComparison.OrdinalIgnoreCase))
                        {
                            // The username is URL-encoded, the scope is passed as the User object
                            // type, and currentday is today's server-local date as two-digit day,
                            // two-digit month and four-digit year, separated by hyphens.
                            this.Absense_RegLink.HRef = $@"../Absence_protocol/Protocol.aspx?username={HttpUtility.UrlEncode(dataBindGrid.SearchObject)}&searchscope={ELDANOR.Common.ObjectTypes.User}&currentday={DateTime.Now:dd-MM-yyyy}&isFromSearch=1";
                            Absense_RegDiv.Visible = true;
                            ShowFunctionPanelFlag = true;
                        }
                    }
                }
            }


            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense)
            {
                // The three absence admin blocks test SubPageID, not PageID, so they match
                // independently of the page checks above.
                if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceExcludeAdmin)
                {
                    ExcludeAdminCreateExceptionDiv.Visible = true;
                    ExcludeAdminCreateExceptionCourseDiv.Visible = true;
                    ExcludeAdminShowExclusionDiv.Visible = true;
                    ExcludeAdminDeleteExceptionDiv.Visible = true;
                    ShowFunctionPanelFlag = true;
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense)
            {
                if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceCardAdmin)
                {
                    CardAdminCreateDiv.Visible = true;
                    ShowFunctionPanelFlag = true;
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceCardsLicense)
            {
                if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceAdmin)
                {
                    AbsenceAdminManageExceptionsDiv.Visible = true;
                    AbsenceAdminManageCardsDiv.Visible = true;
                    ShowFunctionPanelFlag = true;
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].PhotoBoothLicense)
            {
                if (dataBindGrid.PageID == Global_asax.PageIDs.TakePhoto)
                {
                    TakePhotoButtonDiv.Visible = true;
                    TakePhotoUploadButtonDiv.Visible = true;
                    ShowFunctionPanelFlag = true;
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense)
            {
                // This block only hides content: both side columns and the results go away on the
                // absence-protocol sub-page, and it does not set the flag.
                if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceProtocol)
                {
                    LeftSideDiv.Visible = false;
                    RightSideDiv.Visible = false;
                    SearchResults.Visible = false;
                }
            }

            // The shopping cart block below runs whether or not this collapse happened.
            if (!ShowFunctionPanelFlag)
            {
                RightSideContentDiv.Visible = false;
                FunctionPanelHeaderDiv.Visible = false;
            }

            // ShowShoppingCart switches between browse mode (add to list, plus show cart only if a
            // cart exists) and cart mode (remove and save).
            if (dataBindGrid.AllowShoppingCart)
            {
                ShoppingCartDiv.Visible = dataBindGrid.AllowShoppingCart;
                AddToListButtonDiv.Visible = UserVariablesObject.ShowShoppingCart == false;
                ShowShoppingCartDiv.Visible = UserVariablesObject.ShowShoppingCart == false && UserVariablesObject.ShoppingCart != null;
                RemoveFromShoppingCartDiv.Visible = UserVariablesObject.ShowShoppingCart;
                SaveShoppingCartDiv.Visible = UserVariablesObject.ShowShoppingCart;
            }
        }

        /// <summary>
        /// Its checks read Items.Count and Visible of DataListInternetBlock, SearchDataList,
        /// ExcludeAdminDataList, CardAdminDataList and SearchResults, so they are only meaningful
        /// once those lists hold their bound rows. Several blocks override buttons set by
        /// ShowFunctionPanel.
        /// </summary>
        private async Task HideFunctionPanel()
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].InternetBlockLicense && dataBindGrid.PageID == Global_asax.PageIDs.InternetBlock)
            {
                // Create-block and CSV are set as opposites: when the block list is shown, CSV
                // export is offered; otherwise creating a block is. The lines below may still
                // override CreateBlockDiv.
                CreateBlockDiv.Visible = !DataListInternetBlock.Visible;
                CsvButtonDiv.Visible = DataListInternetBlock.Visible;
                await SetBlockedStatus(SearchDataList);

                if (UserVariablesObject.SchemaActive != null)
                {
                    ClickedHour.Text = "";
                    await MakeSchemaPanel();
                }

                // RemoveBlockDiv is set true when a visible list has rows, and then forced false
                // if SearchResults is visible; the last write wins. Example: a visible block list
                // with 3 items and visible SearchResults leaves Remove hidden.
                if ((DataListInternetBlock.Items.Count != 0 && DataListInternetBlock.Visible) || (SearchDataList.Items.Count != 0 && SearchDataList.Visible))
                {
                    RemoveBlockDiv.Visible = true;
                }

                if (SearchResults.Visible)
                {
                    RemoveBlockDiv.Visible = false;
                }

                if (DataListInternetBlock.Visible)
                {
                    ShowBlocksDiv.Visible = false;
                }

                // Overrides the earlier CreateBlockDiv value. Any visible but empty list, or
                // visible SearchResults, hides creation.
                if ((DataListInternetBlock.Items.Count == 0 && DataListInternetBlock.Visible) || (SearchDataList.Items.Count == 0 && SearchDataList.Visible) || (SearchResults.Visible))
                {
                    CreateBlockDiv.Visible = false;
                }

                // The panel is forced visible on the internet-block page, even if
                // ShowFunctionPanel did not set the flag.
                FunctionPanel.Visible = true;
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].GULicense)
            {
                if (UserVariablesObject.GU_Groups.Count > 0)
                {
                    if (dataBindGrid.PageID == Global_asax.PageIDs.GuestUser)
                    {
                        // With no rows, only the create button is left on the guest page, since
                        // edit, delete, print and CSV all need rows.
                        if (SearchDataList.Items.Count == 0)
                        {
                            EditGuestUserDiv.Visible = false;
                            DeleteGuestUserDiv.Visible = false;
                            PrintButtonDiv.Visible = false;
                            CsvButtonDiv.Visible = false;
                        }
                    }
                }

            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].MULicense)
            {
                if (UserVariablesObject.MU_Groups.Count > 0)
                {
                    if (dataBindGrid.PageID == Global_asax.PageIDs.MultipleUser)
                    {
                        // Same rule as the guest page: an empty result list leaves only creation.
                        if (SearchDataList.Items.Count == 0)
                        {
                            EditMassUsersDiv.Visible = false;
                            DeleteMassUsersDiv.Visible = false;
                            PrintButtonDiv.Visible = false;
                            CsvButtonDiv.Visible = false;
                        }
                    }
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense && dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceExcludeAdmin)
            {
                // Delete stays visible only while the exclude-admin list itself is shown.
                this.ExcludeAdminDeleteExceptionDiv.Visible = !this.ExcludeAdminDataList.Visible || ExcludeAdminDataList.Items.Count < 0 ? false : true;
                this.ExcludeAdminCreateExceptionCourseDiv.Visible = true;
                // && binds tighter than ||, so this reads as (exclude list empty and visible) or
                // (search list empty and visible) or SearchResults visible. In any of those cases
                // only the course-exception button remains, and the results area is filled with
                // NoRecordfounds markup.
                if (ExcludeAdminDataList.Items.Count == 0 && ExcludeAdminDataList.Visible || (SearchDataList.Items.Count == 0 && SearchDataList.Visible) || SearchResults.Visible)
                {
                    ExcludeAdminCreateExceptionDiv.Visible = false;
                    ExcludeAdminShowExclusionDiv.Visible = false;
                    ExcludeAdminDeleteExceptionDiv.Visible = false;
                    SearchResults.InnerHtml = NoRecordfounds();
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense)
            {
                if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceCardAdmin)
                {
                    // Same precedence as the exclude-admin test: an empty visible list or visible
                    // SearchResults shows the no-records markup.
                    if (CardAdminDataList.Items.Count == 0 && CardAdminDataList.Visible || (SearchDataList.Items.Count == 0 && SearchDataList.Visible) || SearchResults.Visible)
                    {
                        SearchResults.InnerHtml = NoRecordfounds();
                    }
                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].PhotoBoothLicense)
            {
                if (dataBindGrid.PageID == Global_asax.PageIDs.TakePhoto)
                {
                    // The photo buttons need a visible, non-empty list. The general buttons below
                    // are always hidden on the photo page, overriding whatever ShowFunctionPanel
                    // set.
                    if (SearchDataList.Items.Count == 0 || !SearchDataList.Visible)
                    {
                        TakePhotoButtonDiv.Visible = false;
                        TakePhotoUploadButtonDiv.Visible = false;
                    }
                    PrintButtonDiv.Visible = false;
                    CsvButtonDiv.Visible = false;
                    MissingNumbersDiv.Visible = false;
                    SMSGuardianDiv.Visible = false;
                    SendSMSButtonDiv.Visible = false;
                    SchemaLookupDiv.Visible = false;
                    ChangeOthersPasswordButtonDiv.Visible = false;

                }
            }

            if (Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense)
            {
                if (dataBindGrid.SubPageID == Global_asax.PageIDs.AbsenceProtocol)
                {
                    // The protocol area is hidden whenever a result list or results text is
                    // showing. The no-records text is added only when the search list has no
                    // items.
                    if (SearchDataList.Visible || SearchResults.Visible)
                    {
                        AbsenceProtocolDiv.Visible = false;
                        if (SearchDataList.Items.Count == 0)
                        {
                            SearchResults.InnerHtml = NoRecordfounds();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces Session["SelectedIDs"] with a fresh table from Init_ResultView on every call.
        /// For the internet-block list, the text comes from SaveCheckboxesInternetBlock and the
        /// DataList argument is not used. For other lists, SaveCheckboxes gets the table and the
        /// list, and the same table object is stored back.
        /// </summary>
        private void SethiddenCatIDs(DataList DataList)
        {
            Session["SelectedIDs"] = Global_asax.Init_ResultView();

            if (DataListInternetBlock.Visible)
            {
                hiddenCatIDs.Text = SaveCheckboxesInternetBlock();
            }
            else
            {
                DataTable dt = (DataTable)Session["SelectedIDs"];
                hiddenCatIDs.Text = Global_asax.SaveCheckboxes(dt, DataList);
                Session["SelectedIDs"] = dt;
            }
        }

        /// <summary>
        /// The single entry for function buttons. It requires a session, captures the ticked rows,
        /// refuses an empty selection for most functions, copies the selection into
        /// Session["SelectedObjects"], then switches on the function. Most cases point an iframe at
        /// a popup page and show its dialog.
        /// </summary>
        private async Task DoStuff(PageFunctions PageFunction)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (UserVariablesObject == null)
            {
                // Passing false and calling CompleteRequest ends the request without a
                // ThreadAbortException; the return stops the rest of this method.
                Response.Redirect("/Login/Default.aspx", false);
                Context.ApplicationInstance.CompleteRequest();
                return;
            }

            // The list to read checkboxes from is chosen by visibility, in priority order:
            // internet block, then exclude admin, then the plain search list.
            if (DataListInternetBlock.Visible)
            {
                SethiddenCatIDs(DataListInternetBlock);
            }
            else if (ExcludeAdminDataList.Visible)
            {
                SethiddenCatIDs(ExcludeAdminDataList);
            }
            else
            {
                SethiddenCatIDs(SearchDataList);
            }


            // With no search object, SearchType falls back to its initial value before any
            // dispatch.
            if (string.IsNullOrWhiteSpace(dataBindGrid.SearchObject))
            {
                dataBindGrid.SearchType = dataBindGrid.InitSearchType;
            }

            // Multi, Guest and PaperCut open their popups without needing a selection; every other
            // function stops here with the "nothing selected" dialog when hiddenCatIDs is blank.
            if (string.IsNullOrWhiteSpace(hiddenCatIDs.Text) && PageFunction != PageFunctions.Multi && PageFunction != PageFunctions.Guest && PageFunction != PageFunctions.PaperCut)
            {
                NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("nothing_selected");
                NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("to_perform_the_desired_function_you_must_first_select_a_user_or_a_course");
                NoneSelectedDialog.Show();
                return;
            }

            // Both session keys now refer to the same DataTable object, which is also read locally
            // as SelectedObjects.
            Session["SelectedObjects"] = Session["SelectedIDs"];
            DataTable SelectedObjects = (DataTable)Session["SelectedIDs"];

            switch (PageFunction)
            {
                case PageFunctions.SMS:
                    iframe_holder_SMS.Attributes["src"] = "../popups/SendSMS.aspx";
                    SendSMSPopupDialog.Show();
                    break;
                case PageFunctions.SMSGuardian:
                    iframe_holder_SMS.Attributes["src"] = "../popups/SendMessageGuardians.aspx";
                    SendSMSPopupDialog.Show();
                    break;
                case PageFunctions.COP:
                    iframe_holder_COP.Attributes["src"] = "../popups/changeOtherPassword.aspx";
                    COPPopupDialog.Show();
                    break;
                case PageFunctions.ActivateDeactivate:
                    iframe_holder_activate.Attributes["src"] = "../popups/ActivateDeactivate.aspx";
                    ActivatePopupDialog.Show();
                    break;
                case PageFunctions.Print:
                case PageFunctions.CSVExport:
                    // Print and CSVExport share the Print.aspx popup and differ only in
                    // Session["EntryType"]: 2 for CSVExport, 0 for Print.
                    if (PageFunction == PageFunctions.CSVExport)
                    {
                        Session["EntryType"] = 2;
                    }
                    else
                    {
                        Session["EntryType"] = 0;
                    }

                    iframe_holder_print.Attributes["src"] = "../popups/Print.aspx";
                    PrintPopupDialog.Show();
                    break;
                case PageFunctions.CSV:
                    // Plain CSV is separate from CSVExport; it only shows IncludeFutureCSVDialog
                    // and opens no popup here.
                    IncludeFutureCSVDialog.Show();
                    break;
                case PageFunctions.Timetable:
                    // Exactly one selected object is required. An Error result, zero objects or
                    // two objects all show the invalid-selection dialog; for example, two ticked
                    // rows give Count 2 and the dialog.
                    var Count = CountSelectedObjects(SelectedObjects, PageFunction);
                    if (Count.Error || Count.Count != 1)
                    {
                        NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("invalid_selection");
                        NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("to_perform_the_desired_function_you_must_first_select_a_user_or_a_course");
                        NoneSelectedDialog.Show();
                        return;
                    }
                    else
                    {
                        string NewtabUrl = @"/WebTimeTable/default.aspx";
                        // Opens the timetable in a new tab through the client-side GetNewTab
                        // function, registered to run at page startup; no selection is passed in
                        // the URL.
                        ScriptManager.RegisterStartupScript(this, GetType(), "GetNewTab", "GetNewTab('" + NewtabUrl + "');", true);
                    }

                    break;
                case PageFunctions.Multi:
                    iframe_holder_multiusers.Attributes["src"] = "../popups/MultipleUsers.aspx";
                    MultiUsersPopupDialog.Show();
                    break;
                case PageFunctions.MultiDelete:
                    // More than one selected group is refused. Otherwise the warning shows the
                    // user count from CountSelected, and the function's integer value goes into
                    // OKWarning.CommandArgument so the OK button carries which delete was asked
                    // for.
                    if (CountSelectedObjects(SelectedObjects, PageFunction).Count > 1)
                    {
                        NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("invalid_selection");
                        NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("you_may_only_delete_one_group_at_a_time");
                        NoneSelectedDialog.Show();
                        return;
                    }
                    else
                    {
                        var CountSelectedUsers = await CountSelected();
                        WarningHeaderLbl.Text = Global_asax.GetTranslationText("do_you_want_to_delete");
                        WarningTextLbl.Text = $@"{Global_asax.GetTranslationText("you_have_selected")} {CountSelectedUsers} {Global_asax.GetTranslationText("users")}";
                        CancelWarning.Text = Global_asax.GetTranslationText("cancel");
                        OKWarning.Text = Global_asax.GetTranslationText("ok");
                        OKWarning.CommandArgument = ((int)PageFunctions.MultiDelete).ToString();
                        WarningDialog.Show(); //Show delete warning dialog
                    }

                    break;
                case PageFunctions.MultiEdit:
                    if (CountSelectedObjects(SelectedObjects, PageFunction).Count > 1)
                    {
                        WarningHeaderLbl.Text = Global_asax.GetTranslationText("too_many_selected");
                        WarningTextLbl.Text = Global_asax.GetTranslationText("you_can_only_edit_one_group_at_a_time");
                        CancelWarning.Text = Global_asax.GetTranslationText("close");
                        // Edit warnings hide the OK button, leaving only the close button.
                        OKWarning.Visible = false;
                        WarningDialog.Show(); //Show editing warning dialog
                        return;
                    }
                    else
                    {
                        iframe_holder_multiusers.Attributes["src"] = "../popups/multipleusers.aspx?action=edit";
                        MultiUsersPopupDialog.Show();
                    }

                    break;
                case PageFunctions.Guest:
                    iframe_holder_guestusers.Attributes["src"] = "../popups/GuestUser.aspx";
                    GuestUsersPopupDialog.Show();
                    break;
                case PageFunctions.GuestDelete:
                    WarningHeaderLbl.Text = Global_asax.GetTranslationText("do_you_want_to_delete");
                    // Unlike MultiDelete, the count shown is simply the number of selected rows.
                    WarningTextLbl.Text = $@"{Global_asax.GetTranslationText("you_have_selected")} {SelectedObjects.Rows.Count} {Global_asax.GetTranslationText("users")}";
                    CancelWarning.Text = Global_asax.GetTranslationText("cancel");
                    OKWarning.Text = Global_asax.GetTranslationText("ok");
                    OKWarning.CommandArgument = ((int)PageFunctions.GuestDelete).ToString();
                    WarningDialog.Show(); //Show delete warning dialog
                    break;
                case PageFunctions.GuestEdit:
                    // Only one guest user can be edited; a single row opens the popup in edit
                    // mode.
                    if (SelectedObjects.Rows.Count > 1)
                    {
                        WarningHeaderLbl.Text = Global_asax.GetTranslationText("too_many_selected");
                        WarningTextLbl.Text = Global_asax.GetTranslationText("you_can_only_edit_one_guest_user_at_a_time");
                        CancelWarning.Text = Global_asax.GetTranslationText("close");
                        OKWarning.Visible = false;
                        WarningDialog.Show();
                        return;
                    }
                    else
                    {
                        iframe_holder_guestusers.Attributes["src"] = "../popups/GuestUser.aspx?action=edit";
                        GuestUsersPopupDialog.Show();
                    }

                    break;
                case PageFunctions.Block:
                    await AddBlock(SelectedObjects);
                    break;
                case PageFunctions.RemoveBlock:
                    await RemoveBlocked();
                    break;
                case PageFunctions.PaperCut:
                    iframe_holder_SearchByPaperCutID.Attributes["src"] = "../popups/PaperCutSearch.aspx";
                    SearchByPaperCutPopupDialog.Show();
                    break;
                case PageFunctions.ExcludeAdminCreate:
                    // With one row, only rows whose ID is 0 are checked against the database. For
                    // any other ID, userHasRules stays false.
                    if (SelectedObjects.Rows.Count > 1)
                    {
                        AbsenceExcludeAdminMoreThan1Selected(UserVariablesObject);
                    }
                    else
                    {
                        bool userHasRules = false;
                        DataRow SelectedObject = SelectedObjects.Rows[0];
                        if (Convert.ToInt32(SelectedObject["ID"]) == 0)
                        {
                            // Type letters are lower-cased first, so "C" and "c" both map to
                            // Course, "a" maps to Administrator, and anything else maps to User.
                            int objectType = SelectedObject["Type"].ToString().ToLower() switch
                            {
                                "a" => (int)ELDANOR.Common.ObjectTypes.Administrator,
                                "c" => (int)ELDANOR.Common.ObjectTypes.Course,
                                _ => (int)ELDANOR.Common.ObjectTypes.User,
                            };

                            // Looks for a rule with a non-empty, matching name and type, spanning
                            // exactly the fixed start and end dates written in the query; style
                            // 105 reads them as dd-mm-yyyy. objectType is interpolated as one of
                            // the three switch values, while the name is passed as a parameter.
                            string SQLStr = @$"
SELECT Top 1 ObjectName
FROM Absence_ExcludeRules
WHERE
ObjectName <> ''
AND (StartDate = Convert(datetime, '01-01-1900', 105)
And enddate = Convert(datetime, '01-01-3000', 105))
And ObjectName = @ObjectName
AND ObjectType = {objectType}
";
                            using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                            {
                                using (SqlCommand Command = new SqlCommand(SQLStr, LocalSQLDBConnection))
                                {
                                    Command.Parameters.AddWithValue("@ObjectName", SelectedObject["UserName"].ToString());
                                    using (SqlDataReader cred = (SqlDataReader)await Command.ExecuteReaderAsync())
                                    {
                                        // Only whether a row exists is used; TOP 1 keeps the
                                        // result to at most one row.
                                        userHasRules = cred.HasRows;
                                        cred.Close();
                                    }
                                }
                            }

                        }
                        AbsenceExcludeAdminDoStuff(userHasRules, SelectedObject["UserName"].ToString());
                    }
                    break;
                case PageFunctions.ExcludeAdminShowExclusions:
                    if (SelectedObjects.Rows.Count > 1)
                    {
                        AbsenceExcludeAdminMoreThan1Selected(UserVariablesObject);
                        dataBindGrid.SearchType = dataBindGrid.InitSearchType;
                    }
                    else
                    {
                        // Both branches reset SearchType to its initial value after handling the
                        // exclusions.
                        PopulateAbsenceExcludeRules(SelectedObjects);
                        AbsenceExcludeAdminShowExclusions.Show();
                        dataBindGrid.SearchType = dataBindGrid.InitSearchType;
                    }
                    break;
                case PageFunctions.ExcludeAdminDelete:
                    if (SelectedObjects.Rows.Count > 1)
                    {
                        AbsenceExcludeAdminMoreThan1Selected(UserVariablesObject);
                        dataBindGrid.SearchType = dataBindGrid.InitSearchType;
                    }
                    else
                    {
                        // Only a single selected row reaches this branch. The stored procedure is
                        // called with that row's ID as Rule_ID, Excluded false and DeleteRule
                        // true.
                        using (SqlConnection LocalSQLDBConnection = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                        {
                            foreach (DataRow ExceptionRow in SelectedObjects.Rows)
                            {
                                SqlCommand LocalSQLCommand = new SqlCommand("SP_Absence_ActivateExcludeRules", LocalSQLDBConnection)
                                {
                                    CommandType = CommandType.StoredProcedure
                                };
                                LocalSQLCommand.Parameters.AddWithValue("Rule_ID", Convert.ToInt32(ExceptionRow["ID"]));
                                LocalSQLCommand.Parameters.AddWithValue("Excluded", false);
                                LocalSQLCommand.Parameters.AddWithValue("DeleteRule", true);

                                await LocalSQLCommand.ExecuteNonQueryAsync();
                            }
                            dataBindGrid.SearchType = dataBindGrid.InitSearchType;
                        }
                    }

                    break;
                case PageFunctions.CardAdminCreate:
                    // Here break ends the case instead of return; the effect is the same, because
                    // nothing follows the switch.
                    if (SelectedObjects.Rows.Count > 1)
                    {
                        NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("invalid_selection");
                        NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("you_can_only_edit_one_user_at_a_time");
                        NoneSelectedDialog.Show();
                        break;
                    }
                    await CardAdminCreateCard();
                    break;
                case PageFunctions.TakePhotoButton:
                    // TakePhoto runs synchronously; the upload variant below is awaited.
                    TakePhoto(SelectedObjects);
                    break;
                case PageFunctions.TakePhotoUploadButton:
                    await TakePhotoUpload(SelectedObjects);
                    break;
                // Unrecognised functions do nothing, although the selection has already been
                // written to both session keys.
                default:
                    break;
            }
        }
    }
}
