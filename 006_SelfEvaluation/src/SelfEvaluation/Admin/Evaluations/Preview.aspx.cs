/*
 * Renders an evaluation's form objects for a signed-in user, one user control per object, so the
 * form can be viewed as it will appear. OnInit checks the login, reads evaluationId from the query
 * string and builds the controls, and OnLoad then writes the current user as JSON into a hidden
 * field. The same position-ordered list feeds both the client-side JSON and the server-side
 * controls, so their order matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Configuration;

namespace SelfEvaluation
{
    public class Preview : Page
    {
        protected ScriptManager smTelerik;
        protected PlaceHolder phControls;
        protected HiddenField hfResponseId;
        protected HiddenField hfResponse;
        protected HiddenField hfUser;
        protected Literal ltrPageTitle;
        protected HiddenField hfFormObjectsJson;
        protected PlaceHolder phDoneText;
        protected Literal ltrDoneText;
        protected PlaceHolder phFormObjects;

        private int? evaluationId = null;
        private User currentUser = null;

        /// <summary>
        /// Runs at Init so the dynamically loaded controls exist before view state and posted
        /// values are applied to them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            currentUser = UserSession.Current.LoginUser;

            if (currentUser == null)
            {
                // Redirect with a single argument ends the response, so no later step runs for a
                // visitor without a login.
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }

            evaluationId = Request.QueryString["evaluationId"].ToNullableInt();

            this.LoadObjects(false, null);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Loops in the entity graph are skipped instead of raising an error, and property
            // names are camel-cased for script use.
            hfUser.Value = JsonConvert.SerializeObject(currentUser,
                                                      Formatting.None,
                                                      new JsonSerializerSettings
                                                      {
                                                          ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                                                          ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                                                      });
        }

        private void LoadObjects(bool showAsVoucher, List<ResponseValue> values)
        {
            EvaluationRepository rep = new EvaluationRepository();
            // evaluationId must have a value here; .Value throws on a null id.
            var evaluation = rep.GetById(evaluationId.Value);

            hfFormObjectsJson.Value = JsonHelper.Serialize(evaluation.FormObjects.OrderBy(x => x.Position));

            // Cleared first so a repeated call does not leave duplicate views.
            this.phFormObjects.Controls.Clear();

            foreach (IFormObject formObject in evaluation.FormObjects.OrderBy(x => x.Position))
            {
                // The control path comes from the object type with every "Object" removed, e.g.
                // "FileUploadObject" gives Partials/FileUploadView.ascx; each loaded control must
                // implement IFormObjectView or the casts below throw.
                var objectView = this.LoadControl(string.Format("~/Admin/Evaluations/Partials/{0}View.ascx", formObject.ObjectType.Replace("Object", "")));
                ((Forms.Partials.IFormObjectView)objectView).Mode = FormObjectMode.Edit;
                ((Forms.Partials.IFormObjectView)objectView).SetFormObject(formObject);
                this.phFormObjects.Controls.Add(objectView);
            }
        }
    }
}
