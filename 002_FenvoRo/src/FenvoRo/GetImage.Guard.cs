using System;
using System.Diagnostics;
using static FenvoRo.Global_asax;

namespace FenvoRo
{
    internal partial class ImageHandler
    {
        /// <summary>
        /// Runs the picture task on its thread-pool thread so that a request it cannot answer (an address the site did not
        /// make, a picture that cannot be read) ends with an empty answer (400) and the log entry, instead of an exception
        /// that would stop the site's process; a task that returns without answering ends the request too.
        /// </summary>
        private void StartGuardedTask(object workItemState)
        {
            try
            {
                StartAsyncTask(workItemState);
            }
            catch (Exception ex)
            {
                objEventLog?.WriteEntry("(" + userManagement.GetActualAsyncMethodName("StartAsyncTask") + ") Error in imageHandler\r\n" + ex, EventLogEntryType.Error);
                try { context.Response.StatusCode = 400; } catch (Exception) { }
            }
            if (!_completed)
            {
                _completed = true;
                callback(this);
            }
        }
    }
}
