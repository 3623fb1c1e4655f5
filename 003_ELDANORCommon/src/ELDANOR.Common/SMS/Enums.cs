using System.ComponentModel;

namespace ELDANOR.Common.SMS
{
    public enum AbsenceWarningReportEntryID
    {
        [Description("High Absence")]
        HighAbsence = 0,
        [Description("Continuous Absence")]
        ContinuousAbsence = 1
    }

    public enum EntryTypes
    {
        Custom = 0,
        Predefined = 1,
        WelcomeSms = 2,
        Alarm = 3,
        ManuelIllegal = 4,
        ManuelTooLate = 5,
        ManuelLegal = 6,
        SmsReceivedOk = 7,
        CardIllegal = 8,
        CardLegal = 9,
        CardNoCheckout = 10,
        CardTooLate = 11,
        SmsReceivedInsideIgnoreWindow = 12,
        SmsReceivedLateValidForTomorrow = 13,
        SmsReceivedLateNotValidForTomorrow = 14,
        SmsReceivedNotAllowed = 15,
        SmsReceivedNotRegisteredCorrectly = 16,
        AbsenceMonitoring = 17,
        WelcomeSmsMail = 18,
        [Description("Absence reports")]
        AbsenceReports = 19,
        // Names the SMS pages give the entries they write.
        SMS = 20,
        UserAdHoc = 21,
        Manual = 22,
        AbsenceRegistration = 23,
        // the welcome portal's SMS (the confirmation of a new number, the subscription's)
        Global = 26,
        OutGoing = 24,
        WEB = 25,
        EntryTypeSMS = SMS,
        // a new password sent to the user's own (primary) mobile number
        Send2UserPrimaryPhone = UserAdHoc,
        // an SMS the portal sends a user (a guest user's welcome and password)
        PortalSMS = WEB,
        // the SMS alert page's name for an alarm
        SMSAlert = Alarm,
        // the kiosk's name for an ordinary SMS
        Normal = Custom,
        // the my-info page's name for an ordinary SMS
        Normal_SMSEntry = Custom
    }

    public enum ModemTypes
    {
        // the modems that take 20 messages at a time (the SMS alert page sends to them in chunks of 20)
        MMITelit = 0,
        Custom = 1,
        [Description("dalleFen Modem")]
        dalleFenModem = 2,
        [Description("gatewayapi")]
        gatewayapi = 3,
        [Description("Sinch")]
        Sinch = 4
    }
}
