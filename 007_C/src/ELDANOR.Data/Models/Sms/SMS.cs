using System;
using System.Xml.Serialization;

namespace ELDANOR.Data.Models.Sms
{
    /// <summary>
    /// An SMS as the dalleFen modem posts it to the site's callbacks (XML): an incoming message (from, message, received),
    /// or the status of a message the site sent (id, status, sent; status 0 is sent).
    /// </summary>
    [XmlRoot("SMS")]
    public class SMS
    {
        public string id { get; set; } = "";
        public string from { get; set; } = "";
        public string message { get; set; } = "";
        public DateTime? received { get; set; }
        public DateTime? sent { get; set; }
        public int status { get; set; }
    }
}
