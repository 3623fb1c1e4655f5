namespace ELDANOR.Common.Impersonation
{
    public enum LogonProvider
    {
        Default = 0,
        WinNT35 = 1,
        WinNT40 = 2,
        WinNT50 = 3
    }

    public enum LogonType
    {
        Interactive = 2,
        Network = 3,
        Batch = 4,
        Service = 5,
        Unlock = 7,
        NetworkClearText = 8,
        NewCredentials = 9,
        // The name the selfie approval page uses: new credentials for the network only
        NewCredentialsNetOnly = NewCredentials,
        // The name the my-info page uses
        LOGON32_LOGON_NEW_CREDENTIALS = NewCredentials
    }
}
