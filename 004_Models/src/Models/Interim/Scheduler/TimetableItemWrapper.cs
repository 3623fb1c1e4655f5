/*
 * Adapts a stored TimetableItem to the Kendo scheduler's ISchedulerEvent shape. Title,
 * description, all-day flag, start and end read and write straight through to the wrapped item, so
 * scheduler edits land on that item. Time zones live only in the wrapper, and recurrence is fixed.
 * TimetableItem must be assigned before any forwarding property is touched, or access throws
 * NullReferenceException.
 */
using Kendo.Mvc.UI;
using System;
using ELDANOR.Data.Models;

namespace GuardianMVC.Models.Scheduler
{
    public class TimetableItemWrapper : ISchedulerEvent
    {
        public string Title
        {
            get
            {
                return TimetableItem.Subject;
            }
            set
            {
                TimetableItem.Subject = value;
            }
        }

        public string Description
        {
            get
            {
                return TimetableItem.Body;
            }
            set
            {
                TimetableItem.Body = value;
            }
        }

        public bool IsAllDay
        {
            get
            {
                return TimetableItem.AllDayEvent;
            }
            set
            {
                TimetableItem.AllDayEvent = value;
            }
        }

        public DateTime Start
        {
            get
            {
                return TimetableItem.TimeTableRealStartDateTime;
            }
            set
            {
                TimetableItem.TimeTableRealStartDateTime = value;
            }
        }

        public DateTime End
        {
            get
            {
                return TimetableItem.TimeTableRealEndDateTime;
            }
            set
            {
                TimetableItem.TimeTableRealEndDateTime = value;
            }
        }

        /// <summary>
        /// Both zones default to Copenhagen and are kept only in the wrapper, never on the
        /// TimetableItem, so a changed zone is lost if only the item is kept.
        /// </summary>
        private string startTimezone = "Europe/Copenhagen";

        public string StartTimezone
        {
            get
            {
                return startTimezone;
            }
            set
            {
                startTimezone = value;
            }
        }

        private string endTimezone = "Europe/Copenhagen";

        public string EndTimezone
        {
            get
            {
                return endTimezone;
            }
            set
            {
                endTimezone = value;
            }
        }

        /// <summary>
        /// Recurrence is unsupported: reads always give an empty string and assigned values are
        /// dropped.
        /// </summary>
        public string RecurrenceRule
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        public string RecurrenceException
        {
            get
            {
                return "";
            }
            set
            {
            }
        }


        /// <summary>
        /// Read-only alias of Description, returning the same Body field.
        /// </summary>
        public string Body
        {
            get
            {
                return TimetableItem.Body;
            }
        }

        /// <summary>
        /// Every forwarding property reads and writes this item, so replacing it swaps the event's
        /// data.
        /// </summary>
        public TimetableItem TimetableItem { get; set; }
    }
}
