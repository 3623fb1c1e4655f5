namespace ELDANOR.Data.Models.App.CheckInOut
{
    /// <summary>A check-out from the app: the absence reason for the lessons left of the day.</summary>
    public class CheckOutRequest
    {
        public string AbsenceMessage { get; set; }
    }
}
