/*
 * Builds a paged PDF monthly absence report for one student with the Root.Reports table layout
 * manager. Create sets up a six-column table, adds one row per calendar day from FromDate to
 * ToDate, then adds a totals row. Whenever the table needs a new container, Tlm_NewContainer
 * starts a page, draws the header block, footer and signature lines, and places the container
 * below the header. The header helpers share topOffset and shrink the container height as they
 * write. topOffset is reset to rPosTop on each page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using ELDANOR.Data.Models.Absence.Students;

namespace ELDANOR.Data.Controllers.Reports
{
	#region MonthReport
	public class MonthReport : Root.Reports.Report
	{
		/// <summary>
		/// Column indexes follow the order of the columns added in DefineColumns.
		/// </summary>
		private readonly int availableMinutesColumnIndex = 1;
		private readonly int absenceMinutesColumnIndex = 2;
		private readonly int studentReasonColumnIndex = 3;
		private readonly int adminReasonColumnIndex = 4;
		private readonly int teacherReasonColumnIndex = 5;
		/// <summary>
		/// Never assigned, so it keeps the default 0, which is the "Dato" column.
		/// </summary>
		private readonly int dateColumnIndex;

		private Root.Reports.FontDef fontDef_Helvetica;
		private Root.Reports.FontProp fontProp_Text;
		private Root.Reports.FontProp fontProp_Legal;
		private Root.Reports.FontProp fontProp_Header;
		private Root.Reports.FontProp fontProp_Title;
		private Root.Reports.FontProp fontProp_SubTitle;

		private static readonly double rPosLeft = 20;
		private static readonly double rPosRight = 195;
		private static readonly double rPosTop = 24;
		private static readonly double rPosBottom = 278;
		private readonly MonthReportSettings settings;

		/// <summary>
		/// Vertical cursor in millimetres for header text on the current page; the header helpers
		/// move it down.
		/// </summary>
		private double topOffset = rPosTop;

		/// <summary>
		/// Horizontal middle of the printable band: 20 + (195 - 20) / 2 = 107.5 mm.
		/// </summary>
		private double Center => rPosLeft + (rPosRight - rPosLeft) / 2;

		public MonthReport(MonthReportSettings settings)
		{
			this.settings = settings;
			// Fonts are created here because the table and page drawing in Create and
			// Tlm_NewContainer use the font fields.
			DefineFonts();
		}

		protected override void Create()
		{
			using (var tlm = new Root.Reports.TableLayoutManager(fontProp_Header))
			{
				SetupTableSettings(tlm);
				DefineColumns(tlm);
				AddStudentDays(tlm, settings.FromDate, settings.ToDate, settings.StudentDays);
				AddTotalsRow(tlm, settings.StudentDays);
			}
		}

		private void DefineFonts()
		{
			fontDef_Helvetica = new Root.Reports.FontDef(this, Root.Reports.FontDef.StandardFont.Helvetica);
			fontProp_Text = new Root.Reports.FontPropMM(fontDef_Helvetica, 1.8);
			fontProp_Legal = new Root.Reports.FontPropMM(fontDef_Helvetica, 1.5);
			fontProp_Header = new Root.Reports.FontPropMM(fontDef_Helvetica, 2.2) { bBold = true };
			fontProp_Title = new Root.Reports.FontPropMM(fontDef_Helvetica, 4) { bBold = true };
			fontProp_SubTitle = new Root.Reports.FontPropMM(fontDef_Helvetica, 3);
		}

		private void SetupTableSettings(Root.Reports.TableLayoutManager tlm)
		{
			// The container starts at 278 - 24 = 254 mm; header lines on each page take space from
			// it.
			tlm.rContainerHeightMM = rPosBottom - rPosTop;
			tlm.tlmCellDef_Header.rAlignV = 0.5;
			tlm.tlmCellDef_Default.penProp_LineBottom = new Root.Reports.PenProp(this, 0.05, Color.LightGray);
			tlm.tlmHeightMode = Root.Reports.TlmHeightMode.eqContainer;
			// Each new container triggers the page header drawing in Tlm_NewContainer.
			tlm.eNewContainer += Tlm_NewContainer;
		}

		private void DefineColumns(Root.Reports.TableLayoutManager tlm)
		{
			new Root.Reports.TlmColumnMM(tlm, "Dato", 18.0);
			new Root.Reports.TlmColumnMM(tlm, "Tilbudte Lektioner", 18.0) { tlmCellDef_Default = { rAlignH = 1 } };
			new Root.Reports.TlmColumnMM(tlm, "Fraværslektioner", 18.0) { tlmCellDef_Default = { rAlignH = 1 } };
			new Root.Reports.TlmColumnMM(tlm, "Kursist Årsag", 41) { tlmCellDef_Default = { rAlignH = 0, tlmTextMode = Root.Reports.TlmTextMode.eSingleLineScaled } };
			new Root.Reports.TlmColumnMM(tlm, "Admin Årsag", 31) { tlmCellDef_Default = { rAlignH = 0, tlmTextMode = Root.Reports.TlmTextMode.eSingleLineScaled } };
			new Root.Reports.TlmColumnMM(tlm, "Lærer Årsag", 41) { tlmCellDef_Default = { rAlignH = 0, tlmTextMode = Root.Reports.TlmTextMode.eSingleLineScaled } };
		}

		private void AddStudentDays(Root.Reports.TableLayoutManager tlm, DateTime fromDate, DateTime toDate, IEnumerable<StudentAbsenceDayWithReasons> studentDays)
		{
			var curDate = fromDate;
			while (curDate <= toDate)
			{
				// Only the time-free date is compared; if several entries share a date, the first
				// one is used. Days with no entry still get a row.
				var studentDay = studentDays.FirstOrDefault(d => d.Date.Date == curDate.Date);
				AddStudentDay(tlm, curDate, studentDay);
				curDate = curDate.AddDays(1);
			}
		}

		public static string RemoveEmoji(string input)
		{
			if (string.IsNullOrWhiteSpace(input))
				return "";

			// UTF-8 encoded - we need to return ANSI
			var isoBytes = Encoding.GetEncoding("iso-8859-1").GetBytes(input);
			input = Encoding.GetEncoding("iso-8859-1").GetString(isoBytes);

			// Surrounding whitespace is trimmed and each single quote is doubled.
			input = input.Trim().Replace("'", "''");
			var rx = new System.Text.RegularExpressions.Regex(@"/exec(\s|\+)+(s|x)p\w+/ix");
			input = rx.Replace(input, @"/exec(\s|\+)+(s|x)p\w+/ix");
			return input;
		}

		private void AddStudentDay(Root.Reports.TableLayoutManager tlm, DateTime curDate, StudentAbsenceDayWithReasons studentDay)
		{
			// The background is set on the default cell definition just before NewRow, so each day
			// row can get its own colour.
			tlm.tlmCellDef_Default.brushProp_Back = new Root.Reports.BrushProp(this, CalcStudentBgColor(studentDay));
			tlm.NewRow();
			tlm.Add(dateColumnIndex, new Root.Reports.RepString(fontProp_Text, $"{curDate.Date:dd/MM/yyyy}"));

			// With no entry for the day, the row shows only the date.
			if (studentDay != null)
			{
				// Minutes become lessons by dividing by LessonLength; for example 90 minutes with
				// a 45-minute lesson gives "2.00".
				tlm.Add(availableMinutesColumnIndex, new Root.Reports.RepString(fontProp_Text, FormatN(studentDay.AvailableMinutes / settings.LessonLength)));
				tlm.Add(absenceMinutesColumnIndex, new Root.Reports.RepString(fontProp_Text, FormatN(studentDay.AbsenceMinutes / settings.LessonLength)));
				AddReasons(tlm, studentReasonColumnIndex, studentDay.StudentReasons);
				AddReasons(tlm, adminReasonColumnIndex, studentDay.AdminReasons);
				AddReasons(tlm, teacherReasonColumnIndex, studentDay.TeacherReasons);
			}
		}

		private void AddReasons(Root.Reports.TableLayoutManager tlm, int columnNumber, string[] reasons)
		{
			// A null array leaves the column empty.
			if (reasons == null)
				return;
			// Blank entries are dropped, and duplicates are removed after trimming, so " Syg" and
			// "Syg" print once.
			var allReasons = reasons.Where(r => !string.IsNullOrWhiteSpace(r))
					.Select(s => s.Trim())
					.Distinct();
			foreach (var reason in allReasons)
			{
				tlm.Add(columnNumber, new Root.Reports.RepString(fontProp_Text, RemoveEmoji(reason)));
				// Each reason goes on its own line in the cell, one line feed plus 1 mm apart.
				tlm.NewLineMM(columnNumber, fontProp_Text.rLineFeedMM + 1);
			}
		}

		/// <summary>
		/// The checks run in order: a missing day or zero available minutes gives the no-lessons
		/// colour even when absence is also zero. Then no absence, full absence (absence equals
		/// available), and partial absence.
		/// </summary>
		private Color CalcStudentBgColor(StudentAbsenceDay day)
		{
			MontReportLayoutSettings l = settings.Layout;
			if (day == null || day.AvailableMinutes == 0)
				return l.noLessonsColor;
			else if (day.AbsenceMinutes == 0)
				return l.noAbsColor;
			else if (day.AbsenceMinutes == day.AvailableMinutes)
				return l.fullAbsColor;
			else
				return l.someAbsColor;
		}

		private void AddTotalsRow(Root.Reports.TableLayoutManager tlm, IEnumerable<StudentAbsenceDay> studentDays)
		{
			var lightGray = new Root.Reports.BrushProp(this, Color.LightGray);
			tlm.tlmCellDef_Default.brushProp_Back = lightGray;
			tlm.NewRow();

			tlm.Add(dateColumnIndex, new Root.Reports.RepString(fontProp_Text, $"Total"));

			// Sums over the whole collection passed in, not just the days shown, and converts the
			// total to lessons.
			var totalAvailableMinutes = studentDays.Aggregate(0.0, (prev, next) => prev + next.AvailableMinutes) / settings.LessonLength;
			tlm.Add(availableMinutesColumnIndex, new Root.Reports.RepString(fontProp_Text, FormatN(totalAvailableMinutes)));

			var totalAbsenceMinutes = studentDays.Aggregate(0.0, (prev, next) => prev + next.AbsenceMinutes) / settings.LessonLength;
			tlm.Add(absenceMinutesColumnIndex, new Root.Reports.RepString(fontProp_Text, FormatN(totalAbsenceMinutes)));

			// Zero available lessons gives 0% and avoids dividing by zero. For example, 5 absent
			// of 20 lessons gives "Fraværende 25.00%" in the teacher-reason column.
			var totalAbsencePerc = totalAvailableMinutes == 0 ? 0 : totalAbsenceMinutes / totalAvailableMinutes * 100;
			tlm.Add(teacherReasonColumnIndex, new Root.Reports.RepString(fontProp_Text, "Fraværende " + FormatN(totalAbsencePerc) + "%"));
		}

		/// <summary>
		/// Rounds to two decimals and always prints two, so 2.666 gives "2.67" and 3 gives "3.00".
		/// </summary>
		private string FormatN(double input)
		{
			var rounded = Math.Round(input, 2);
			return rounded.ToString("0.00");
		}

		private void AddTitle(Root.Reports.Container container, string text)
		{
			AddText(container, text, fontProp_Title);
		}

		private void AddSubTitle(Root.Reports.Container container, string text)
		{
			AddText(container, text, fontProp_SubTitle);
		}

		/// <summary>
		/// Writes centred text at topOffset, then moves the cursor down and shrinks the container
		/// by the same line feed, so later text and the table start below it.
		/// </summary>
		private void AddText(Root.Reports.Container container, string text, Root.Reports.FontProp font)
		{
			page_Cur.AddCT_MM(Center, topOffset, new Root.Reports.RepString(font, text));
			container.rHeightMM -= font.rLineFeedMM;
			topOffset += font.rLineFeedMM;
		}

		private void AddSideText(Root.Reports.Container container, string text)
		{
			AddSideText(container, text, fontProp_Text);
		}

		/// <summary>
		/// Like AddText, but left-aligned at the left margin.
		/// </summary>
		private void AddSideText(Root.Reports.Container container, string text, Root.Reports.FontProp font)
		{
			page_Cur.AddAlignedMM(rPosLeft, 0, topOffset, 0, new Root.Reports.RepString(font, text));
			topOffset += font.rLineFeedMM;
			container.rHeightMM -= font.rLineFeedMM;
		}

		private void AddBottomText(Root.Reports.Container container, string text, Root.Reports.FontProp font)
		{
			// Placed just below rPosBottom by one subtitle line feed; it does not move topOffset
			// or the container.
			page_Cur.AddAlignedMM(Center, 0.5, rPosBottom + fontProp_SubTitle.rLineFeedMM, 1.0, new Root.Reports.RepString(font, text));
		}

		private void Tlm_NewContainer(object oSender, Root.Reports.TlmBase.NewContainerEventArgs ea)
		{
			// Each new container gets a fresh page, and the header cursor starts again at the top
			// margin.
			new Root.Reports.Page(this);
			topOffset = rPosTop;
			var container = ea.container;
			var studentInfo = settings.StudentInfo;
			var contactPersonInfo = settings.ContactPersonInfo;
			var fullName = settings.StudentInfo.fullName;
			var fromMonth = settings.FromDate.ToString("MMMM yyyy").CapitalizeFirst();
			var toMonth = settings.ToDate.ToString("MMMM yyyy").CapitalizeFirst();
			var period = fromMonth + " ---- " + toMonth;

			AddTitle(container, "Månedsrapport");
			AddTitle(container, settings.SchoolName);
			AddSubTitle(container, period);
			AddSideText(container, "Navn: " + fullName);
			AddSideText(container, "Personnummer: " + studentInfo.ssn);
			// Team, category and category-code lines are written only when they have content, so
			// the header height varies between students.
			if (studentInfo.activites != null && studentInfo.activites.Length != 0)
				AddSideText(container, "Hold: " + string.Join(", ", studentInfo.activites));

			if (studentInfo.activityTypes != null && studentInfo.activityTypes.Length != 0)
				AddSideText(container, "Kategori: " + string.Join(", ", studentInfo.activityTypes));

			if (!string.IsNullOrEmpty(studentInfo.categorycode))
				AddSideText(container, "Henviser kategori-kode: " + studentInfo.categorycode);

			AddSideText(container, "Henviser: " + contactPersonInfo.municipalCode);
			AddSideText(container, "Kontaktperson: " + contactPersonInfo.contactFullName);
			AddBottomText(container, settings.LegalNotice, fontProp_Legal);

			var penProp_LineBottom = new Root.Reports.PenProp(this, 0.1, Color.Black);
			// Signature block above the bottom margin: a 100 mm line with "Kursist" under it, then
			// a second line with "Institution", spaced by fractions of the title line feed.
			page_Cur.AddAlignedMM(Center, 0.5, rPosBottom - fontProp_Title.rLineFeedMM * 3, 1.0, new Root.Reports.RepLineMM(penProp_LineBottom, 100.0, 0.0));
			page_Cur.AddAlignedMM(Center, 0.5, rPosBottom - fontProp_Title.rLineFeedMM * 2.5, 1.0, new Root.Reports.RepString(fontProp_Header, "Kursist"));
			page_Cur.AddAlignedMM(Center, 0.5, rPosBottom - fontProp_Title.rLineFeedMM * 1, 1.0, new Root.Reports.RepLineMM(penProp_LineBottom, 100.0, 0.0));
			page_Cur.AddAlignedMM(Center, 0.5, rPosBottom - fontProp_Title.rLineFeedMM * 0.5, 1.0, new Root.Reports.RepString(fontProp_Header, "Institution"));
			topOffset += 2;
			// Places the container so that its bottom sits one title line feed below rPosBottom.
			// The header's reduction of rHeightMM therefore puts the table's top under the header
			// text.
			page_Cur.AddMM(rPosLeft, fontProp_Title.rLineFeedMM + rPosBottom - ea.container.rHeightMM, ea.container);
		}
	}
	#endregion
}
