/*
 * Renders one form object posted as JSON: it deserializes the formObject field, loads the view
 * control named after its ObjectType with "Object" removed, sets Build mode and the object, then
 * adds it to the page.
 */
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Helpers;
using System;
using System.Web.UI;

namespace SelfEvaluation.Forms
{
    public partial class RenderObject : System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            // Inputs
            IFormObject formObject = FormObjectHelper.DeserializeFromJson(Request.Form["formObject"]);
            
            // Render object
            Control objectView = this.LoadControl(String.Format("~/Admin/Evaluations/Partials/{0}View.ascx", formObject.ObjectType.Replace("Object", "")));

            ((Partials.IFormObjectView)objectView).Mode = FormObjectMode.Build;
            ((Partials.IFormObjectView)objectView).SetFormObject(formObject);
            this.Controls.Add(objectView);
        }
    }
}
