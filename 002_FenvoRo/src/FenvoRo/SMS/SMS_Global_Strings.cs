/*
 * Holds English default texts for SMS replies and related emails as writable public fields, next
 * to a LanguageID field that no code here reads. Several texts embed angle-bracket tokens such as
 * <Username>, <Password>, <Domain>, <Link>, <Keywords> or <School displayname>. This class does no
 * substitution, so the tokens stay literal until other code replaces them.
 */
using System.Linq;
using System.Web;
using ELDANOR.Common;

namespace FenvoRo
{
    public class SMS_Global_Strings
    {
        #region SMS messages and strings
        public LanguageTypes LanguageID;
        public string NoNumberRegistered = "Your phonenumber has not been registered.";
        public string CouldNotResetPassword = "Your password could not be reset. Contact IT.";
        public string NoTimeTableRegistered = "There are no timetable registered.";
        public string NoMoreClassesToday = "You have no more classes today.";
        public string NoGrades = "You have no grades.";
        /// <summary>
        /// Lines are split with \r\n, so the username and password show on separate lines.
        /// </summary>
        public string NewPasswordSMS = "Username: <Username>\r\nPassword: <Password>";
        public string NewPasswordSelf = "You have changed your password using UMS web.\r\nYour new password is: <Password>";
        public string GuestUserPassword  = "Your account is now created.\r\nUsername: <Username>\r\nPassword: <Password>\r\nDomain: <Domain>\r\nRegards <School displayname>";
        public string NewPasswordOthers = "Your password is now reset.\r\nUsername: <Username>\r\nPassword: <Password>\r\nRegards <School displayname>";
        public string NewPasswordKiosk = "Your password is now reset.\r\nUsername: <Username>\r\nPassword: <Password>\r\nRegards <School displayname>";
        /// <summary>
        /// Unlike the other texts, this one ends in a trailing space rather than a token.
        /// </summary>
        public string RemoveSubScription = "You no longer subscripe to SMS services from ";
        public string AddSubscription = "You are now signed up for the following SMS services:\r\n<General News>\r\n<Timetable>\r\n<Timetable changes>\r\n<New grades>";
        public string NoNumberRegisteredEmailFooter = "You have not yet registered your mobile number, please do so.";
        public string UnknownSMSKeyWord = "Unknown SMS keyword.\r\nAvailable keywords:\r\n<Keywords>";
        public string SMSNoNumberEmailSubject = "SMS from <School displayname>";
        public string TimeTableChanges = "There have been changes to your schedule.";
        public string UserNameSMS = "Your username: <Username>";
        /// <summary>
        /// Holds a bare keyword rather than a full message.
        /// </summary>
        public string ResetPasswordKeyword = "Password";
        public string ResetPasswordLinkSMS = "Open this link to get a new password for <Username>:\r\n<Link>";
        #endregion
    }
}
