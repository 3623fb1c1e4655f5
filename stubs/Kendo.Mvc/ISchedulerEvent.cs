// Stands in for Kendo.Mvc (Telerik UI for ASP.NET MVC): the event a scheduler shows, as
// GuardianMVC's TimetableItemWrapper implements it.
using System;

namespace Kendo.Mvc.UI
{
    public interface ISchedulerEvent
    {
        string Title { get; set; }
        string Description { get; set; }
        bool IsAllDay { get; set; }
        DateTime Start { get; set; }
        DateTime End { get; set; }
        string StartTimezone { get; set; }
        string EndTimezone { get; set; }
        string RecurrenceRule { get; set; }
        string RecurrenceException { get; set; }
    }
}
