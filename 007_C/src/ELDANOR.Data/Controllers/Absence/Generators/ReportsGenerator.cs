namespace ELDANOR.Data.Controllers.Absence.Generators
{
    public static class ReportsGenerator
    {
        /// <summary>What a guardian's month report names about a student: the student, the referring municipality and its contact.</summary>
        public class GuardianStudentInfo
        {
            public int SLI_ID { get; set; }
            public string MunicipalCode { get; set; }
            public string StudentId { get; set; }
            public string StudentSsn { get; set; }
            public string StudentName { get; set; }
            public string CategoryCode { get; set; }
            public string ContactFullName { get; set; }
        }
    }
}
