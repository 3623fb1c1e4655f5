/*
 * Names of the absence administration texts. The apps look them up by number, and these enum
 * members have no explicit values, so the numbers are their positions: AbsentNoticesConfirmDelete
 * is 0 and ReferralCategoryFilter is 38. Adding, removing or reordering a member shifts the number
 * of every member after it.
 */
namespace FenvoRo.Areas.AbsenceAdmin.Providers
{
    /// <summary>The texts of the absence administration's pages (absent notices, absence SMS, reasons), each read in the
    /// user's language by AbsenceAdminProvider.SetLanguage; the absence apps ask for them by number (ControllerExtensions.SetLanguage).</summary>
    public enum ObjectController
    {
        /// <summary>
        /// Position 0. Its number stays the same only as long as no member is put above it.
        /// </summary>
        AbsentNoticesConfirmDelete,
        AbsentNoticesCreate,
        AbsentNoticesDateEnd,
        AbsentNoticesDateStart,
        AbsentNoticesFrom,
        AbsentNoticesGridAbsenceNoticesTitle,
        AbsentNoticesGridAbsenceReasonsTitle,
        AbsentNoticesGridAbsenceSMSTitle,
        AbsentNoticesGridAdminAbsentNoticeAbsenceStatusName,
        AbsentNoticesGridAdminAbsentNoticeCreate,
        AbsentNoticesGridAdminAbsentNoticeDelete,
        AbsentNoticesGridAdminAbsentNoticeEdit,
        AbsentNoticesGridAdminAbsentNoticeEndDate,
        AbsentNoticesGridAdminAbsentNoticeMessage,
        AbsentNoticesGridAdminAbsentNoticeStartDate,
        AbsentNoticesGridFullName,
        AbsentNoticesGridReasonReason,
        AbsentNoticesGridReasonWhenCreated,
        AbsentNoticesGridSLI_ID,
        AbsentNoticesGridSMSMessage,
        AbsentNoticesGridSMSReceivetimestamp,
        AbsentNoticesGridSMSValidtimestamp,
        AbsentNoticesGridUserName,
        AbsentNoticesInvalidDates,
        AbsentNoticesMessage,
        AbsentNoticesMessagePlaceHolder,
        AbsentNoticesNoAbsenceStatus,
        AbsentNoticesNoStudentSelectedError,
        AbsentNoticesOverLapping,
        AbsentNoticesOverwriteAbsenceReason,
        AbsentNoticesOverwriteAbsenceRegistration,
        AbsentNoticesOverwriteManualAbsence,
        AbsentNoticesSaveButton,
        AbsentNoticesSearch,
        AbsentNoticesSearchPlaceHolder,
        AbsentNoticesStatus,
        AbsentNoticesTitle,
        AbsentNoticesTo,
        /// <summary>
        /// The last member, number 38. A new text added after it leaves the numbers of all existing
        /// texts unchanged.
        /// </summary>
        ReferralCategoryFilter
    }
}
