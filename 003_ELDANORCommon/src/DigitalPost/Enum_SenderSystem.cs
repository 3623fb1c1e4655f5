namespace ELDANOR.Common.DigitalPost
{
    /// <summary>
    /// Enums out the senders available. 
    /// The enum value has be mapped to the IDb in the database, but it cannot be a true
    /// Id since the id's changes
    /// </summary>
    public enum SenderSystem
    {
        /// <summary>
        /// App name: Velkomst
        /// </summary>
        Welcome,

        /// <summary>
        /// App name: Manuel afsendelse
        /// </summary>
        Manual,

        /// <summary>
        /// The UMS site's merge letters
        /// </summary>
        UMS2Academic
    }
}
