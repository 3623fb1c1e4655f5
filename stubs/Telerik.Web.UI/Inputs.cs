// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// date, time and number inputs, the calendar, text box and button. The pickers render
// HTML date and time inputs and read the value the browser posts back.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI.Calendar;

namespace Telerik.Web.UI
{
    public class SelectedDateChangedEventArgs : EventArgs
    {
        public SelectedDateChangedEventArgs(DateTime? oldDate, DateTime? newDate)
        {
            OldDate = oldDate;
            NewDate = newDate;
        }

        public DateTime? OldDate { get; }

        public DateTime? NewDate { get; }
    }

    public delegate void SelectedDateChangedEventHandler(object sender, SelectedDateChangedEventArgs e);

    /// <summary>The text part of a date picker.</summary>
    public class DateInput
    {
        private readonly RadDatePicker owner;

        internal DateInput(RadDatePicker owner) => this.owner = owner;

        public string DisplayText => owner.SelectedDate?.ToString("d", owner.Culture) ?? "";
    }

    /// <summary>A date input whose value must lie between MinDate and MaxDate.</summary>
    public class RadDatePicker : WebControl, IPostBackDataHandler
    {
        private DateTime? oldDate;

        public RadDatePicker() : base(HtmlTextWriterTag.Input) => DateInput = new DateInput(this);

        public DateInput DateInput { get; }

        /// <summary>The month calendar of the picker, with the settings the page gives it.</summary>
        public RadCalendar Calendar { get; } = new RadCalendar();

        /// <summary>The button that opens the calendar; its tool tip is the input's title.</summary>
        public HyperLink DatePopupButton { get; } = new HyperLink();

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        /// <summary>
        /// This path is kept but never read in this stub, unlike Telerik's picker, which loads its
        /// localized strings from it.
        /// </summary>
        public string LocalizationPath { get; set; }

        public DateTime MinDate
        {
            // When no MinDate is set, this stub accepts dates from 1900-01-01, whereas Telerik's
            // picker defaults MinDate to 1980-01-01. The MaxDate default of 2099-12-31 is the same
            // in both.
            get => (DateTime)(ViewState[nameof(MinDate)] ?? new DateTime(1900, 1, 1));
            set => ViewState[nameof(MinDate)] = value;
        }

        public DateTime MaxDate
        {
            get => (DateTime)(ViewState[nameof(MaxDate)] ?? new DateTime(2099, 12, 31));
            set => ViewState[nameof(MaxDate)] = value;
        }

        public bool SkipMinMaxDateValidationOnServer { get; set; }

        public bool AutoPostBack { get; set; }

        public DateTime? SelectedDate
        {
            get => (DateTime?)ViewState[nameof(SelectedDate)];
            set
            {
                if (value.HasValue && !SkipMinMaxDateValidationOnServer && (value < MinDate || value > MaxDate))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The date lies outside MinDate and MaxDate.");
                ViewState[nameof(SelectedDate)] = value;
            }
        }

        public event SelectedDateChangedEventHandler SelectedDateChanged;

