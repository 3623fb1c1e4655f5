namespace TimeTableDLL
{
    /// <summary>The timetable reader of the students' database (its server and login).</summary>
    public class TimeTableDLL
    {
        public TimeTableDLL(string server, string databaseName, string user, string password, bool encryption, bool trustServerCertificate)
        {
            Server = server;
            DatabaseName = databaseName;
            User = user;
            Password = password;
            Encryption = encryption;
            TrustServerCertificate = trustServerCertificate;
        }

        public string Server { get; }
        public string DatabaseName { get; }
        public string User { get; }
        public string Password { get; }
        public bool Encryption { get; }
        public bool TrustServerCertificate { get; }
    }

    /// <summary>Which timetable records are read.</summary>
    public class ControlOptions
    {
        public bool Absence_Verified { get; set; }
        public bool UseAbsence_TimeTable { get; set; }
    }
}
