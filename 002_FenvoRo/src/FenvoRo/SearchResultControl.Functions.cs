/*
 * Stores the search grid's binding state in the session once the clicked functions have run, and
 * links each function button of the result page to its PageFunctions value. Page_PreRender, as a
 * PreRender handler, runs after the post-back's click events, so whatever PageFunction_Click or
 * OKWarning_Click changed in the grid is what gets saved.
 */
namespace FenvoRo
{
    public partial class SearchResultControl
    {
        // After the functions a click ran: the search state they changed stays the page's for the next post-back.
        private void Page_PreRender(object sender, System.EventArgs e)
        {
            // Nothing is stored when no grid is bound, and the session keeps whatever an earlier
            // request put there. The key carries the page id as a number, so each page has its own
            // slot: a PageID of 3 is saved under "dataBindGrid3", and two search pages in one
            // session don't overwrite each other's grid.
            if (dataBindGrid != null)
                Session["dataBindGrid" + (int)dataBindGrid.PageID] = dataBindGrid;
        }

        // The function buttons' command arguments: the button names of the function panel for the functions
        // (PageFunctions) that PageFunction_Click and OKWarning_Click carry out.
        protected enum Function
        {
            /// <summary>
            /// Each member takes its number from PageFunctions, so casting a Function to
            /// PageFunctions, or back, keeps the same function even where the names differ, as with
            /// SMS_GuardianButtonFunction and SMSGuardian.
            /// </summary>
            SMSButtonFunction = PageFunctions.SMS,
            SMSShowNoNumbers = PageFunctions.SMSShowNoNumbers,
            SMS_GuardianButtonFunction = PageFunctions.SMSGuardian,
            DeactivateButtonFunction = PageFunctions.ActivateDeactivate,
            PrintButtonFunction = PageFunctions.Print,
            CSVButtonFunction = PageFunctions.CSV,
            /// <summary>
            /// Here the member's name and its PageFunctions name differ (Timetable), and only the
            /// shared number links them.
            /// </summary>
            GetSchemaButtonFunction = PageFunctions.Timetable,
            CreateMassUserFunction = PageFunctions.Multi,
            DeleteMassUserFunction = PageFunctions.MultiDelete,
            EditMassUserFunction = PageFunctions.MultiEdit,
            CreateGuestUserFunction = PageFunctions.Guest,
            DeleteGuestUserFunction = PageFunctions.GuestDelete,
            EditGuestUserFunction = PageFunctions.GuestEdit,
            CreateBlockFunction = PageFunctions.Block,
            RemoveBlockFunction = PageFunctions.RemoveBlock,
            BlockHourFunction = PageFunctions.BlockHour,
            ShowBlocksFunction = PageFunctions.ShowBlocks,
            ChangeOthersPasswordFunction = PageFunctions.COP,
            PaperCutFindIDFunction = PageFunctions.PaperCut,
            PaperCutSaveFunction = PageFunctions.PaperCutSaveInfo,
            /// <summary>
            /// Two exclusion-exception creations, one named for a student and one for a course,
            /// told apart only by their PageFunctions values.
            /// </summary>
            ExcludeAdminCreateExceptionFunctionStudent = PageFunctions.ExcludeAdminCreate,
            ExcludeAdminCreateExceptionFunctionCourse = PageFunctions.ExcludeAdminCreateCourse,
            ExcludeAdminDeleteExceptionFunction = PageFunctions.ExcludeAdminDelete,
            ExcludeAdminShowExceptionFunction = PageFunctions.ExcludeAdminShowExclusions,
            CardAdminCreateFunction = PageFunctions.CardAdminCreate,
            CardAdminCheckInFunction = PageFunctions.CardAdminCheckIn,
            CardAdminCheckOutFunction = PageFunctions.CardAdminCheckOut,
            AbsenceAdminManageExceptionsFunction = PageFunctions.AbsenceAdminManageExceptionsButton,
            AbsenceAdminManageCardsFunction = PageFunctions.AbsenceAdminManageCardsButton,
            TakePhotoFunction = PageFunctions.TakePhotoButton,
            TakePhotoUploadFunction = PageFunctions.TakePhotoUploadButton,
            TakePhotoErrorFunction = PageFunctions.TakePhotoErrorButton,
            AbsenceProtocolChangeStatusFunction = PageFunctions.AbsenceProtocolChangeStatusButton,
            AbsenceProtocolSelectAppointmentFunction = PageFunctions.AbsenceProtocolSelectAppointmentButton,
            AbsenceProtocolMinutesLateSaveFunction = PageFunctions.AbsenceProtocolMinutesLateSaveButton,
            AbsenceProtocolCheckoutOnStudentFunction = PageFunctions.AbsenceProtocolCheckoutOnStudentButton,
            AbsenceProtocolCheckinOnStudentFunction = PageFunctions.AbsenceProtocolCheckinOnStudentButton,
            AbsenceProtocolCardCheckInFunction = PageFunctions.AbsenceProtocolCardCheckIn,
            AbsenceProtocolCardCheckOutFunction = PageFunctions.AbsenceProtocolCardCheckOut,
            AbsenceProtocolDeleteCardEntryFunction = PageFunctions.AbsenceProtocolDeleteCardEntry,
            AddToShoppingCartFunction = PageFunctions.AddToShoppingCart,
            CheckShoppingCartFunction = PageFunctions.CheckShoppingCart,
            RemoveFromShoppingCartFunction = PageFunctions.RemoveFromShoppingCart,
            ShowShoppingCartFunction = PageFunctions.ShowShoppingCart,
            /// <summary>
            /// A new button function needs a member here whose value is its PageFunctions entry,
            /// keeping the two enums matched number for number.
            /// </summary>
            SaveShoppingCartFunction = PageFunctions.SaveShoppingCart
        }
    }
}
