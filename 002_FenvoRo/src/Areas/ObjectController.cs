namespace FenvoRo.Areas
{
    /// <summary>The texts of the absence warning log's pages, each read in the user's language by its provider's SetLanguage
    /// (the absence administration's own texts are AbsenceAdmin.Providers.ObjectController).</summary>
    public enum ObjectController
    {
        PageTitle,
        ColStudent,
        ColUserName,
        ColSentDate,
        ColWarningType,
        FilterFrom,
        FilterTo,
        FilterInstitution,
        FilterReferralCategory,
        FilterButton,
        FilterNoneSelected
    }
}