        public void Clear() => SelectedDate = null;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "date");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "");
            if (!string.IsNullOrEmpty(DatePopupButton.ToolTip)) writer.AddAttribute(HtmlTextWriterAttribute.Title, DatePopupButton.ToolTip);
            if (!SkipMinMaxDateValidationOnServer)
            {
                writer.AddAttribute("min", MinDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                writer.AddAttribute("max", MaxDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            if (AutoPostBack)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, ""));
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            var text = postCollection[UniqueID];
            if (text == null || !Enabled) return false;
            oldDate = SelectedDate;
            DateTime? date = null;
            if (DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed) &&
                (SkipMinMaxDateValidationOnServer || (parsed >= MinDate && parsed <= MaxDate)))
                date = parsed;
            ViewState[nameof(SelectedDate)] = date;
            return date != oldDate;
        }

        public void RaisePostDataChangedEvent() =>
            SelectedDateChanged?.Invoke(this, new SelectedDateChangedEventArgs(oldDate, SelectedDate));
    }

    /// <summary>A time input.</summary>
    public class RadTimePicker : WebControl, IPostBackDataHandler
    {
        public RadTimePicker() : base(HtmlTextWriterTag.Input) { }

        public TimeSpan? SelectedTime
        {
            get => (TimeSpan?)ViewState[nameof(SelectedTime)];
            set => ViewState[nameof(SelectedTime)] = value;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "time");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedTime?.ToString(@"hh\:mm", CultureInfo.InvariantCulture) ?? "");
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            var text = postCollection[UniqueID];
            if (text == null || !Enabled) return false;
            TimeSpan? time = TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var parsed) ? parsed : (TimeSpan?)null;
            bool changed = time != SelectedTime;
            SelectedTime = time;
            return changed;
        }

        /// <summary>
        /// Empty, so no change event is raised when the posted time differs from the stored one.
        /// Telerik's time picker raises SelectedDateChanged in that case.
        /// </summary>
        public void RaisePostDataChangedEvent() { }
    }

    public class FastNavigationSettings
    {
        public string TodayButtonCaption { get; set; } = "Today";

        public string CancelButtonCaption { get; set; } = "Cancel";
    }

    /// <summary>
    /// A month calendar in the calendar's culture: choosing a day raises SelectionChanged, moving to
    /// another month DefaultViewChanged; days outside RangeMinDate..RangeMaxDate (and weekends when
    /// EnableWeekends is false) cannot be chosen.
    /// </summary>
    public class RadCalendar : WebControl, INamingContainer
    {
        private readonly System.Web.UI.WebControls.Calendar month = new System.Web.UI.WebControls.Calendar { ID = "Month" };

        public RadCalendar() : base(HtmlTextWriterTag.Div)
        {
            month.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, new SelectedDatesEventArgs(month.SelectedDate));
            month.VisibleMonthChanged += (s, e) => DefaultViewChanged?.Invoke(this, new DefaultViewChangedEventArgs(e.PreviousDate, e.NewDate));
            month.DayRender += (s, e) =>
            {
                var day = e.Day.Date;
                if (day < RangeMinDate || day > RangeMaxDate ||
                    (!EnableWeekends && (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)))
                    e.Day.IsSelectable = false;
            };
        }

        public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;

        public CultureInfo Culture
        {
            get => CultureInfo;
            set => CultureInfo = value;
        }

        public string LocalizationPath { get; set; }

        public DateTime RangeMinDate { get; set; } = DateTime.MinValue;

        public DateTime RangeMaxDate { get; set; } = DateTime.MaxValue;

        public bool EnableWeekends { get; set; } = true;

        public FastNavigationSettings FastNavigationSettings { get; } = new FastNavigationSettings();

        /// <summary>
        /// These fast navigation texts and tool tips, like NavigationNextToolTip,
        /// NavigationPrevToolTip and LocalizationPath, are stored but never rendered in this stub,
        /// whereas Telerik's calendar shows them.
        /// </summary>
        public string FastNavigationNextText { get; set; }

        public string FastNavigationNextToolTip { get; set; }

        public string FastNavigationPrevText { get; set; }

        public string FastNavigationPrevToolTip { get; set; }

        public string NavigationNextText
        {
            get => month.NextMonthText;
            set => month.NextMonthText = value;
        }

        public string NavigationPrevText
        {
            get => month.PrevMonthText;
            set => month.PrevMonthText = value;
        }

        public string NavigationNextToolTip { get; set; }

        public string NavigationPrevToolTip { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo;
            try { base.RenderContents(writer); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        public DateTime SelectedDate
        {
            get => month.SelectedDate;
            set
            {
                month.SelectedDate = value;
                month.VisibleDate = value;
            }
        }

        public event SelectedDatesEventHandler SelectionChanged;

        public event DefaultViewChangedEventHandler DefaultViewChanged;

        protected override void CreateChildControls() => Controls.Add(month);

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }
    }

    public class RadTextBox : TextBox { }

    /// <summary>A text box for numbers.</summary>
    public class RadNumericTextBox : TextBox
    {
        public double? Value
        {
            get => double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value) ? value : (double?)null;
            set => Text = value?.ToString(CultureInfo.CurrentCulture) ?? "";
        }
    }

    /// <summary>A button; with AutoPostBack false it only calls the page's client function.</summary>
    public class RadButton : Button
    {
        public bool AutoPostBack { get; set; } = true;

        public string OnClientClicked { get; set; }

        /// <summary>
        /// Skin and RenderMode are stored but never rendered here, whereas Telerik's button changes
        /// its look and markup by them.
        /// </summary>
        public string Skin { get; set; }

        public RenderMode RenderMode { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The named function gets the DOM button element and the browser event. Telerik's
            // button instead passes its own client-side button object and its own event arguments.
            if (!string.IsNullOrEmpty(OnClientClicked))
                OnClientClick = OnClientClicked + "(this, event);" + (AutoPostBack ? "" : " return false;");
            else if (!AutoPostBack)
                OnClientClick = "return false;";
            base.AddAttributesToRender(writer);
        }
    }
}

namespace Telerik.Web.UI.Calendar
{
    public class SelectedDatesEventArgs : EventArgs
    {
        public SelectedDatesEventArgs(DateTime selectedDate) => SelectedDate = selectedDate;

        public DateTime SelectedDate { get; }
    }

    public delegate void SelectedDatesEventHandler(object sender, SelectedDatesEventArgs e);

    public class DefaultViewChangedEventArgs : EventArgs
    {
        public DefaultViewChangedEventArgs(DateTime previousDate, DateTime newDate)
        {
            PreviousDate = previousDate;
            NewDate = newDate;
        }

        public DateTime PreviousDate { get; }

        public DateTime NewDate { get; }
    }

    public delegate void DefaultViewChangedEventHandler(object sender, DefaultViewChangedEventArgs e);
}
