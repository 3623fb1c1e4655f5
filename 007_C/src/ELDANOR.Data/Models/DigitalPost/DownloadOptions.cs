namespace ELDANOR.Data.Models.DigitalPost
{
    /// <summary>What a web site lets its users download of the digital post it sent.</summary>
    public enum DownloadOptions
    {
        None,
        Memo,
        MemoAndAttachments
    }
}
