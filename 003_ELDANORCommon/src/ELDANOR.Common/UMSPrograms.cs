namespace ELDANOR.Common
{
    /// <summary>The UMS programs a user logs in to.</summary>
    public enum UMSPrograms
    {
        Login,
        UMSWebCore,
        Itslearning,
        oauth,
        LoginPage,
        Absence_Stat,
        // the absence web app (its JSON service)
        Absence
    }
}
