/*
 * View model for a delegate queue page. It carries the page title, the column headings, the move
 * button captions, the navigation link flags and the queue items to list.
 */
using System.Collections.Generic;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Plugins
{            
    public class DelegateQueueView
    {
        public string PageTitle { get; set; }
        public string PrimaryDelegateColumnTitle { get; set; }
        public string SecondaryDelegateColumnTitle { get; set; }
        public string MoveNextButtonText { get; set; }
        public string MovePreviousButtonText { get; set; }
        public bool ShowMyEvaluationsLink { get; set; }
        public bool ShowAdminHomeLink { get; set; }

        public List<DelegateQueueItem> QueueItems { get; set; }

        /// <summary>
        /// Starting QueueItems as an empty list lets callers add items without checking for null.
        /// </summary>
        public DelegateQueueView()
        {
            QueueItems = new List<DelegateQueueItem>();
        }
    }    
}
