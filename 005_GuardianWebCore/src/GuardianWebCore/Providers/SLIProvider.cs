namespace GuardianWebCore.Providers
{
    /// <summary>Named by the reports page's imports; the guardian site reads the students through <see cref="StudentsProvider"/>.</summary>
    public static class SLIProvider
    {
    }
}
