namespace ELDANOR.Data.Models
{
    /// <summary>A lesson a reason for absence is given for.</summary>
    public interface IEventItem
    {
        string TimetableId { get; set; }
        int AdminServerId { get; set; }
        string AbsenceReason { get; set; }
    }

    public partial class TimetableItem : IEventItem
    {
        /// <summary>The student's reason for his absence in the lesson.</summary>
        public string AbsenceReason { get; set; }
    }
}
