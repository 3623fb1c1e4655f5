/*
 * Describes one Digital Post letter as it is sent and logged: the recipient by SLI_ID and CPR, the
 * label and body, the sender system and optional sending user, the settings row used, and the
 * sending status with its messages and timestamps.
 */
using System;
using ELDANOR.Common.DigitalPost;

namespace ELDANOR.Data.Models.DigitalPost
{
    /// <summary>A letter sent to a citizen's Digital Post, as it is sent and logged (a row of DigitalPostLog).</summary>
    public class Memo
    {
        public int ID { get; set; }
        public int SLI_ID { get; set; }
        public string CPR { get; set; }
        public string Label { get; set; }
        public string Message { get; set; }
        public bool Confidential { get; set; }
        public SenderSystem SenderSystem { get; set; }
        /// <summary>
        /// This is nullable, so a letter can be recorded with no sending user.
        /// </summary>
        public int? SenderSLI_ID { get; set; }
        public int DigitalPostSettings_ID { get; set; }
        public Status Status { get; set; }
        public string StatusMessage { get; set; }
        public string DigitalPostStatusMessage { get; set; }
        public string SendToMail { get; set; }
        public DateTimeOffset WhenSubmitted { get; set; }
        /// <summary>
        /// WhenSubmitted is required, while these two and UUID may be null. DateTimeOffset keeps
        /// each value's offset from UTC.
        /// </summary>
        public DateTimeOffset? WhenSent { get; set; }
        public DateTimeOffset? SendStartTime { get; set; }
        public Guid? UUID { get; set; }
    }
}
