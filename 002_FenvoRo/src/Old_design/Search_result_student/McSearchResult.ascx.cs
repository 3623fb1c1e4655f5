/*
 * Sets up a search result user control. ChangeLanguage pins the date picker to the en-US culture
 * and fills labels, tooltips and button captions with texts from Global_asax lookups.
 * SetButtonCommandArguments gives each function button the integer value of a Function member as
 * its CommandArgument, so code that reads the argument can tell which function was chosen. SortBy
 * first passes the selection held in Session["SelectedIDs"] and SearchDataList to
 * Global_asax.SaveCheckboxes, then flips the direction kept in cboSortType and writes a new sort
 * expression to dataBindGrid. The Get* helpers find the page's FunctionMenu placeholder and then
 * controls nested inside its search control.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using BlockFunctions;
using Telerik.Web.UI;
using TimeTableDLL;
using ELDANOR.Common.SMSGateway;
using ELDANOR.Common.SNS;
using UMS.Core.Api.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Repository;
using ELDANOR.Data.TranslationRepository;
using ELDANOR.Data.UnitOfWork;
using ELDANOR.Data.Utilities;
using FenvoRo.App_GlobalResources;

namespace FenvoRo
{
    public partial class SearchResultControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Assigns every culture setting and every visible text in one pass, so calling it again
        /// overwrites any caption changed since the last call.
        /// </summary>
        private void ChangeLanguage()
        {
            UserVariables uservariables = (UserVariables)Session["UserVariables"];
            // The culture is always en-US and does not depend on the user. The result goes into
            // the selectedCulture field, which is reused further down this method.
            selectedCulture = CultureInfo.CreateSpecificCulture("en-US");
            radGotoDate.Culture = selectedCulture;
            radGotoDate.Calendar.Culture = selectedCulture;
            radGotoDate.Calendar.CultureInfo = selectedCulture;
            // The Telerik picker and its calendar both look for their resource files in this
            // relative folder. The path is set on both controls, so they resolve it the same way.
            radGotoDate.LocalizationPath = "../App_GlobalResources/";
            radGotoDate.Calendar.LocalizationPath = "../App_GlobalResources/";


            // Each text is fetched by key from Global_asax.GetTranslationText. The controls get
            // plain strings, so a key that is missing or misspelled changes only what this one
            // control shows.
            NoneSelectedHeaderLbl.Text = Global_asax.GetTranslationText("nothing_selected");
            NoneSelectedTextLbl.Text = Global_asax.GetTranslationText("to_perform_the_desired_function_you_must_first_select_a_user_or_a_course");
            NoneConfirm_Close.Text = Global_asax.GetTranslationText("ok");
            IncludeFutureInCSVHeader.Text = Global_asax.GetTranslationText("save_as_csv_file");
            IncludeFutureInCSVCheckLabel.Text = Global_asax.GetTranslationText("include_future_students");
            CSVExportOK.Text = Global_asax.GetTranslationText("ok");
            CSVExportCancel.Text = Global_asax.GetTranslationText("cancel");

            ChangeOthersPasswordFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("reset_password");
            ActivateDeactivateFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("enabledisable_user");
            PrintFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("print");
            CSVButtonLbl.ToolTip = Global_asax.GetTranslationText("save_as_csv_file");
            GetSchemaFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("timetable");
            Absense_StatLbl.ToolTip = Global_asax.GetTranslationText("absence_statistics");
            Absense_RegLbl.ToolTip = Global_asax.GetTranslationText("attendance_registration");
            SMSShowNoNumbersLbl.ToolTip = Global_asax.GetTranslationText("show_missing_numbers");
            SendSMSFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("send_sms");
            CreateMassFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("create_multiple_users");
            EditMassFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("edit_multiple_users");
            DeleteMassFunctionButtonLbl.ToolTip = Global_asax.GetTranslationText("delete");
            CreateGuestuserButtonLbl.ToolTip = Global_asax.GetTranslationText("create_guest_user");
            EditGuestuserButtonLbl.ToolTip = Global_asax.GetTranslationText("edit_guest_user");
            DeleteGuestuserButtonLbl.ToolTip = Global_asax.GetTranslationText("delete_guest_user");
            CreateBlockButtonLbl.ToolTip = Global_asax.GetTranslationText("create_block");
            RemoveBlockButtonLbl.ToolTip = Global_asax.GetTranslationText("remove_block");
            ShowBlocksButtonLbl.ToolTip = Global_asax.GetTranslationText("show_blocks");
            SchemaPanelLbl.Text = Global_asax.GetTranslationText("todays_timetable");
            FutureBlockHeaderLbl.ToolTip = Global_asax.GetTranslationText("this_block_is_created_by_another_user");
            // Two translated texts are joined with an HTML "<br>" tag between them, and the result
            // is used as one tooltip string.
            FutureBlockTextLbl.ToolTip = Global_asax.GetTranslationText("nothing_selected") + "<br>" + Global_asax.GetTranslationText("do_you_wish_to_remove_it_anyway");
            btnRemoveOtherUsers.ToolTip = Global_asax.GetTranslationText("ok");
            FutureBlockCancelButton.ToolTip = Global_asax.GetTranslationText("cancel");
            lblBlockFromHeader.Text = Global_asax.GetTranslationText("blocked_from");
            lblBlockToHeader.Text = Global_asax.GetTranslationText("blocked_to");
            lblFindUserByID.ToolTip = Global_asax.GetTranslationText("find_owner");
            lblPaperCutSaveInfo.ToolTip = Global_asax.GetTranslationText("save");
            CardAdminCreateLbl.ToolTip = Global_asax.GetTranslationText("create_registration");
            WaitTextLbl.Text = Global_asax.GetTranslationText("please_wait");
            FunctionPanelHeaderLbl.Text = Global_asax.GetTranslationText("your_functions");
            AbsenceAdminHeaderLbl.Text = Global_asax.GetTranslationText("overview");
            AbsenceAdminManageExceptionsLbl.ToolTip = Global_asax.GetTranslationText("exceptions");
            AbsenceAdminManageCardsLbl.ToolTip = Global_asax.GetTranslationText("card_admin");
            lblListFunctionText.Text = Global_asax.GetTranslationText("list");

            ExcludeAdminCreateExceptionLbl.ToolTip = Global_asax.GetTranslationText("correct_create_exception");
            ExcludeAdminCreateExceptionCourseLbl.ToolTip = Global_asax.GetTranslationText("create_course_exception");
            ExcludeAdminShowExclusionLbl.ToolTip = Global_asax.GetTranslationText("show_exceptions");
            ExcludeAdminDeleteExceptionLbl.ToolTip = Global_asax.GetTranslationText("delete_exception");
            lblExcepHeader.Text = Global_asax.GetTranslationText("active_exceptions");

            TakePhotoButtonLbl.ToolTip = Global_asax.GetTranslationText("take_picture");
            TakePhotoUploadButtonLbl.ToolTip = Global_asax.GetTranslationText("upload_picture");
            TakePhotoErrorButton.Text = Global_asax.GetTranslationText("ok");

            SendMessageToGuardiansLbl.ToolTip = Global_asax.GetTranslationText("send_sms_to_guardian");

            lblAddToShoppingCart.ToolTip = Global_asax.GetTranslationText("add_to_list");
            lblShowShoppingCart.ToolTip = Global_asax.GetTranslationText("show_list");
            lblCheckShoppingCart.ToolTip = Global_asax.GetTranslationText("show_list");
            lblSaveShoppingCart.ToolTip = Global_asax.GetTranslationText("save_list");
            lblRemoveFromShoppingCart.ToolTip = Global_asax.GetTranslationText("remove_from_list");

            //CardEntry
            btnCardAdminCheckIn.Text = Global_asax.GetTranslationText("_in");
            btnCardAdminCheckOut.Text = Global_asax.GetTranslationText("_out");
            LblCardAdminConfirmHeaderText.Text = Global_asax.GetTranslationText("manual_registration");
            LblCardAdminConfirmText.Text = Global_asax.GetTranslationText("check_user_in_or_out");

            CardAdmintimeHeaderLbl.Text = Global_asax.GetTranslationText("time");
            CardAdminterminalHeaderLbl.Text = Global_asax.GetTranslationText("terminal");

            //ImageUploadScreen
            startbuttonText.InnerText = Global_asax.GetTranslationText("take_picture");
            clearPhotoText.InnerText = Global_asax.GetTranslationText("take_new_picture");
            showOverlayText.InnerText = Global_asax.GetTranslationText("show_overlay");
            closeCameraWindowText.InnerText = Global_asax.GetTranslationText("close");
            camNotFound.InnerText = Global_asax.GetTranslationText("webcam_not_found");
            btnUsePhoto.Text = Global_asax.GetTranslationText("accept_picture");
            ibtnShowFullErrorDescription.ToolTip = Global_asax.GetTranslationText("click_here_to_see_the_full_error_description");

            //TakePhotoPanel
            lblUpdatePhotoHeader.Text = Global_asax.GetTranslationText("update_your_profile_picture");
            lblUpdatePhotoHelp.Text = Global_asax.GetTranslationText("update_your_profile_picture");
            lblErrorHeadline.Text = Global_asax.GetTranslationText("no_picture");
            lblErrorDescription.Text = Global_asax.GetTranslationText("take_a_picture_before_saving");

            //AbsenceProtocol
            string take_a_picture_before_saving_lower = Global_asax.GetTranslationText("student").ToLower();
            ApproveLink.Text = Global_asax.GetTranslationText("approve");
            lblNoteVisibleInfo.InnerText = Global_asax.GetTranslationText("note_visible_info");
            // This overload takes a list of strings to place into the translated template, so the
            // same key can name the student role.
            chkNoteVisibleForStudent.Text = Global_asax.GetTranslationText("visible_for_the", new List<string> { take_a_picture_before_saving_lower });
            btnSaveNote.Text = Global_asax.GetTranslationText("save");
            btnCancelNote.Text = Global_asax.GetTranslationText("cancel");

            lblMinutesToAddHeader.Text = Global_asax.GetTranslationText("enter_the_number_of_minutes");
            lblMinutesTOAddDescription.Text = Global_asax.GetTranslationText("numbers_of_minutes_info");
            AbsenceProtocolMinutesLateSaveButton.Text = Global_asax.GetTranslationText("save");
            btnCancelMinutesOnLate.Text = Global_asax.GetTranslationText("cancel");

            lblCheckoutStudentHeader.Text = Global_asax.GetTranslationText("check_out");
            lblCheckoutStudentDescription.Text = Global_asax.GetTranslationText("check_out_the_student_early");
            AbsenceProtocolCheckoutOnStudentButton.Text = Global_asax.GetTranslationText("check_out");
            btnCheckoutCancel.Text = Global_asax.GetTranslationText("cancel");

            lblCheckinStudentHeader.Text = Global_asax.GetTranslationText("check_in");
            lblCheckinStudentDescription.Text = Global_asax.GetTranslationText("you_are_about_to_check_in_the", new List<string> { take_a_picture_before_saving_lower });
            AbsenceProtocolCheckinOnStudentButton.Text = Global_asax.GetTranslationText("check_in");
            btnCheckinCancel.Text = Global_asax.GetTranslationText("cancel");
            // These four legend labels take their names from AbsenceCodes members through
            // GetAbsenceStatusName rather than from translation keys, so they match the status
            // names used elsewhere for absence codes.
            lblLate.Text = Global_asax.GetAbsenceStatusName(ELDANOR.Common.Absence.AbsenceCodes.Late);
            lblApproved.Text = Global_asax.GetAbsenceStatusName(ELDANOR.Common.Absence.AbsenceCodes.ApprovedAbsence);
            lblNotApproved.Text = Global_asax.GetAbsenceStatusName(ELDANOR.Common.Absence.AbsenceCodes.Absence);
            lblPresent.Text = Global_asax.GetAbsenceStatusName(ELDANOR.Common.Absence.AbsenceCodes.Present);


            //SelectDatepanel
            MarkToDayLbl.Text = Global_asax.GetTranslationText("select_all");
            SelectDateLbl.Text = Global_asax.GetTranslationText("select_date");
            lblShowPictures.Text = Global_asax.GetTranslationText("show_pictures");

            //AbsenceDatePickerPanel
            JumpToDay.Text = Global_asax.GetTranslationText("go_to_today");
            ScrollPrevASPButton.ToolTip = Global_asax.GetTranslationText("go_to_the_previous_day");
            ScrollNextASPButton.ToolTip = Global_asax.GetTranslationText("go_to_the_next_day");

            // Assigns selectedCulture to the picker and calendar again, with the same values as at
            // the top of the method, before the calendar's navigation captions are set.
            radGotoDate.Culture = selectedCulture;
            radGotoDate.Calendar.Culture = selectedCulture;
            radGotoDate.Calendar.CultureInfo = selectedCulture;

            // The fast navigation popup has its own Today and Cancel captions, which are separate
            // from the picker's popup button tooltip set below.
            radGotoDate.Calendar.FastNavigationSettings.TodayButtonCaption = Global_asax.GetTranslationText("today");
            radGotoDate.Calendar.FastNavigationSettings.CancelButtonCaption = Global_asax.GetTranslationText("cancel");

            radGotoDate.DatePopupButton.ToolTip = Global_asax.GetTranslationText("open_popup");

            // Fast navigation and ordinary month navigation each have their own text and tooltip
            // properties, so next and previous are set four times each.
            radGotoDate.Calendar.FastNavigationNextText = Global_asax.GetTranslationText("next");
            radGotoDate.Calendar.FastNavigationNextToolTip = Global_asax.GetTranslationText("next");
            radGotoDate.Calendar.FastNavigationPrevText = Global_asax.GetTranslationText("previous");
            radGotoDate.Calendar.FastNavigationPrevToolTip = Global_asax.GetTranslationText("previous");

            radGotoDate.Calendar.NavigationNextText = Global_asax.GetTranslationText("next");
            radGotoDate.Calendar.NavigationNextToolTip = Global_asax.GetTranslationText("next");
            radGotoDate.Calendar.NavigationPrevText = Global_asax.GetTranslationText("previous");
            radGotoDate.Calendar.NavigationPrevToolTip = Global_asax.GetTranslationText("previous");
        }

        /// <summary>
        /// Each CommandArgument is the string form of an enum member's integer value, so whatever
        /// reads it must parse it back to int before comparing it with Function. Renumbering
        /// Function members changes every argument set here.
        /// </summary>
        private void SetButtonCommandArguments()
        {
            #region Buttons
            SMSButton.CommandArgument = ((int)Function.SMSButtonFunction).ToString();
            PrintButton.CommandArgument= ((int)Function.PrintButtonFunction).ToString();
            // DeactivateButton gets the same value again a few lines further down, so the later
            // assignment is the one that stays.
            DeactivateButton.CommandArgument = ((int)Function.DeactivateButtonFunction).ToString();
            SMSGuardianButton.CommandArgument = ((int)Function.SMS_GuardianButtonFunction).ToString();
            SMSShowNoNumbers.CommandArgument = ((int)Function.SMSShowNoNumbers).ToString();

            ChangeOthersPasswordButton.CommandArgument = ((int)Function.ChangeOthersPasswordFunction).ToString();
            CSVButton.CommandArgument = ((int)Function.CSVButtonFunction).ToString();
            // The CSV popup's OK button and its close button carry the same value as CSVButton.
            // CommandArgument alone therefore does not tell opening the export apart from
            // confirming or closing it.
            CSVExportOK.CommandArgument = ((int)Function.CSVButtonFunction).ToString();
            IncludeFutureCSVPopupCloseWindow.CommandArgument = ((int)Function.CSVButtonFunction).ToString();
            DeactivateButton.CommandArgument = ((int)Function.DeactivateButtonFunction).ToString();
            // Both timetable buttons carry GetSchemaButtonFunction, so they lead to the same
            // function.
            GetSchemaButton.CommandArgument = ((int)Function.GetSchemaButtonFunction).ToString();
            GetSchemaButton2.CommandArgument = ((int)Function.GetSchemaButtonFunction).ToString();

            EditMassButton.CommandArgument = ((int)Function.EditMassUserFunction).ToString();
            DeleteMassButton.CommandArgument = ((int)Function.DeleteMassUserFunction).ToString();
            CreateMassButton.CommandArgument = ((int)Function.CreateMassUserFunction).ToString();


            CreateGuestUserButton.CommandArgument = ((int)Function.CreateGuestUserFunction).ToString();
            EditGuestUserButton.CommandArgument = ((int)Function.EditGuestUserFunction).ToString();
            DeleteGuestUserButton.CommandArgument = ((int)Function.DeleteGuestUserFunction).ToString();

            CreateBlockButton.CommandArgument = ((int)Function.CreateBlockFunction).ToString();
            RemoveBlockButton.CommandArgument = ((int)Function.RemoveBlockFunction).ToString();
            ShowBlocksButton.CommandArgument = ((int)Function.ShowBlocksFunction).ToString();
            BlockHour.CommandArgument = ((int)Function.BlockHourFunction).ToString();

            btnPaperCutSaveInfo.CommandArgument = ((int)Function.PaperCutSaveFunction).ToString();
            btnFindByPaperCutID.CommandArgument = ((int)Function.PaperCutFindIDFunction).ToString();

            // Student and course exceptions get different Function members, so the two create
            // buttons are told apart by their argument.
            ExcludeAdminCreateExceptionButton.CommandArgument = ((int)Function.ExcludeAdminCreateExceptionFunctionStudent).ToString();

            ExcludeAdminCreateExceptionCourseButton.CommandArgument = ((int)Function.ExcludeAdminCreateExceptionFunctionCourse).ToString();

            ExcludeAdminShowExclusionButton.CommandArgument = ((int)Function.ExcludeAdminShowExceptionFunction).ToString();
            ExcludeAdminDeleteExceptionButton.CommandArgument = ((int)Function.ExcludeAdminDeleteExceptionFunction).ToString();

            CardAdminCreateButton.CommandArgument = ((int)Function.CardAdminCreateFunction).ToString();
            // Manual check-in and check-out use separate members. The confirmation panel's two
            // buttons send different arguments even though they share one dialog.
            btnCardAdminCheckIn.CommandArgument = ((int)Function.CardAdminCheckInFunction).ToString();
            btnCardAdminCheckOut.CommandArgument = ((int)Function.CardAdminCheckOutFunction).ToString();


            AbsenceAdminManageExceptionsButton.CommandArgument = ((int)Function.AbsenceAdminManageExceptionsFunction).ToString();
            AbsenceAdminManageCardsButton.CommandArgument = ((int)Function.AbsenceAdminManageCardsFunction).ToString();

            TakePhotoButton.CommandArgument = ((int)Function.TakePhotoFunction).ToString();
            TakePhotoUploadButton.CommandArgument = ((int)Function.TakePhotoUploadFunction).ToString();
            TakePhotoErrorButton.CommandArgument = ((int)Function.TakePhotoErrorFunction).ToString();
            // The card check-in and check-out buttons in the absence protocol use their own
            // members, separate from the card admin buttons above.
            AbsenceProtocolCardCheckIn.CommandArgument = ((int)Function.AbsenceProtocolCardCheckInFunction).ToString();
            AbsenceProtocolCardCheckOut.CommandArgument = ((int)Function.AbsenceProtocolCardCheckOutFunction).ToString();

            AbsenceProtocolCheckinOnStudentButton.CommandArgument = ((int)Function.AbsenceProtocolCheckinOnStudentFunction).ToString();
            AbsenceProtocolCheckoutOnStudentButton.CommandArgument = ((int)Function.AbsenceProtocolCheckoutOnStudentFunction).ToString();
            AbsenceProtocolChangeStatusButton.CommandArgument = ((int)Function.AbsenceProtocolChangeStatusFunction).ToString();
            AbsenceProtocolMinutesLateSaveButton.CommandArgument = ((int)Function.AbsenceProtocolMinutesLateSaveFunction).ToString();
            AbsenceProtocolSelectAppointmentButton.CommandArgument = ((int)Function.AbsenceProtocolSelectAppointmentFunction).ToString();
            AbsenceProtocolDeleteCardEntryButton.CommandArgument = ((int)Function.AbsenceProtocolDeleteCardEntryFunction).ToString();

            // Each shopping list action has its own member. CheckShoppingCart and ShowShoppingCart
            // have separate arguments even though their labels share the "show_list" tooltip.
            AddToShoppingCart.CommandArgument = ((int)Function.AddToShoppingCartFunction).ToString();
            CheckShoppingCart.CommandArgument = ((int)Function.CheckShoppingCartFunction).ToString();
            RemoveFromShoppingCart.CommandArgument = ((int)Function.RemoveFromShoppingCartFunction).ToString();
            ShowShoppingCart.CommandArgument = ((int)Function.ShowShoppingCartFunction).ToString();
            SaveShoppingCart.CommandArgument = ((int)Function.SaveShoppingCartFunction).ToString();
            #endregion
        }

        /// <summary>
        /// Executed when the user clicks a column header corresponding to the name of a user or a course. Sorts accordingly.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        protected void SortByLogin(object sender, EventArgs e)
        {
            // "LOGIN" is inserted as written into the sort expression, so it has to match a column
            // name in the data that dataBindGrid sorts.
            SortBy("LOGIN");
        }

        /// <summary>
        /// Handles a click on the display name header by sorting on the "DISPLAYNAME" column. Like
        /// SortByLogin, each click reverses the current direction.
        /// </summary>
        protected void SortByDisplayName(object sender, EventArgs e)
        {
            SortBy("DISPLAYNAME");
        }

        /// <summary>
        /// Each time the user clicks a column name header, this method alternates between ascending and descending sort order.
        /// </summary>
        /// <param name="ColumnName">string</param>
        public void SortBy(string ColumnName)
        {
            // Uses the table stored in the session, or a fresh one from Init_ResultView when none
            // is stored yet.
            DataTable selectedIDs = (DataTable)Session["SelectedIDs"] ?? Global_asax.Init_ResultView();
            // The table and SearchDataList go to SaveCheckboxes before the sort changes, and the
            // returned string is kept in hiddenCatIDs.
            hiddenCatIDs.Text = Global_asax.SaveCheckboxes(selectedIDs, SearchDataList, false);
            // Stores the table back in the session, so a table created on this request is the one
            // later requests read.
            Session["SelectedIDs"] = selectedIDs;
            // The direction is kept in the value of the combo box's selected item, and that value
            // is rewritten rather than a different item being selected. Only "asc" leads to
            // descending; any other value, "desc" included, leads to ascending. Example: with
            // "asc" and ColumnName "LOGIN", Sort becomes "TYPE, LOGIN desc" and the value becomes
            // "desc".
            if (cboSortType.SelectedItem.Value == "asc")
            {
                // TYPE is always the first sort key, with no direction given. Rows stay grouped by
                // type, and the clicked column orders rows only within each type.
                dataBindGrid.Sort = "TYPE, " + ColumnName + " desc";
                cboSortType.SelectedItem.Value = "desc";
            }
            else
            {
                dataBindGrid.Sort = "TYPE, " + ColumnName + " asc";
                cboSortType.SelectedItem.Value = "asc";
            }
        }

        /// <summary>
        /// Finds the function menu placeholder among the page's controls.
        /// </summary>
        protected System.Web.UI.WebControls.ContentPlaceHolder GetFunctionMenu()
        {
            // Only the page's top-level controls are scanned, and FindControl is called on each
            // one, so the first control whose FindControl returns a match wins.
            foreach (System.Web.UI.Control control in this.Page.Controls)
            {
                // A null from FindControl passes through the cast. A control named "FunctionMenu"
                // that is not a ContentPlaceHolder makes the cast throw InvalidCastException.
                System.Web.UI.WebControls.ContentPlaceHolder functionmenu = (System.Web.UI.WebControls.ContentPlaceHolder)control.FindControl("FunctionMenu");
                if (functionmenu != null)
                {
                    return functionmenu;
                }
            }
            // Returned when no top-level control yields the placeholder. GetSearchControl calls
            // FindControl on this result directly, so in that case it throws
            // NullReferenceException.
            return null;
        }

        /// <summary>
        /// Finds the search control inside the function menu.
        /// </summary>
        protected SearchControls GetSearchControl()
        {
            // Looks up "searchcontrol" inside the placeholder. A missing control comes back as
            // null, and the callers below then fail on their own FindControl call.
            SearchControls searchControl = (SearchControls)GetFunctionMenu().FindControl("searchcontrol");
            return searchControl;
        }

        /// <summary>
        /// Finds the search text box inside the search control.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox GetSearchText()
        {
            // Every call runs the whole chain again, from the page scan through FunctionMenu and
            // searchcontrol, so nothing is cached between calls.
            System.Web.UI.WebControls.TextBox searchText = (System.Web.UI.WebControls.TextBox)GetSearchControl().FindControl("SearchText");
            return searchText;
        }

        /// <summary>
        /// Finds the search type field inside the search control.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText GetSearchType()
        {
            // Finds the control with ID "Type" inside the search control. It must be an
            // HtmlInputText, or the cast throws.
            System.Web.UI.HtmlControls.HtmlInputText searchType = (System.Web.UI.HtmlControls.HtmlInputText)GetSearchControl().FindControl("Type");
            return searchType;
        }

        /// <summary>
        /// Finds the display name field inside the search control.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText GetDisplayName()
        {
            // The local is called searchType here, but the lookup is for the control with ID
            // "DisplayName".
            System.Web.UI.HtmlControls.HtmlInputText searchType = (System.Web.UI.HtmlControls.HtmlInputText)GetSearchControl().FindControl("DisplayName");
            return searchType;
        }

        /// <summary>
        /// Finds the login field inside the search control.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText GetLogin()
        {
            // Finds the control with ID "Login" in the same way, with the same null and cast
            // behavior as the other getters.
            System.Web.UI.HtmlControls.HtmlInputText searchType = (System.Web.UI.HtmlControls.HtmlInputText)GetSearchControl().FindControl("Login");
            return searchType;
        }
    }
}
