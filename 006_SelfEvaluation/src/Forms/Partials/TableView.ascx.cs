/*
 * Lays out a table form object as a grid of text fields and turns its posted values back into one
 * response per field. SetFormObject must supply the view model before OnInit, which reads the
 * columns, the row count and the flat Fields list. OnInit writes the header row into ltrTableHead
 * and builds the body as a sequence of literal tags and controls in phFields. In Build mode each
 * cell holds builder markup, in View mode the encoded answer, and in Edit mode a prefilled text
 * box. ParseSubmittedValues later reads Request.Form by each field's id.
 */
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Helpers;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelfEvaluation.Forms.Partials {
    public class TableView : MultipleFieldFormObjectViewBase {
        protected Literal ltrTableHead;
        protected PlaceHolder phFields;

        public TableObject ViewModel { get; set; }

        /// <summary>
        /// Any other object type is ignored and leaves ViewModel unchanged.
        /// </summary>
        public override void SetFormObject(IFormObject formObject) {
            if (formObject is TableObject) {
                ViewModel = (TableObject)formObject;
            }
        }

        /// <summary>
        /// Produces one response per entry in ViewModel.Fields, in list order, whatever the number
        /// of cells the grid renders.
        /// </summary>
        public override List<ResponseValue> ParseSubmittedValues() {
            List<ResponseValue> responseValues = new List<ResponseValue>();
            foreach (TextBoxField field in ViewModel.Fields) {
                string postedValue = FormFieldHelper.GetValueByFieldId(field.Id, Request.Form);
                ResponseValue responseValue = new ResponseValue();
                responseValue.Evaluation = ViewModel.Evaluation;
                responseValue.Object = ViewModel;
                responseValue.Field = field;
                responseValue.StringValue = postedValue;
                responseValues.Add(responseValue);
            }
            return responseValues;
        }

        protected override void OnInit(EventArgs e) {
            // Header cells insert the column titles as given, without encoding.
            ltrTableHead.Text = "<tr>";
            foreach (TableObjectColumn column in ViewModel.Properties.Columns) {
                ltrTableHead.Text += string.Format("<th>{0}</th>", column.Title);
            }
            ltrTableHead.Text += "</tr>";

            // Render table
            int columnCount = ViewModel.Properties.Columns.Count;
            int rowCount = ViewModel.Properties.Rows;

            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++) {
                // Even rows (0, 2, ...) get a plain tr and odd rows get the alternate class, which
                // stripes the table.
                if (rowIndex % 2 == 0) {
                    phFields.Controls.Add(new Literal { Text = "<tr>" });
                }
                else {
                    phFields.Controls.Add(new Literal { Text = "<tr class=\"alternate\">" });
                }

                for (int columnIndex = 0; columnIndex < columnCount; columnIndex++) {
                    // Fields are stored row by row. With 3 columns, row 1, column 2 maps to 1*3+2
                    // = 5, so Fields needs at least Rows times column-count entries.
                    int fieldIndex = (rowIndex * columnCount) + columnIndex;

                    // Only the rightmost cell of each row gets the last class.
                    if (columnIndex == (columnCount - 1)) {
                        phFields.Controls.Add(new Literal { Text = "<td class=\"last\">" });
                    }
                    else {
                        phFields.Controls.Add(new Literal { Text = "<td>" });
                    }

                    // Overwrites each field's width on the shared view model with an integer share
                    // of 690 minus 16. Three columns give 230-16 = 214, and four give 172-16 =
                    // 156. With zero columns this loop body never runs, so no division by zero
                    // occurs.
                    ViewModel.Fields[fieldIndex].Properties.Width = (690 / columnCount) - 16;

                    if (Mode == FormObjectMode.Build) {
                        string fieldMarkup = ViewModel.Fields[fieldIndex].FormBuilderMarkup();
                        Literal ltrField = new Literal();
                        ltrField.Text = fieldMarkup;

                        phFields.Controls.Add(ltrField);
                    }
                    else if (Mode == FormObjectMode.View) {
                        // Answers are matched to the cell by field id. A cell with no match is
                        // left empty.
                        ResponseValue submittedValue = SubmittedValues.Find(x => x.Field.Id == ViewModel.Fields[fieldIndex].Id);
                        if (submittedValue != null) {
                            Literal ltrField = new Literal();
                            // Encode mode HTML-encodes the stored answer when it renders.
                            ltrField.Mode = LiteralMode.Encode;
                            ltrField.Text = submittedValue.StringValue;
                            phFields.Controls.Add(ltrField);
                        }
                    }
                    else if (Mode == FormObjectMode.Edit) {
                        TextBox txtField = new TextBox();
                        txtField.ID = "Field" + ViewModel.Fields[fieldIndex].Id.ToString();
                        txtField.Style.Add("width", ViewModel.Fields[fieldIndex].Properties.Width.ToString() + "px");

                        // A previously submitted answer, if any, prefills the box. Otherwise the
                        // box starts blank.
                        ResponseValue submittedValue = SubmittedValues.Find(x => x.Field.Id == ViewModel.Fields[fieldIndex].Id);
                        if (submittedValue != null) {
                            txtField.Text = submittedValue.StringValue;
                        }

                        phFields.Controls.Add(txtField);
                    }
                    phFields.Controls.Add(new Literal { Text = "</td>" });
                }

                phFields.Controls.Add(new Literal { Text = "</tr>" });
            }
        }

        protected string RequiredIndicatorMarkup() {
            string markup = string.Empty;
            if (ViewModel.Properties.Required) {
                markup += @"<span class=""required-indicator"">*</span>";
            }
            return markup;
        }

        protected string ObjectBoxStyles() {
            string styles = string.Empty;
            // In View mode, an unanswered table collapses to zero height with hidden overflow. Its
            // markup is still rendered but no longer shows.
            if (Mode == FormObjectMode.View && SubmittedValues.Count == 0) {
                styles = string.Format("height: 0px; overflow: hidden;");
            }
            else {
                styles = string.Format("margin-bottom: {0}px;", ViewModel.Properties.BottomMargin);
            }
            return styles;
        }
    }
}
