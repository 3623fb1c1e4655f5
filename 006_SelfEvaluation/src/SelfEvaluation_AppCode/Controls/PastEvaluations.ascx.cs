/*
 * Builds the list in OnPreRender, after the host page has handled its events and set Response and
 * User; if either is null, nothing is rendered.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Controls
{
    /// <summary>
    /// Links to the user's responses of earlier years, beside the response being viewed.
    /// </summary>
    public class PastEvaluations : UserControl
    {
        protected PlaceHolder phPastEvaluations;

        public new Response Response { get; set; }
        public User User { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Response == null || User == null)
            {
                return;
            }

            // Keeps only responses of strictly earlier years, newest first, so another response
            // from the same year as the one shown is left out.
            var past = new ResponseRepository().GetResponsesForUser(User.Id)
                .Where(r => r.Id != Response.Id && r.Evaluation.Year < Response.Evaluation.Year)
                .OrderByDescending(r => r.Evaluation.Year)
                .ToList();

            // The list opens only when there are entries, matching the closing tag added below;
            // with none, a single message paragraph is written.
            phPastEvaluations.Controls.Add(new Literal { Text = past.Count == 0 ? "<p>No earlier evaluations.</p>" : "<ul>" });
            foreach (var response in past)
            {
                phPastEvaluations.Controls.Add(new Literal { Text = "<li>" });
                // Each link opens the past response in popup mode in a new window, labelled with
                // its year and its status in brackets.
                phPastEvaluations.Controls.Add(new HyperLink
                {
                    Text = string.Format("{0} ({1})", response.Evaluation.Year, response.Status),
                    NavigateUrl = string.Format("~/ViewResponse.aspx?responseId={0}&mode=popup", response.Id),
                    Target = "_blank"
                });
                phPastEvaluations.Controls.Add(new Literal { Text = "</li>" });
            }
            if (past.Count > 0)
            {
                phPastEvaluations.Controls.Add(new Literal { Text = "</ul>" });
            }
        }
    }
}
