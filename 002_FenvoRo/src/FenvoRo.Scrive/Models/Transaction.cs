using System;
using System.ComponentModel;

namespace FenvoRo.Scrive.Models
{
    /// <summary>What the MitID log-in of a transaction asks the provider to do.</summary>
    public enum Action
    {
        LogOn
    }

    /// <summary>The state of a transaction of the Scrive eID hub.</summary>
    public enum Status
    {
        New,
        Started,
        Complete,
        Failed
    }

    /// <summary>Why MitID ended a transaction without a log-in.</summary>
    public enum MitIDErrorData
    {
        [Description("The MitID log-in was cancelled")]
        CpDkMitidUserError,
        [Description("The MitID log-in was not completed in time")]
        CpDkMitidTimeout,
        [Description("MitID could not complete the log-in")]
        CpDkMitidInternalError
    }

    /// <summary>A transaction of the Scrive eID hub as it reads it back: its state and what the eID provider answered.</summary>
    public class Transaction
    {
        public Guid Id { get; set; }
        public Status Status { get; set; }
        public ProviderInfo ProviderInfo { get; set; }
    }

    /// <summary>The answer of the transaction's eID provider.</summary>
    public class ProviderInfo
    {
        public DkMitID DkMitID { get; set; }
    }

    /// <summary>MitID's answer: the person's MitID user id once he has logged in, else why not.</summary>
    public class DkMitID
    {
        public Guid? userId { get; set; }
        public MitIDErrorData? errorData { get; set; }
    }
}
