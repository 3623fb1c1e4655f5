/*
 * Serves a small calendar page meant to run inside a frame of a parent page, from which it learns
 * through the Field query parameter which date it is choosing. On each request it sets the Danish
 * culture and picks an allowed date window for that field, exposed through the minDate and maxDate
 * text boxes. When a date is selected, the postback builds a script that writes the date into a
 * field-specific input of the parent document, hides the parent's DatePickerPage element and is
 * registered as a startup script. Both handlers read Field on their own and must stay in step,
 * since each field is listed in both switches.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Globalization;
using System.Threading;
using ELDANOR.Data.Models;



namespace FenvoRo
{
    public partial class DatePicker : UMSPage
    {
        /// <summary>
        /// Passes true to the UMSPage base constructor and hooks Page_Load to the Load event in
        /// code.
        /// </summary>
        public DatePicker() : base(true)
        {
            Load += Page_Load;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Load runs before the selection handler on a postback, so this culture also shapes
            // the Convert.ToString date text written to the parent.
            CultureInfo culture = new CultureInfo("da-DK");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            // A missing parameter becomes an empty string and falls to the default window;
            // lowercasing makes the field name match regardless of case.
            string Field = Request.QueryString["Field"]?.ToLower() ?? "";


            switch (Field)
            {
                case "form1.absence_statactstartdate":
                case "form1.absence_statstdstartdate":
                case "form1.absence_stattchstartdate":
                case "form1.absence_statactenddate":
                case "form1.absence_statstdenddate":
                case "form1.absence_stattchenddate":
                    // Statistics fields get a past-only window: from 365 days back up to
                    // yesterday, never including today.
                    minDate.Text = DateTime.Now.AddDays(-365).ToShortDateString();
                    maxDate.Text = DateTime.Now.AddDays(-1).ToShortDateString();
                    break;

                case "form1.absence_excludestartdate":
                case "form1.absence_excludeenddate":
                case "form1.absence_statstartdate":
                case "form1.absence_statenddate":
                    // Exclusion and plain statistics fields allow 90 days back through 365 days
                    // ahead.
                    minDate.Text = DateTime.Now.AddDays(-90).ToShortDateString();
                    maxDate.Text = DateTime.Now.AddDays(365).ToShortDateString();
                    break;

                case "form1.startdate":
                case "form1.enddate":
                    // Each remaining fixed-window branch starts at today and differs only in how
                    // many days ahead it reaches: 365, 30, 14 or 60.
                    minDate.Text = DateTime.Now.ToShortDateString();
                    maxDate.Text = DateTime.Now.AddDays(365).ToShortDateString();
                    break;
                case "form1.senddate":
                    minDate.Text = DateTime.Now.ToShortDateString();
                    maxDate.Text = DateTime.Now.AddDays(30).ToShortDateString();
                    break;
                case "form1.blockdate":

                    minDate.Text = DateTime.Now.ToShortDateString();
                    maxDate.Text = DateTime.Now.AddDays(14).ToShortDateString();
                    break;
                case "form1.examdate":

                    minDate.Text = DateTime.Now.ToShortDateString();
                    maxDate.Text = DateTime.Now.AddDays(60).ToShortDateString();
                    break;
                case "form1.absencedate":
                    // Requires Session["DaysInterval"] to hold a non-empty list; a missing entry
                    // throws on Count and an empty list indexes -1 and throws.
                    List<DateTime> daylist = (List<DateTime>)Session["DaysInterval"];
                    // The last element becomes the minimum and the first the maximum, so the list
                    // must run newest first; for [day3, day2, day1] the window is day1 to day3.
                    minDate.Text = daylist[daylist.Count - 1].ToString("dd-MM-yyyy");
                    maxDate.Text = daylist[0].ToString("dd-MM-yyyy");
                    break;
                default:
                    // Any unlisted field, including an empty one, gets today through 30 days
                    // ahead.
                    minDate.Text = DateTime.Now.ToShortDateString();
                    maxDate.Text = DateTime.Now.AddDays(30).ToShortDateString();
                    break;
            }

        }
        protected void Calendar1_SelectionChanged(object sender, EventArgs e)
        {
            // Every branch that does not return assigns the script, and the default returns, so an
            // unknown field emits nothing.
            string myScript;

            string Field = Request.QueryString["Field"]?.ToLower() ?? "";


            switch (Field)
            {
                case "form1.absence_statactstartdate":
                    // Convert.ToString writes date and time in the current culture's format,
                    // unlike the startdate, enddate, senddate and examdate branches, which write
                    // only dd-MM-yyyy.
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_ActStartDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;
                case "form1.absence_statactenddate":
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_ActEndDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;
                case "form1.absence_statstdstartdate":
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_StdStartDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;
                case "form1.absence_statstdenddate":
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_StdEndDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;
                case "form1.absence_stattchstartdate":
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_TchStartDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;
                case "form1.absence_stattchenddate":
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_TchEndDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;

                case "form1.absence_statstartdate":
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_StartDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;
                case "form1.absence_statenddate":
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_EndDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;
                case "form1.absence_excludestartdate":
                    // Both absence_exclude fields write into the same StartDate and EndDate inputs
                    // that form1.startdate and form1.enddate use.
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('StartDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;
                case "form1.absence_excludeenddate":
                    myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('EndDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    break;
                case "form1.startdate":
                    // Only the lower bound is checked here; a date before today returns without a
                    // script, so the parent is untouched and the picker stays visible, while a
                    // date past the load window is still accepted.
                    if (Calendar1.SelectedDate >= System.DateTime.Today)
                    {
                        myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('StartDate').value= '" + Calendar1.SelectedDate.ToString("dd-MM-yyyy") + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    }
                    else
                        return;
                    break;
                case "form1.enddate":
                    if (Calendar1.SelectedDate >= System.DateTime.Today)
                    {
                        myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('EndDate').value= '" + Calendar1.SelectedDate.ToString("dd-MM-yyyy") + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    }
                    else
                        return;
                    break;
                case "form1.senddate":
                    if (Calendar1.SelectedDate >= System.DateTime.Today)
                    {
                        myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('SendDate').value= '" + Calendar1.SelectedDate.ToString("dd-MM-yyyy") + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    }
                    else
                        return;
                    break;
                case "form1.blockdate":
                    if (Calendar1.SelectedDate >= System.DateTime.Today)
                    {
                        // Unlike its neighbours, the block date is written with Convert.ToString,
                        // so it carries the time as well.
                        myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('BlockDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    }

                    else
                        return;
                    break;
                case "form1.examdate":
                    if (Calendar1.SelectedDate >= System.DateTime.Today)
                    {
                        myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('ExamDate').value= '" + Calendar1.SelectedDate.ToString("dd-MM-yyyy") + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden'; </script>";
                    }
                    else
                        return;
                    break;
                case "form1.absencedate":
                    // When the session's UserVariables flag is set, any date is passed on;
                    // otherwise only today or earlier, and a later date is ignored. A missing
                    // UserVariables entry throws on the cast result.
                    if (((UserVariables)Session["UserVariables"]).AbsenceAllowFutureRegistrationsGroup)
                    {

                        // Besides setting the value and hiding the picker, this clicks the
                        // parent's DisplayResult_JumpToDatebtn so the parent acts on the new date
                        // at once.
                        myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_SelectedAbsenceDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden';parent.document.getElementById('DisplayResult_JumpToDatebtn').click(); </script>";
                    }
                    else if (Calendar1.SelectedDate <= System.DateTime.Today)
                    {
                        myScript = "<script language=javascript type='text/javascript'> parent.document.getElementById('DisplayResult_SelectedAbsenceDate').value= '" + Convert.ToString(Calendar1.SelectedDate) + "';parent.document.getElementById('DatePickerPage').style.visibility = 'hidden';parent.document.getElementById('DisplayResult_JumpToDatebtn').click(); </script>";
                    }
                    else
                        return;

                    break;

                default:
                    return;
            }
            // The script is emitted at the end of the form, so it runs once the frame's page has
            // loaded; a second registration under the same type and key in one request would be
            // ignored.
            ClientScript.RegisterStartupScript(GetType(), "ReturnSelectedValue", myScript);
        }
    }
}
