namespace FenvoRo
{
    /// <summary>The state of an exported file (ExportedFiles.Status): written and waiting to be fetched.</summary>
    public enum ExportedFileStatus
    {
        PENDING = 0
    }
}
