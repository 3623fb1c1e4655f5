using System;

namespace ELDANOR.Common.SMS
{
    /// <summary>
    /// One SMS as the site hands it to the SMS modem/gateway and writes it to the SMS log (table SMSLog):
    /// recipient, sender, text, the modem it goes through, and the id and status the gateway gives back.
    /// </summary>
    public class SMS
    {
        public string SMS_ID { get; set; } = "";
        public string SendToPhone { get; set; } = "";
        public string SendToUserName { get; set; } = "";
        public string SendToDomain { get; set; } = "";
        public string SendFromUserName { get; set; } = "";
        public string SendFromDomain { get; set; } = "";
        public string Message { get; set; } = "";
        public ModemTypes ModemType { get; set; }
        public DateTime WhenSubmitted { get; set; } = DateTime.Now;
        public DateTime? WhenSent { get; set; }
        public bool AllowAnswerBack { get; set; }
        public bool Confidential { get; set; }
        public EntryTypes EntryType { get; set; }
        public int? UMSWebGeneralSettings_ID { get; set; }
        public SMSStatus Status { get; set; } = SMSStatus.NotSend;
    }

    /// <summary>
    /// The status of an SMS in the SMS log. The log page reads the numbers: -1 not handed to the gateway, 0 and 1 sent,
    /// 2 sending in progress, 3 being sent, 4 and 101 not sent, 5 no status found, 100 not sent (sent as e-mail);
    /// the modem's status callback hands back these numbers too. Several names of the code's versions share a number.
    /// </summary>
    public enum SMSStatus
    {
        NotSend = -1,
        NotSendable = -1,
        Success = 0,
        Delivered = 0,
        Sent = 1,
        SENT = 1,
        Sent2SMSFunctions = 1,
        // the password pages' names: sent, refused by a full modem, failed inside the site
        SMSSent = Sent,
        FailedModemFull = MODEMERROR,
        FailedInternalError = ERROR,
        // the guest-user page's name for no answer from the modem in time
        Timeout = TIMEOUT,
        SMSActionStatusDelete = 1,
        Pending = 2,
        BeingSent = 3,
        ERROR = 4,
        SendError = 4,
        UnknownError = 4,
        UnspecifiedFailure = 4,
        MODEMERROR = 4,
        SMSActionStatusFailed = 4,
        SMSActionStatusError = 4,
        NoStatus = 5,
        NoSIMCard = 5,
        TIMEOUT = 5,
        SentAsEmail = 100,
        OPTEDOUT = 101,
        MaxNumberPer = 101,
        // Names the kiosk gives the same statuses
        HasBeenSend = Sent,
        // Names the SMS alert page gives them: handed to the gateway, the number integration not reached
        OK = Sent,
        NoConnection = ERROR,
        Error = ERROR,
        // Names the welcome portal gives them: not sent, a number the gateway refuses
        Failed = ERROR,
        BlackListed = OPTEDOUT,
        // the my-info page's names: handed to the gateway, refused by it, not handed on at all
        SentToSMSGateway = Sent,
        FailedToSendSMS = ERROR,
        NotSubmittedToDatabase = NotSend
    }
}
