using System;

namespace ELDANOR
{
    /// <summary>An error of the UMS programs, carrying its code.</summary>
    public class UMSException : Exception
    {
        public UMSException() { }

        public UMSException(UMSExceptionCode exceptionCode) : base(exceptionCode.ToString())
        {
            ExceptionCode = exceptionCode;
        }

        public UMSException(UMSExceptionCode exceptionCode, Exception innerException) : base(exceptionCode.ToString(), innerException)
        {
            ExceptionCode = exceptionCode;
        }

        public UMSException(string message, UMSExceptionCode exceptionCode) : base(message)
        {
            ExceptionCode = exceptionCode;
        }

        public UMSException(string message, UMSExceptionCode exceptionCode, Exception innerException) : base(message, innerException)
        {
            ExceptionCode = exceptionCode;
        }

        public UMSException(string message, Exception innerException, UMSExceptionCode exceptionCode) : this(message, exceptionCode, innerException)
        {
        }
        public UMSException(string message) : base(message) { }

        public UMSExceptionCode ExceptionCode { get; set; }
    }

    public enum UMSExceptionCode
    {
        None,
        ObjectNotFound,
        XmlBadlyFormed,
        ParkingLicensePlateAlreadyExists,
        ParkingAllLicensePlatesReached,
        UserNotFound,
        UserLoginFailed,
        PasswordExpired,
        PasswordChangeRequired,
        DoLoginFail,
        // The picture (photo) and absence errors the search result's functions report
        StudentNotSelected,
        NoPictureTaken,
        InvalidImageData,
        PictureSaved,
        UnknownErrorSaving,
        CantTakePhotoOnAbsenceEntry,
        // The SMS modem/gateway
        NoSMSPhoneNumberFound,
        OptedOutOfSms,
        SMSModemTimeOutException,
        SendSMSNoResponse,
        NETSMS_ConnectionFailed,
        SMS_NumberSurveilanceViolationError,
        UMSMobilePhoneNotFound = 50,
        SMSMaxNumberPas1Hour,
        PhoneNotFound,
        MailNotFound,
        // The password errors of changing a password
        WrongOldPassword,
        WeakPassword,
        // The absence apps' API: the user may not see the student or activity asked for
        AbsClientAccessForbidden,
        // The expired-password page (ForgotPassword): policy, same password, empty field; its unknown user is the user
        // not found, and its failed write to the directory the wrong old password the directory refuses
        PasswordNotStrongEnough,
        PasswordsEqual,
        EmptyValue,
        // The modem refused a number outside the country (absence SMS)
        SMSPhoneNumberNotDanish,
        // The gateway's refusals the kiosk tells apart: no credit left, a number it cannot read
        SMS_NoMoneyLeft,
        SMS_WrongMobileFormat,
        // The app's API: no user type for the user, a token without the SLI id, the database not reached
        NoAccess,
        JWTSLIIDNotExist,
        DatabaseConnectionFailure,
        // resetting other users' passwords: a Microsoft 365 user without his object id, the SMS modem's phone book full
        ObjectIDMissing,
        ModemPhoneBookFull,
        // The SMS alert page: the modem manager has the modem disabled, the phone number integration failed
        SMSModemManagerModemDisabled,
        SMSNumberIntegrationFailed,
        // The absence administration: the user may not change the student's absence, an end before the start, an overlapping absent notice
        NotAllowedToPerfom,
        CantBeZeroOrLower,
        TaskAlreadyExists,
        // The absence statistics: another user's data asked for
        AccessDenied,
        // The app's absence: a check-in or check-out refused, a future absence not changed, a check-out without a reason,
        // the answer of an SMS action run for the app
        AbsenceCheckInError,
        AbsenceCheckOutError,
        AbsenceUpdateError,
        AbsenceInputError,
        SmsFailure,
        // The welcome portal: a private mobile or phone number the school does not allow; the SMS gateway's refusals of a
        // number (no carrier known for it, a number it may not send to); the directory's refusals of a new password
        PrivateMobileNotAllowed,
        PrivateNumberNotAllowed,
        UnknownCarrier,
        NumberNotAllowed,
        ADUserNotFound,
        ADVerifyPasswordMatch,
        ADBadCredentials,
        ADVerifyPasswordComplexity,
        // The my-info page: its phone number checks, the parking registrations, the SMS gateway's refusals
        AutoBlueOnePhoneValidationException,
        EasyTextPhoneValidationException,
        FailedToCreateLicensePlate,
        ParkingRegNumberIssue,
        parkingRegNumberNotUniqueException,
        emptyParkingListException,
        NoLicensePlateException,
        YouHaveNoRole,
        RecordNotFoundError,
        UnknownError,
        SMS_NumberDoesntExist,
        SMS_NumberIsBlockedInModem,
        // Names for the codes above, kept at the end so that each code above has a value of its own:
        // the name the password pages give the SMS error of no number for the user
        NoPhoneNumberForUser = NoSMSPhoneNumberFound,
        // the guest-user page's names: no answer back from the modem, the modem busy (try again)
        Communication_CannotGetAnswerBackFromModem = SendSMSNoResponse,
        Communication_ModemNotRespondingTryAgain = SMSModemTimeOutException,
        // Names other SMS pages use for the same codes
        SMS_ModemTimeoutError = SMSModemTimeOutException,
        // resetting other users' passwords: the policy refused the new one
        NewPasswordNotStrongEnough = PasswordNotStrongEnough,
        WriteToADException = WrongOldPassword,
        // the welcome portal's name of the directory's refusal of the old password
        ADBadPasswordError = WrongOldPassword,
        UserDoesNotExist = UserNotFound,
        // a guest user the site's database does not hold (yet)
        UMS_general_cannot_locate_user_in_database = UserNotFound,
        // the my-info page's names of the parking data layer's codes
        ParkingAlreadyCreated = ParkingLicensePlateAlreadyExists,
        YouHaveReachedMax_x_Parkinglicenses = ParkingAllLicensePlatesReached
    }
}
