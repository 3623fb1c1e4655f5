using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace FenvoRo
{
    public static class Impersonation
    {
        /// <summary>The logon types of Windows' LogonUser.</summary>
        public enum LogonType
        {
            Interactive = 2,
            Network = 3,
            Batch = 4,
            Service = 5,
            NetworkCleartext = 8,
            NewCredentialsSameToken = 9
        }
    }
}

namespace UserManagement
{
    using FenvoRo;

    /// <summary>
    /// Runs the rest of the request as a domain service account (to reach its file shares): on Windows the account is
    /// logged on and impersonated; elsewhere there is no Windows logon and files are reached as the site's own user.
    /// </summary>
    public class ImpersonateUser : IDisposable
    {
        private readonly WindowsImpersonationContext context;
        private readonly WindowsIdentity identity;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        public ImpersonateUser(string userName, string password, string domain, Impersonation.LogonType logonType)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || string.IsNullOrEmpty(userName))
                return;
            // LOGON32_PROVIDER_WINNT50 (3) is the provider that supports NewCredentials
            if (!LogonUser(userName, domain, password, (int)logonType, 3, out IntPtr token))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                identity = new WindowsIdentity(token);
                context = identity.Impersonate();
            }
            finally
            {
                CloseHandle(token);
            }
        }

        public ImpersonateUser(string userName, string password, string domain, ELDANOR.Common.Impersonation.LogonType logonType)
            : this(userName, password, domain, (Impersonation.LogonType)(int)logonType)
        {
        }

        public void Dispose()
        {
            context?.Undo();
            identity?.Dispose();
        }
    }
}
