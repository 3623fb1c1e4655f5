namespace FenvoRo.Scrive.Models
{
    /// <summary>The eID provider a Scrive transaction logs in with (the app asks for provider 0, MitID).</summary>
    public enum Provider
    {
        MitID
    }

    /// <summary>What a finished MitID transaction tells of the person: the MitID user's id.</summary>
    public class TransactionMitIdCompletionData
    {
        public System.Guid UserId { get; set; }
    }
}
