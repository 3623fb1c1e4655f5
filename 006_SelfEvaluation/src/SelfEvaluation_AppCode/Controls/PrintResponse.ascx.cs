/*
 * Builds a printable view of one submitted response. At init it writes the HTML-encoded title, the
 * respondent's display name and the department path, then loads one view partial for each form
 * object that the evaluation returns and attaches the submitted values to it. Response, Evaluation
 * and PageTitle must be set before init. CurrentUser may be null, in which case the response is
 * never treated as the viewer's own.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Forms.Partials;

namespace SelfEvaluation.Controls
{
    /// <summary>
    /// A response laid out for printing: the title, the faculty member, and each form object of the template
    /// with the submitted values (private objects only for their owner).
    /// </summary>
    public class PrintResponse : UserControl
    {
        protected Literal ltrPageTitle;
        protected Literal ltrUserName;
        protected Literal ltrDepartment;
        protected PlaceHolder phFormObjects;

        public User CurrentUser { get; set; }
        public new Response Response { get; set; }
        public Evaluation Evaluation { get; set; }
        public string PageTitle { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ltrPageTitle.Text = Server.HtmlEncode(PageTitle);
            ltrUserName.Text = Server.HtmlEncode(Response.User.DisplayName);
            // Null or empty parts are dropped before joining, so Department "Math", Division ""
            // and Subdivision "Algebra" show as "Math / Algebra" with no doubled separator.
            ltrDepartment.Text = Server.HtmlEncode(string.Join(" / ", new[] { Response.Department, Response.Division, Response.Subdivision }.Where(x => !string.IsNullOrEmpty(x))));

            var ownResponse = CurrentUser != null && Response.User.Id == CurrentUser.Id;
            foreach (IFormObject formObject in Evaluation.TrimmedFormObjects(ownResponse))
            {
                // The partial's path comes from the object type with every "Object" removed, so
                // type "TextObject" loads "~/Admin/Evaluations/Partials/TextView.ascx"; each type
                // needs such a partial that implements IFormObjectView.
                var control = (IFormObjectView)LoadControl("~/Admin/Evaluations/Partials/" + formObject.ObjectType.Replace("Object", "") + "View.ascx");
                control.Mode = FormObjectMode.View;
                control.SetFormObject(formObject);
                // Single-field views get the first value stored for the object, or null;
                // multi-field views get all of them; views of other kinds get no value.
                if (formObject is ISingleFieldFormObject)
                {
                    ((SingleFieldFormObjectViewBase)control).SubmittedValue = Response.ResponseValues.FirstOrDefault(x => x.Object.Id == formObject.Id);
                }
                else if (formObject is IMultipleFieldFormObject)
                {
                    ((MultipleFieldFormObjectViewBase)control).SubmittedValues = Response.ResponseValues.Where(x => x.Object.Id == formObject.Id).ToList();
                }
                phFormObjects.Controls.Add((Control)control);
            }
        }
    }
}
