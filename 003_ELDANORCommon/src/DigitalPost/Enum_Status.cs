namespace ELDANOR.Common.DigitalPost
{
    /// <summary>
    /// Defines statusssss as an enum that represent the different status of a DigitalPost communication
    /// in the database. 
    /// </summary>
    public enum Status
    {
        InQueue,
        SentDigitalPost,
        FailedDigitalPost,
        SentMail,
        FailedMail,
        NotSent,
        SuccessDigitalPost,
        SentToServer
    }
}
