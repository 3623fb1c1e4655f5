/*
 * Plain data holders: a message pairs its text with a received timestamp, and a result wraps a
 * sequence of messages.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace FenvoRo.Dallefen.Graphs.SMS
{
    public class SmsMessage
    {
        public string Message { get; set; }
        public DateTime Received { get; set; }
    }

    public class SmsTableResult
    {
        public IEnumerable<SmsMessage> Messages { get; set; }
    }
}
