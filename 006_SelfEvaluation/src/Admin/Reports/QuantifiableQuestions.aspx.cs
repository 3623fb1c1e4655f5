/*
 * Builds an administrator report that counts answers to chosen drop-down and checkbox questions of
 * one evaluation across the department, division and subdivision hierarchy. The report is shown as
 * an HTML table or sent as an Excel-typed download. The page lifecycle sets shared state in order:
 * OnPreInit loads the logged-in user and redirects anyone who is not a System or Faculty
 * Administrator, OnInit parses the query string into the selection fields, and OnLoad fills
 * tblAnswerData. RunReport loads the departments and answer items once. For each chosen form
 * object, PrintFieldRows picks the starting level, and DepartmentRows, DivisionRows and
 * SubdivisionRows walk down the hierarchy adding seven-column header, data and blank rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation.Admin.Reports
{
    public partial class QuantifiableQuestions : Page
    {
        /// <summary>
        /// Set in OnPreInit and later passed to the plugin query, which receives the user along
        /// with the filters.
        /// </summary>
        User currentUser = null;

        /// <summary>
        /// Which of these three ids are present decides the level PrintFieldRows starts from.
        /// </summary>
        int? selectedDepartmentId = null;
        int? selectedDivisionId = null;
        int? selectedSubdivisionId = null;

        /// <summary>
        /// Required by RunReport, which reads its Value without a check.
        /// </summary>
        int? evaluationId = null;

        /// <summary>
        /// Filled in OnInit from the comma-separated formObjectIds parameter; used both to pick
        /// form objects and as a filter for the plugin query.
        /// </summary>
        List<int> selectedFormObjectIds = new List<int>();

        bool excludeSecondary = false;
        bool showDepartmentTotals = true;

        /// <summary>
        /// Loaded by RunReport and then searched by PrintFieldRows, so RunReport must run first.
        /// </summary>
        List<Department> departments = null;

        // =====================================================================

        protected override void OnPreInit(EventArgs e)
        {
            currentUser = UserSession.Current.LoginUser;

            if (currentUser == null)
            {
                // Passes the current path and query so the login page can return here;
                // Response.Redirect(string) ends the response, so the role check below is not
                // reached for a missing user.
                Response.Redirect(String.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }

            // Only these two exact UserType strings may stay on the page; every other value is
            // sent to the admin home page.
            if ((currentUser.UserType != "System Administrator") && (currentUser.UserType != "Faculty Administrator"))
            {
                Response.Redirect("~/Admin/Home.aspx");
            }
        }

        protected override void OnInit(EventArgs e)
        {
            selectedDepartmentId = FormValue.ToNullableInt(Request.QueryString, "departmentId");
            selectedDivisionId = FormValue.ToNullableInt(Request.QueryString, "divisionId");
            selectedSubdivisionId = FormValue.ToNullableInt(Request.QueryString, "subdivisionId");

            evaluationId = FormValue.ToNullableInt(Request.QueryString, "evaluationId");
            excludeSecondary = FormValue.ToBool(Request.QueryString, "excludeSecondary");

            // Each comma-separated piece is parsed, so "12,15" gives [12, 15]; Convert.ToInt32
            // throws FormatException on a non-numeric or empty piece, such as one left by a
            // trailing comma.
            string idString = Request.QueryString["formObjectIds"];
            string[] ids = idString.Split(',');
            foreach (string id in ids)
            {
                selectedFormObjectIds.Add(Convert.ToInt32(id));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Runs on every request, postbacks included; on an export click it runs before
            // lbExport_Click, because postback events fire after Load.
            RunReport(tblAnswerData, false);
        }

        // =====================================================================

        protected void lbExport_Click(object sender, EventArgs e)
        {
            // A separate table keeps the on-page table as it is; isExport true replaces the HTML
            // bar graph with pipe characters.
            Table table = new Table();
            RunReport(table, true);

            // Clear drops any output already buffered, and Response.End below stops the page from
            // rendering, so the download holds only the table markup.
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            // The Excel content type makes the client open the rendered HTML table as a
            // spreadsheet named Export.xls.
            Response.AddHeader("Content-Disposition", "inline;filename=Export.xls");

            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);

            table.RenderControl(htmlWriter);

            Response.Write(stringWriter.ToString());
            Response.End();
        }

        /// <summary>
        /// Loads the data once and adds rows to the given table: for each selected form object, one
        /// header row with its key and label, then a block of rows from PrintFieldRows for each
        /// quantifiable field it holds.
        /// </summary>
        private void RunReport(Table table, bool isExport)
        {
            DepartmentRepository departmentRepository = new DepartmentRepository();
            // Must come before the PrintFieldRows calls below, which look up departments in this
            // list.
            departments = departmentRepository.GetAll();

            EvaluationRepository evaluationRepository = new EvaluationRepository();
            Evaluation evaluation = evaluationRepository.GetById(evaluationId.Value);

            // Keeps the evaluation's own order of form objects, not the order of ids in the query
            // string; ids that match no form object add nothing here but are still passed to the
            // plugin.
            List<FormObjectBase> formObjects = evaluation.FormObjects.Where(x => selectedFormObjectIds.Count(y => y == x.Id) > 0).ToList();
            
            IAdministrationPlugin plugin = PluginLoader.GetAdministrationPlugin();
            
            // Fetched once for the whole report, and every count below filters this in-memory
            // list; selectedDepartmentId.Value requires the departmentId parameter.
            List<QuantifiableQuestionsReportItem> items = plugin.GetQuantifiableQuestionsReportItems(currentUser, 
                selectedDepartmentId.Value, selectedDivisionId, selectedSubdivisionId, excludeSecondary, 
                selectedFormObjectIds);

            foreach (FormObjectBase formObject in formObjects)
            {
                TableRow conceptHeaderRow = new TableRow();
                conceptHeaderRow.CssClass = "questionText";

                TableCell conceptHeaderCell = new TableCell();
                // Seven matches the column count of the header and data rows.
                conceptHeaderCell.ColumnSpan = 7;
                // The label is appended after the cell is already in the row; this works because
                // the text is only read when the table renders.
                conceptHeaderCell.Text = formObject.ObjectKey;

                conceptHeaderRow.Cells.Add(conceptHeaderCell);
                table.Rows.Add(conceptHeaderRow);

                // Only these three kinds of form object produce data rows; any other kind gets
                // just its header row.
                if (formObject is DropDownObject)
                {
                    DropDownObject dropDown = formObject as DropDownObject;
                    if (!String.IsNullOrEmpty(dropDown.Properties.LabelText))
                    {
                        conceptHeaderCell.Text += " - " + dropDown.Properties.LabelText;
                    }

                    PrintFieldRows(table, items, dropDown, dropDown.Field, isExport);
                }
                else if (formObject is CheckboxesObject)
                {
                    CheckboxesObject checkboxes = formObject as CheckboxesObject;
                    if (!String.IsNullOrEmpty(checkboxes.Properties.LabelText))
                    {
                        conceptHeaderCell.Text += " - " + checkboxes.Properties.LabelText;
                    }

                    // One block of rows per checkbox field, each counted on its own.
                    foreach (CheckboxField field in checkboxes.Fields)
                    {
                        PrintFieldRows(table, items, checkboxes, field, isExport);
                    }
                }
                else if (formObject is CheckedParagraphObject)
                {
                    CheckedParagraphObject paragraph = formObject as CheckedParagraphObject;
                    if (!String.IsNullOrEmpty(paragraph.Properties.LabelText))
                    {
                        conceptHeaderCell.Text += " - " + paragraph.Properties.LabelText;
                    }

                    // A checked paragraph adds its single Checkbox field, which DivisionRows and
                    // SubdivisionRows handle in their checkbox branch.
                    PrintFieldRows(table, items, paragraph, paragraph.Checkbox, isExport);
                }
            }
        }

        /// <summary>
        /// Picks the top unit from the query-string ids and sends it to the matching row builder at
        /// level 1. A subdivision is used only when a division id is also given; a subdivisionId
        /// without a divisionId falls through to department level. With no department id, nothing
        /// is printed.
        /// </summary>
        private void PrintFieldRows(Table table, List<QuantifiableQuestionsReportItem> items, FormObjectBase formObject, FormFieldBase formField, bool isExport)
        {
            // Subdivision level
            if (selectedSubdivisionId.HasValue && selectedDivisionId.HasValue)
            {
                Department department = departments.FirstOrDefault(x => x.Id == selectedDepartmentId);
                Division division = department.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId);
                Subdivision subdivision = division.Subdivisions.FirstOrDefault(x => x.Id == selectedSubdivisionId);

                // Level 1 gives the top header the purple style in AddHeaderRowStyles.
                SubdivisionRows(table, items, formObject, formField, subdivision, isExport, 1);
            }

            // Division level
            else if (selectedDivisionId.HasValue)
            {
                Department department = departments.FirstOrDefault(x => x.Id == selectedDepartmentId);
                Division division = department.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId);

                DivisionRows(table, items, formObject, formField, division, isExport, 1);
            }

            // Department level
            else if (selectedDepartmentId.HasValue)
            {
                Department department = departments.FirstOrDefault(x => x.Id == selectedDepartmentId);

                DepartmentRows(table, items, formObject, formField, department, isExport, 1);
            }
        }

        private void DepartmentRows(Table table, List<QuantifiableQuestionsReportItem> items, FormObjectBase formObject, FormFieldBase formField, Department department, bool isExport, int level)
        {
            // Divisions are listed alphabetically, and each one adds its own subdivisions after
            // it.
            foreach (Division division in department.Divisions.OrderBy(x => x.Name))
            {
                DivisionRows(table, items, formObject, formField, division, isExport, level);
            }
        }

        /// <summary>
        /// Adds rows comparing one division with its department: one row per choice for a
        /// drop-down, one row for a checkbox. Then each subdivision is added one level deeper,
        /// whatever the field type.
        /// </summary>
        private void DivisionRows(Table table, List<QuantifiableQuestionsReportItem> items, FormObjectBase formObject, FormFieldBase formField, Division division, bool isExport, int level)
        {
            if (formField is DropDownField)
            {
                DropDownField dropDown = formField as DropDownField;

                table.Rows.Add(GetTableHeaderRow("Division", division.Department.Name, level));

                foreach (Choice choice in dropDown.Choices)
                {
                    // Matching is exact on the choice text, so an answer that equals no choice
                    // text is counted in no row.
                    int unitCount = items.Count(x => x.DivisionId == division.Id && x.FieldId == formField.Id && x.AnswerString == choice.Text);
                    double unitPercent = 0;

                    int parentCount = items.Count(x => x.DepartmentId == division.Department.Id && x.FieldId == formField.Id && x.AnswerString == choice.Text);
                    double parentPercent = 0;

                    // Each denominator is read from the first matching item only:
                    // DivisionResponseCount for the unit, DepartmentResponseCount for the parent.
                    QuantifiableQuestionsReportItem firstMatch = items.FirstOrDefault(x => x.DivisionId == division.Id && x.FieldId == formField.Id);
                    QuantifiableQuestionsReportItem parentMatch = items.FirstOrDefault(x => x.DepartmentId == division.Department.Id && x.FieldId == formField.Id);

                    if (firstMatch != null)
                    {
                        // With 3 matching answers and a DivisionResponseCount of 8, this gives 3 /
                        // 8 * 100 = 37.5. If no item matches, the percent stays 0.
                        unitPercent = Math.Round(((double)unitCount / (double)firstMatch.DivisionResponseCount.Value) * 100, 2);
                    }

                    if (parentMatch != null)
                    {
                        parentPercent = Math.Round(((double)parentCount / (double)parentMatch.DepartmentResponseCount.Value) * 100, 2);
                    }

                    table.Rows.Add(GetTableDataRow(division.Name, choice.Text, unitCount, unitPercent, parentCount, parentPercent, isExport));
                }

                table.Rows.Add(GetBlankRow());
            }

            else if (formField is CheckboxField)
            {
                CheckboxField checkbox = formField as CheckboxField;

                table.Rows.Add(GetTableHeaderRow("Division", division.Department.Name, level));

                // Only items whose AnswerBool is true count as checked.
                int unitCount = items.Count(x => x.DivisionId == division.Id && x.FieldId == formField.Id && x.AnswerBool == true);
                double unitPercent = 0;

                int parentCount = items.Count(x => x.DepartmentId == division.Department.Id && x.FieldId == formField.Id && x.AnswerBool == true);
                double parentPercent = 0;

                QuantifiableQuestionsReportItem firstMatch = items.FirstOrDefault(x => x.DivisionId == division.Id && x.FieldId == formField.Id);
                QuantifiableQuestionsReportItem parentMatch = items.FirstOrDefault(x => x.DepartmentId == division.Department.Id && x.FieldId == formField.Id);

                if (firstMatch != null)
                {
                    unitPercent = Math.Round(((double)unitCount / (double)firstMatch.DivisionResponseCount.Value) * 100, 2);
                }

                if (parentMatch != null)
                {
                    parentPercent = Math.Round(((double)parentCount / (double)parentMatch.DepartmentResponseCount.Value) * 100, 2);
                }

                // The checkbox label fills the Answer column, since a checkbox has no choices.
                table.Rows.Add(GetTableDataRow(division.Name, checkbox.Properties.LabelText, unitCount, unitPercent, parentCount, parentPercent, isExport));

                table.Rows.Add(GetBlankRow());
            }

            // Continue showing any subdivision data rows
            foreach (Subdivision subdivision in division.Subdivisions.OrderBy(x => x.Name))
            {
                // Level + 1 gives subdivision headers the grey style, so they stand apart from
                // their division's purple header.
                SubdivisionRows(table, items, formObject, formField, subdivision, isExport, level + 1);
            }
        }

        /// <summary>
        /// Adds rows comparing one subdivision with its division, built the same way as
        /// DivisionRows but one level lower. Subdivisions have no children, so nothing is added
        /// after the blank row.
        /// </summary>
        private void SubdivisionRows(Table table, List<QuantifiableQuestionsReportItem> items, FormObjectBase formObject, FormFieldBase formField, Subdivision subdivision, bool isExport, int level)
        {
            if (formField is DropDownField)
            {
                DropDownField dropDown = formField as DropDownField;

                table.Rows.Add(GetTableHeaderRow("Subdivision", subdivision.Division.Name, level));

                foreach (Choice choice in dropDown.Choices)
                {
                    int unitCount = items.Count(x => x.SubdivisionId == subdivision.Id && x.FieldId == formField.Id && x.AnswerString == choice.Text);
                    double unitPercent = 0;

                    int parentCount = items.Count(x => x.DivisionId == subdivision.Division.Id && x.FieldId == formField.Id && x.AnswerString == choice.Text);
                    double parentPercent = 0;

                    QuantifiableQuestionsReportItem firstMatch = items.FirstOrDefault(x => x.SubdivisionId == subdivision.Id && x.FieldId == formField.Id);

                    if (firstMatch != null)
                    {
                        // Both denominators come from the subdivision's first item, so a
                        // subdivision with no matching item shows 0% in the division column even
                        // when the division has answers.
                        unitPercent = Math.Round(((double)unitCount / (double)firstMatch.SubdivisionResponseCount.Value) * 100, 2);
                        parentPercent = Math.Round(((double)parentCount / (double)firstMatch.DivisionResponseCount.Value) * 100, 2);
                    }

                    table.Rows.Add(GetTableDataRow(subdivision.Name, choice.Text, unitCount, unitPercent, parentCount, parentPercent, isExport));
                }

                table.Rows.Add(GetBlankRow());
            }

            else if (formField is CheckboxField)
            {
                CheckboxField checkbox = formField as CheckboxField;

                table.Rows.Add(GetTableHeaderRow("Subdivision", subdivision.Division.Name, level));

                int unitCount = items.Count(x => x.SubdivisionId == subdivision.Id && x.FieldId == formField.Id && x.AnswerBool == true);
                double unitPercent = 0;

                int parentCount = items.Count(x => x.DivisionId == subdivision.Division.Id && x.FieldId == formField.Id && x.AnswerBool == true);
                double parentPercent = 0;

                QuantifiableQuestionsReportItem firstMatch = items.FirstOrDefault(x => x.SubdivisionId == subdivision.Id && x.FieldId == formField.Id);

                if (firstMatch != null)
                {
                    // As in the drop-down branch, the division percent uses DivisionResponseCount
                    // from the subdivision's first item.
                    unitPercent = Math.Round(((double)unitCount / (double)firstMatch.SubdivisionResponseCount.Value) * 100, 2);
                    parentPercent = Math.Round(((double)parentCount / (double)firstMatch.DivisionResponseCount.Value) * 100, 2);
                }

                table.Rows.Add(GetTableDataRow(subdivision.Name, checkbox.Properties.LabelText, unitCount, unitPercent, parentCount, parentPercent, isExport));

                table.Rows.Add(GetBlankRow());
            }
        }

        // =====================================================================
        // HTML Drawing
        // =====================================================================

        private TableRow GetTableHeaderRow(string unitText, string parentName, int level)
        {
            // Seven header cells in the same order as the cells from GetTableDataRow, which the
            // blank and question rows span with ColumnSpan 7.
            TableRow row = new TableRow();

            TableHeaderCell unitHeaderCell = new TableHeaderCell();
            AddHeaderRowStyles(unitHeaderCell, level);
            unitHeaderCell.Text = unitText;
            row.Cells.Add(unitHeaderCell);

            TableHeaderCell valueHeaderCell = new TableHeaderCell();
            AddHeaderRowStyles(valueHeaderCell, level);
            valueHeaderCell.Text = "Answer";
            row.Cells.Add(valueHeaderCell);

            TableHeaderCell unitCountHeaderCell = new TableHeaderCell();
            AddHeaderRowStyles(unitCountHeaderCell, level);
            unitCountHeaderCell.Text = "#";
            row.Cells.Add(unitCountHeaderCell);

            TableHeaderCell unitPercentHeaderCell = new TableHeaderCell();
            AddHeaderRowStyles(unitPercentHeaderCell, level);
            unitPercentHeaderCell.Text = "%";
            row.Cells.Add(unitPercentHeaderCell);

            TableHeaderCell unitGraphHeaderCell = new TableHeaderCell();
            AddHeaderRowStyles(unitGraphHeaderCell, level);
            unitGraphHeaderCell.Text = "Bar Graph";
            row.Cells.Add(unitGraphHeaderCell);

            TableHeaderCell parentCountHeaderCell = new TableHeaderCell();
            AddHeaderRowStyles(parentCountHeaderCell, level);
            // The parent columns carry the parent unit's name, e.g. a department called "Biology"
            // gives "Biology #" and "Biology %".
            parentCountHeaderCell.Text = parentName + " #";
            row.Cells.Add(parentCountHeaderCell);

            TableHeaderCell parentPercentHeaderCell = new TableHeaderCell();
            AddHeaderRowStyles(parentPercentHeaderCell, level);
            parentPercentHeaderCell.Text = parentName + " %";
            row.Cells.Add(parentPercentHeaderCell);

            return row;
        }

        /// <summary>
        /// Inline styles are used instead of classes, so the look carries into the exported markup,
        /// which has no stylesheet.
        /// </summary>
        private void AddHeaderRowStyles(TableHeaderCell cell, int level)
        {
            cell.Style.Add("padding", "6px 8px 6px 8px");

            // Level 1 is the top unit of a block; any deeper level gets the grey scheme.
            if (level == 1)
            {
                cell.Style.Add("background-color", "#290072");
                cell.Style.Add("border-top", "solid 1px #4200BB");
                cell.Style.Add("border-bottom", "solid 1px #180046");
            }
            else
            {
                cell.Style.Add("background-color", "#777777");
                cell.Style.Add("border-top", "solid 1px #999999");
                cell.Style.Add("border-bottom", "solid 1px #515151");
            }

            cell.Style.Add("color", "#fff");
            cell.Style.Add("text-align", "left");
            cell.Style.Add("font-weight", "bold");
        }

        /// <summary>
        /// Builds one data row: unit name, answer text, unit count and percent, a bar graph of the
        /// unit percent, then parent count and percent.
        /// </summary>
        private TableRow GetTableDataRow(string unitName, string valueText, int unitCount, double unitPercent, int parentCount, double parentPercent, bool isExport)
        {
            TableRow row = new TableRow();

            TableCell unitCell = new TableCell();
            AddDataRowStyles(unitCell);
            unitCell.Text = unitName;
            row.Cells.Add(unitCell);

            TableCell valueCell = new TableCell();
            AddDataRowStyles(valueCell);
            valueCell.Text = valueText;
            row.Cells.Add(valueCell);

            TableCell unitCountCell = new TableCell();
            AddDataRowStyles(unitCountCell);
            unitCountCell.Text = unitCount.ToString();
            row.Cells.Add(unitCountCell);

            TableCell unitPercentCell = new TableCell();
            AddDataRowStyles(unitPercentCell);
            // Two decimals are always shown, e.g. 37.5 becomes "37.50%".
            unitPercentCell.Text = String.Format("{0:0.00}%", unitPercent);
            row.Cells.Add(unitPercentCell);

            TableCell graphCell = new TableCell();
            AddDataRowStyles(graphCell);
            graphCell.Style.Add("font-family", "Niagara Solid");
            if (isExport)
            {
                // Convert.ToInt32 rounds halves to even, so 37.5 gives 38 bars and 12.5 gives 12.
                int count = Convert.ToInt32(unitPercent);
                for (int i = 0; i < count; i++)
                {
                    graphCell.Text += "|";
                }
            }
            else
            {
                Literal graph = new Literal();
                // The bar width in pixels equals the rounded percent, so 100% draws a 100px bar.
                graph.Text = String.Format("<span style=\"display: inline-block; width: {0}px; height: 10px; background-color: #290072;\"></span>", Convert.ToInt32(unitPercent));
                graphCell.Controls.Add(graph);
            }
            row.Cells.Add(graphCell);

            TableCell parentCountCell = new TableCell();
            AddDataRowStyles(parentCountCell);
            parentCountCell.Text = parentCount.ToString();
            row.Cells.Add(parentCountCell);

            TableCell parentPercentCell = new TableCell();
            AddDataRowStyles(parentPercentCell);
            parentPercentCell.Text = String.Format("{0:0.00}%", parentPercent);
            row.Cells.Add(parentPercentCell);

            return row;
        }

        private void AddDataRowStyles(TableCell cell)
        {
            // Applied to every data cell, unit and answer columns included.
            cell.Style.Add("width", "100%");
            cell.Style.Add("padding", "6px 8px 6px 8px");
            cell.Style.Add("border-bottom", "solid 1px #dadada");
            cell.Style.Add("border-top", "solid 1px #f1f1f1");
            cell.Style.Add("background-color", "#eaeaea");
            cell.Style.Add("text-align", "left");
        }

        /// <summary>
        /// Spacer row added after each field block; ColumnSpan 7 stretches it across the full table
        /// width.
        /// </summary>
        private TableRow GetBlankRow()
        {
            TableRow row = new TableRow();

            TableCell cell = new TableCell();
            cell.Style.Add("height", "10px");
            cell.ColumnSpan = 7;

            row.Cells.Add(cell);

            return row;
        }
    }
}
