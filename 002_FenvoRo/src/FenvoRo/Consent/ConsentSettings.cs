/*
 * Holds consent settings: info and alert texts, email subject and body parts, and an LCID value.
 */
namespace ConsentModel
{
    public class ConsentSettings
    {
        public string InfoText { get; set; }
        public string AlertForNoConsent { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBodyPre { get; set; }
        public string EmailBodyPost { get; set; }
        public int LCID { get; set; }

    }
}
