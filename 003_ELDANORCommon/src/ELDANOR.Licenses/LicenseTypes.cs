namespace ELDANOR.Licenses
{
    /// <summary>
    /// The modules a licence key can hold; the number is the one written in the key.
    /// </summary>
    public enum LicenseTypes
    {
        STUDENT,
        UMSAcademic,
        AbsenceModule,
        AbsenceModuleExtendedVersion,
        SMS_ALERTS,
        Grades,
        WebAccessGrades,
        App,
        AccessToAppTimetable,
        PublishToAppAbsence,
        PublishToMunicipalityAppMonitoringAccess,
        ModuleHomework,
        PrivateMessage,
        NEW_API_AND_API_KEYS,
        CityParking,
        ParkZone,
        MIRETIA,
        QPark
    }
}
