// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// the scheduler. It renders the appointments of its selected day, week or month as a table,
// one column per day, moves between periods through post backs (NavigationComplete) and
// offers each appointment's context menu as links that raise AppointmentContextMenuItemClicking.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Only three views exist here; the library also offers others, such as a timeline view.
    /// </summary>
    public enum SchedulerViewType { DayView, WeekView, MonthView }

    public enum OverflowBehavior { Auto, Scroll, Expand }

    public class Appointment
    {
        public Appointment() => Attributes = new AttributeCollection(new StateBag(true));

        public object ID { get; set; }

        public string Subject { get; set; } = "";

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public string ToolTip { get; set; }

        /// <summary>The ID of the scheduler context menu offered for this appointment.</summary>
        public string ContextMenuID { get; set; }

        public AttributeCollection Attributes { get; }

        internal object Save()
        {
            var attributes = new List<string>();
            foreach (string key in Attributes.Keys) { attributes.Add(key); attributes.Add(Attributes[key]); }
            return new object[] { Convert.ToString(ID), Subject, Start, End, ToolTip, ContextMenuID, attributes.ToArray() };
        }

        internal static Appointment Load(object state)
        {
            var values = (object[])state;
            var appointment = new Appointment
            {
                ID = values[0], Subject = (string)values[1], Start = (DateTime)values[2], End = (DateTime)values[3],
                ToolTip = (string)values[4], ContextMenuID = (string)values[5]
            };
            var attributes = (string[])values[6];
            for (int i = 0; i < attributes.Length; i += 2) appointment.Attributes[attributes[i]] = attributes[i + 1];
            return appointment;
        }
    }

    public class SchedulerEventArgs : EventArgs
    {
        public SchedulerEventArgs(Appointment appointment) => Appointment = appointment;

        public Appointment Appointment { get; }
    }

    public class AppointmentContextMenuItemClickingEventArgs : EventArgs
    {
        public AppointmentContextMenuItemClickingEventArgs(Appointment appointment, RadMenuItem menuItem)
        {
            Appointment = appointment;
            MenuItem = menuItem;
        }

        public Appointment Appointment { get; }

        public RadMenuItem MenuItem { get; }
    }

    public delegate void SchedulerEventHandler(object sender, SchedulerEventArgs e);

    public delegate void AppointmentContextMenuItemClickingEventHandler(object sender, AppointmentContextMenuItemClickingEventArgs e);

    public class RadSchedulerContextMenu : RadContextMenu { }

    public class MonthViewSettings
    {
        public int VisibleAppointmentsPerDay { get; set; } = 2;
    }

    [ParseChildren(true), PersistChildren(false)]
    public class RadScheduler : WebControl, INamingContainer, IPostBackEventHandler
    {
        public RadScheduler() : base(HtmlTextWriterTag.Div) { }

        public SchedulerViewType SelectedView
        {
            get => (SchedulerViewType)(ViewState[nameof(SelectedView)] ?? SchedulerViewType.DayView);
            set => ViewState[nameof(SelectedView)] = value;
        }

        public DateTime SelectedDate
        {
            get => (DateTime)(ViewState[nameof(SelectedDate)] ?? DateTime.Today);
            set => ViewState[nameof(SelectedDate)] = value.Date;
        }

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        public DayOfWeek FirstDayOfWeek { get; set; } = DayOfWeek.Monday;

        public DayOfWeek LastDayOfWeek { get; set; } = DayOfWeek.Sunday;

        public string HoursPanelTimeFormat { get; set; } = "HH:mm";

        public OverflowBehavior OverflowBehavior { get; set; }

        public string LocalizationPath { get; set; }

        public Unit RowHeight { get; set; }

        /// <summary>
        /// AllowInsert, AllowEdit and AllowDelete, like Skin, RenderMode, OverflowBehavior and
        /// LocalizationPath, are only stored in this stub; the library uses them for its editing
        /// forms, looks and texts.
        /// </summary>
        public bool AllowInsert { get; set; } = true;

        public bool AllowEdit { get; set; } = true;

        public bool AllowDelete { get; set; } = true;

        public RenderMode RenderMode { get; set; }

        public string Skin { get; set; }

        public MonthViewSettings MonthView { get; } = new MonthViewSettings();

        public List<Appointment> Appointments { get; } = new List<Appointment>();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<RadSchedulerContextMenu> AppointmentContextMenus { get; } = new List<RadSchedulerContextMenu>();

        public event SchedulerEventHandler AppointmentDataBound;

        public event AppointmentContextMenuItemClickingEventHandler AppointmentContextMenuItemClicking;

        public event EventHandler NavigationComplete;

        /// <summary>
        /// This stub only adds the appointment to the list; the library's InsertAppointment also
        /// raises its insert event and passes the appointment on to the data source.
        /// </summary>
        public void InsertAppointment(Appointment appointment) => Appointments.Add(appointment);

        protected override void CreateChildControls()
        {
            foreach (var menu in AppointmentContextMenus) Controls.Add(menu);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            foreach (var appointment in Appointments) AppointmentDataBound?.Invoke(this, new SchedulerEventArgs(appointment));
        }

        protected override object SaveViewState() =>
            new object[] { base.SaveViewState(), Appointments.Select(a => a.Save()).ToArray() };

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            Appointments.Clear();
            Appointments.AddRange(((object[])state[1]).Select(Appointment.Load));
        }

        /// <summary>The first and last day the selected view shows.</summary>
        private (DateTime, DateTime) Period()
        {
            var date = SelectedDate;
            switch (SelectedView)
            {
                case SchedulerViewType.DayView:
                    return (date, date);
                case SchedulerViewType.WeekView:
                    var first = date.AddDays(-(((int)date.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
                    return (first, first.AddDays(((int)LastDayOfWeek - (int)FirstDayOfWeek + 7) % 7));
                default:
                    // The month runs from its first to its last day, so month rows start on the
                    // 1st whatever FirstDayOfWeek says; the library's month view shows whole
                    // weeks, with days of the months before and after.
                    var month = new DateTime(date.Year, date.Month, 1);
                    return (month, month.AddMonths(1).AddDays(-1));
            }
        }

        private RadSchedulerContextMenu MenuOf(Appointment appointment) =>
            string.IsNullOrEmpty(appointment.ContextMenuID) ? AppointmentContextMenus.FirstOrDefault()
                : AppointmentContextMenus.FirstOrDefault(m => m.ID == appointment.ContextMenuID)
                  ?? NamingContainer.FindControl(appointment.ContextMenuID) as RadSchedulerContextMenu;

        /// <summary>"Move$n" moves n periods, "View$name" changes the view, "Menu$a$i" clicks item i of appointment a's menu.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            var parts = eventArgument.Split('$');
            switch (parts[0])
            {
                case "Move":
                    int steps = int.Parse(parts[1], CultureInfo.InvariantCulture);
                    SelectedDate = SelectedView == SchedulerViewType.DayView ? SelectedDate.AddDays(steps)
                        : SelectedView == SchedulerViewType.WeekView ? SelectedDate.AddDays(7 * steps) : SelectedDate.AddMonths(steps);
                    NavigationComplete?.Invoke(this, EventArgs.Empty);
                    break;
                case "View":
                    SelectedView = (SchedulerViewType)Enum.Parse(typeof(SchedulerViewType), parts[1]);
                    NavigationComplete?.Invoke(this, EventArgs.Empty);
                    break;
                case "Menu":
                    int a = int.Parse(parts[1], CultureInfo.InvariantCulture), i = int.Parse(parts[2], CultureInfo.InvariantCulture);
                    var appointment = a < Appointments.Count ? Appointments[a] : null;
                    var items = appointment == null ? null : MenuOf(appointment)?.GetAllItems();
                    if (items != null && i < items.Count)
                        AppointmentContextMenuItemClicking?.Invoke(this, new AppointmentContextMenuItemClickingEventArgs(appointment, items[i]));
                    break;
            }
        }

        /// <summary>
        /// Day and week views get one cell per day, with no hours; the library draws a grid of time
        /// slots.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            Link(writer, "Move$-1", "\u2039");
            foreach (SchedulerViewType view in Enum.GetValues(typeof(SchedulerViewType))) Link(writer, "View$" + view, view.ToString());
            Link(writer, "Move$1", "\u203a");

            var (first, last) = Period();
            var days = Enumerable.Range(0, (last - first).Days + 1).Select(d => first.AddDays(d)).ToList();
            int perRow = SelectedView == SchedulerViewType.MonthView ? 7 : days.Count;
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            for (int row = 0; row < days.Count; row += perRow)
            {
                var week = days.Skip(row).Take(perRow).ToList();
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (var day in week)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Th);
                    writer.WriteEncodedText(day.ToString("ddd d. MMM", Culture));
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (var day in week)
                {
                    if (!RowHeight.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Height, RowHeight.ToString());
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    var shown = Appointments.Where(x => x.Start.Date <= day && (x.End > day || x.Start.Date == day)).OrderBy(x => x.Start);
                    // Appointments beyond the limit of a month day are dropped without a trace;
                    // the library shows a link to the rest.
                    if (SelectedView == SchedulerViewType.MonthView) shown = shown.Take(MonthView.VisibleAppointmentsPerDay).OrderBy(x => x.Start);
                    foreach (var appointment in shown) RenderAppointment(writer, appointment);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        private void RenderAppointment(HtmlTextWriter writer, Appointment appointment)
        {
            if (!string.IsNullOrEmpty(appointment.ToolTip)) writer.AddAttribute(HtmlTextWriterAttribute.Title, appointment.ToolTip);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.WriteEncodedText(appointment.Start.ToString(HoursPanelTimeFormat, Culture) + "-" +
                                    appointment.End.ToString(HoursPanelTimeFormat, Culture) + " " + appointment.Subject);
            var items = MenuOf(appointment)?.GetAllItems() ?? new List<RadMenuItem>();
            int index = Appointments.IndexOf(appointment);
            for (int i = 0; i < items.Count; i++)
                if (!items[i].IsSeparator) Link(writer, "Menu$" + index + "$" + i, items[i].Text);
            writer.RenderEndTag();
        }

        private void Link(HtmlTextWriter writer, string argument, string text)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, argument));
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
        }
    }
}
