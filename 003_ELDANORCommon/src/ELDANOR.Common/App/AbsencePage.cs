namespace ELDANOR.Common.App
{
    /// <summary>The absence pages of the mobile app an administrator has access to (stored by number).</summary>
    public enum AbsencePage
    {
    }
}
