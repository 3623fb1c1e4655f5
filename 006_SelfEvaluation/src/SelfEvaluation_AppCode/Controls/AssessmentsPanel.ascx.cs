/*
 * Builds the assessment question controls for one response when the control initialises, and saves
 * the current user's answer later. OnInit chooses print mode or view mode from the "mode" query
 * string. Both modes look up the workflow steps for the response's owner and response type, take
 * the first step whose step user matches one of User's aliases, and fetch that step user's
 * assessment through the assessments plugin. View mode fills phYourAssessment and
 * phAssessmentsFromOthers, while print mode fills only phAllAssessments. Save repeats the step
 * lookup and reads the answer from the "question03" edit control built during init. User,
 * Response, CanAssess and CanViewAssessments must therefore be set before OnInit runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.ValueTypes;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Plugins;

namespace SelfEvaluation.Controls
{
  public partial class AssessmentsPanel : System.Web.UI.UserControl
  {
    /// <summary>
    /// The viewer; its Aliases are matched by Id against each workflow step's StepUser to find the
    /// step that belongs to them.
    /// </summary>
    public User User { get; set; }
    /// <summary>
    /// The response being assessed; its owner's Id and its ResponseType select the workflow steps.
    /// </summary>
    public Response Response { get; set; }

    /// <summary>
    /// When true, view mode renders the viewer's own assessment with editable question controls in
    /// phYourAssessment.
    /// </summary>
    public Boolean CanAssess { get; set; }
    /// <summary>
    /// When true, view mode renders the other visible assessments, and also a read-only copy of the
    /// viewer's own assessment when CanAssess is false.
    /// </summary>
    public Boolean CanViewAssessments { get; set; }

    public AssessmentsPanel()
    {
      // CanViewAssessments is left at the bool default, which is also false.
      this.CanAssess = false;
    }

    /// <summary>
    /// Building the controls during Init means the dynamically added edit controls exist again on
    /// postback, so posted values can load into them before Save reads the "question03" control.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
      // Determine if the page is in a print mode.  If so, then don't allow editing.
      if ((Request.QueryString["mode"] != null) && (Request.QueryString["mode"] == "print"))
      {
        this.InitInPrintMode();
      }
      else
      {
        // Any other value, including a missing one or "Print" in another case, lands here, since
        // the string comparison is ordinal and case-sensitive.
        this.InitInViewMode();
      }
    }

    /// <summary>
    /// Renders the interactive layout, with the viewer's own assessment (editable or read-only) and
    /// the assessments of others, as allowed by CanAssess and CanViewAssessments.
    /// </summary>
    private void InitInViewMode()
    {
      IAssessmentsPlugin assessmentsPlugin = PluginLoader.GetAssessmentsPlugin();

      // Get the visible assessments, and add them to the list
      List<Assessment> assessments = assessmentsPlugin.GetAssessmentsVisibleByUser(Response, User);

      Assessment usersAssessment = null;

      // get the step for the aliased user
      WorkflowStepRepository repository = new WorkflowStepRepository();
      // Steps are fetched for the response's owner, not for the viewer.
      List<WorkflowStep> steps = repository.GetWorkflowStepsForResponse(Response.User.Id, Response.ResponseType);

      // Returns the first step whose StepUser Id equals any alias Id, or null when none match; if
      // several steps match, only the first is used.
      WorkflowStep usersStep = steps.FirstOrDefault(x => User.Aliases.Count(y => y.Id == x.StepUser.Id) > 0);

      if (usersStep != null)
      {
        // usersAssessment stays null when the viewer has no step on this response.
        usersAssessment = assessmentsPlugin.GetAssessmentOfResponseFromUser(this.Response, usersStep.StepUser);
      }

      if (this.CanAssess == true)
      {
        // Editing relies on usersAssessment being non-null, since the helper reads its question
        // and answer fields directly.
        LoadQuestionControlsFromAssessment(usersAssessment, QuestionMode.Edit, phYourAssessment);
      }

      if (this.CanViewAssessments == true)
      {
        // Determine which assessments should be displayed in "other assessments", and then load controls for them.
        List<Assessment> otherAssessments = assessments.FindAll(delegate(Assessment assessment)
          {
            // With no own assessment, every visible assessment counts as another's; otherwise only
            // the one with the same Id is dropped. Example: visible Ids 4, 7 and 9 with own Id 7
            // leave 4 and 9.
            return ((usersAssessment == null) || (assessment.Id != usersAssessment.Id));
          });

        if (otherAssessments.Count > 0)
        {
          pnlAssessmentsFromOthers.Visible = true;
          foreach (Assessment currentAssessment in otherAssessments)
          {
            Literal ltrAssessmentTopHtml = new Literal();
            // The format string has no placeholders, so this is just the two opening divs.
            ltrAssessmentTopHtml.Text = string.Format("<div class=\"assessmentBox\">" +
                                                        "<div class=\"assessmentBoxIn\">");
            phAssessmentsFromOthers.Controls.Add(ltrAssessmentTopHtml);

            Literal ltrHeading = new Literal();
            ltrHeading.Text = string.Format("<div class=\"heading\">{0} - {1}</div>",
              currentAssessment.User.DisplayName,
              currentAssessment.ModifiedOn.Value.ToString("MM/dd/yyyy hh:mm tt"));
            phAssessmentsFromOthers.Controls.Add(ltrHeading);

            // In View mode the question controls get no fixed ID, so several assessments can share
            // one placeholder without ID clashes.
            LoadQuestionControlsFromAssessment(currentAssessment, QuestionMode.View, phAssessmentsFromOthers);

            Literal ltrAssessmentBottomHtml = new Literal();
            ltrAssessmentBottomHtml.Text = "</div></div>";
            phAssessmentsFromOthers.Controls.Add(ltrAssessmentBottomHtml);
          }
        }
        else
        {
          this.pnlAssessmentsFromOthers.Visible = false;
        }

        // make sure we're actually viewing our assessment for this user
        if (this.CanAssess == false)
        {
          // When the viewer can only view, their own assessment is shown read-only, or its panel
          // is hidden if there is none.
          if (usersAssessment == null)
          {
            this.pnlYourAssessment.Visible = false;
          }
          else
          {
            // Add the HTML to the beginning of that response
            Literal ltrAssessmentTopHtml = new Literal();
            ltrAssessmentTopHtml.Text = string.Format("<div class=\"assessmentBox\">" +
                                                        "<div class=\"assessmentBoxIn\">");
            phYourAssessment.Controls.Add(ltrAssessmentTopHtml);

            // With no ModifiedOn, only the empty box divs are emitted, without a heading or
            // questions.
            if (usersAssessment.ModifiedOn != null)
            {
              // Add the heading for the assessment
              Literal ltrHeading = new Literal();
              ltrHeading.Text = string.Format("<div class=\"heading\">{0} - {1}</div>",
                usersAssessment.User.DisplayName,
                usersAssessment.ModifiedOn.Value.ToString("MM/dd/yyyy hh:mm tt"));
              phYourAssessment.Controls.Add(ltrHeading);

              // Now add the assessment itself.
              LoadQuestionControlsFromAssessment(usersAssessment as Assessment, QuestionMode.View, phYourAssessment);
            }

            // Add the closing divs
            Literal ltrAssessmentBottomHtml = new Literal();
            ltrAssessmentBottomHtml.Text = "</div></div>";
            phYourAssessment.Controls.Add(ltrAssessmentBottomHtml);
          }
        }
      }
      else
      {
        // Without view rights, only the edit panel may remain, and only when CanAssess is true.
        this.pnlAssessmentsFromOthers.Visible = false;
        if (this.CanAssess == false)
        {
          this.pnlYourAssessment.Visible = false;
        }
      }

      // The print-only panel is always hidden in view mode.
      this.pnlAllAssessments.Visible = false;
    }

    /// <summary>
    /// Renders every visible assessment read-only into phAllAssessments and hides the two view-mode
    /// panels.
    /// </summary>
    private void InitInPrintMode()
    {
      IAssessmentsPlugin assessmentsPlugin = PluginLoader.GetAssessmentsPlugin();
      List<Assessment> assessments = assessmentsPlugin.GetAssessmentsVisibleByUser(Response, User);
      Assessment usersAssessment = null;

      WorkflowStepRepository repository = new WorkflowStepRepository();
      List<WorkflowStep> steps = repository.GetWorkflowStepsForResponse(Response.User.Id, Response.ResponseType);
      WorkflowStep usersStep = steps.FirstOrDefault(x => User.Aliases.Count(y => y.Id == x.StepUser.Id) > 0);

      if (usersStep != null)
      {
        usersAssessment = assessmentsPlugin.GetAssessmentOfResponseFromUser(this.Response, usersStep.StepUser as User);
      }

      foreach (Assessment assessment in assessments)
      {
        Literal ltrAssessmentTopHtml = new Literal();
        ltrAssessmentTopHtml.Text = "<div class=\"assessmentBox\">" +
          "<div class=\"assessmentBoxIn\">";
        phAllAssessments.Controls.Add(ltrAssessmentTopHtml);

        Literal ltrHeading = new Literal();
        ltrHeading.Text = string.Format("<div class=\"heading\">{0} - {1}</div>",
          assessment.User.DisplayName,
          assessment.ModifiedOn.Value.ToString("MM/dd/yyyy hh:mm tt"));
        phAllAssessments.Controls.Add(ltrHeading);

        LoadQuestionControlsFromAssessment(assessment, QuestionMode.View, phAllAssessments);

        Literal ltrAssessmentBottomHtml = new Literal();
        ltrAssessmentBottomHtml.Text = "</div></div>";
        phAllAssessments.Controls.Add(ltrAssessmentBottomHtml);
      }
      this.pnlYourAssessment.Visible = false;
      this.pnlAssessmentsFromOthers.Visible = false;
      // The print panel is shown only when at least one assessment is visible.
      if (assessments.Count > 0)
      {
        this.pnlAllAssessments.Visible = true;
      }
      else
      {
        this.pnlAllAssessments.Visible = false;
      }
    }
    
    /// <summary>
    /// Writes the posted answer into the viewer's assessment and persists it; the "question03" edit
    /// control must have been built in this request, which needs CanAssess in view mode.
    /// </summary>
    public void Save()
    {
      IAssessmentsPlugin assessmentsPlugin = PluginLoader.GetAssessmentsPlugin();
      Assessment usersAssessment = null;

      // get the step for the aliased user
      WorkflowStepRepository repository = new WorkflowStepRepository();
      List<WorkflowStep> steps = repository.GetWorkflowStepsForResponse(Response.User.Id, Response.ResponseType);

      // The same lookup as at init; if the viewer no longer matches any step, nothing is saved.
      WorkflowStep usersStep = steps.FirstOrDefault(x => User.Aliases.Count(y => y.Id == x.StepUser.Id) > 0);

      // make sure the response is still the users to edit
      if (usersStep != null) 

      {
        usersAssessment = assessmentsPlugin.GetAssessmentOfResponseFromUser(this.Response, usersStep.StepUser);
        // Check question 3 (used to be question 5)
        if (usersAssessment.Question03 != null)
        {
          // FindControl finds this control only because an ID is assigned in Edit mode; the answer
          // is copied only when the assessment has a question 3.
          IAssessmentQuestionControl question3 = (IAssessmentQuestionControl)this.phYourAssessment.FindControl("question03");
          usersAssessment.AnswerToQuestion03 = question3.Answer;
        }

        // An Id of 0 marks an assessment that has not been stored yet, so CreatedOn is set on the
        // first save only, while ModifiedOn is refreshed on every save.
        if (usersAssessment.Id == 0)
        {
          usersAssessment.CreatedOn = DateTime.Now;
        }
        usersAssessment.ModifiedOn = DateTime.Now;

        // Save and Commit run inside a single unit of work, which is disposed at the end of the
        // using block.
        using (UnitOfWork unitOfWork = UnitOfWork.Start())
        {
          AssessmentRepository repo = new AssessmentRepository();
          repo.Save(usersAssessment);
          unitOfWork.Commit();
        }
      }
    }

    #region Helper Methods
    /// <summary>
    /// Wraps the assessment's questions in an ordered list whose CSS class depends on the mode,
    /// adding one question control for each non-null question, picked by question type.
    /// </summary>
    private void LoadQuestionControlsFromAssessment(Assessment assessment, QuestionMode mode, Control parentControl)
    {
      Literal ltrAssessmentTopHtml = new Literal();
      if (mode == QuestionMode.Edit)
      {
        ltrAssessmentTopHtml.Text = "<ol class=\"assessmentEdit\">";
      }
      else
      {
        ltrAssessmentTopHtml.Text = "<ol class=\"assessmentView\">";
      }
      parentControl.Controls.Add(ltrAssessmentTopHtml);

      // Both dictionaries are keyed by control ID; a new question needs an entry in each, because
      // answers[controlId] throws KeyNotFoundException for a missing key.
      Dictionary<string, IAssessmentQuestion> questions = new Dictionary<string, IAssessmentQuestion>()
          {
            { "question03", assessment.Question03 },
          };

      Dictionary<string, string> answers = new Dictionary<string, string>()
          {
            { "question03", assessment.AnswerToQuestion03 },
          };

      foreach (string controlId in questions.Keys)
      {
        // Get the question and answer for the question.
        IAssessmentQuestion question = questions[controlId];

        // Get the answer text
        string answer = answers[controlId];

        // A null question gets no control, and Save likewise skips it.
        if (question != null)
        {
          // If we're dealing with a freetext question or a single answer question, load up a single answer control for it.
          if ((question is SingleAnswerAssessmentQuestion))
          {
            SingleAnswerAssessmentQuestionControl ctrl = (SingleAnswerAssessmentQuestionControl)this.LoadControl("~/Controls/SingleAnswerAssessmentQuestionControl.ascx");

            if (mode == QuestionMode.Edit)
            {
              // Only edit controls get a fixed ID, which is the name Save looks up through
              // FindControl.
              ctrl.ID = controlId;
            }

            ctrl.Question = (SingleAnswerAssessmentQuestion)question;
            ctrl.Answer = answer;
            ctrl.Mode = mode;

            parentControl.Controls.Add(ctrl);
          }
          else if (question is SingleAnswerWithDetailsAssessmentQuestion)
          {
            SingleAnswerWithDetailsAssessmentQuestionControl ctrl = (SingleAnswerWithDetailsAssessmentQuestionControl)this.LoadControl("~/Controls/SingleAnswerWithDetailsAssessmentQuestionControl.ascx");

            if (mode == QuestionMode.Edit)
            {
              ctrl.ID = controlId;
            }

            ctrl.Question = (SingleAnswerWithDetailsAssessmentQuestion)question;
            ctrl.Answer = answer;
            ctrl.Mode = mode;

            parentControl.Controls.Add(ctrl);
          }
          else if (question is FreeTextAssessmentQuestion)
          {
            FreeTextAssessmentQuestionControl ctrl = (FreeTextAssessmentQuestionControl)this.LoadControl("~/Controls/FreeTextAssessmentQuestionControl.ascx");

            if (mode == QuestionMode.Edit)
            {
              ctrl.ID = controlId;
            }

            ctrl.Question = (FreeTextAssessmentQuestion)question;
            ctrl.Answer = answer;
            ctrl.Mode = mode;

            parentControl.Controls.Add(ctrl);
          }
        }
      }

      Literal ltrAssessmentBottomHtml = new Literal()
      {
        Text = "</ol>"
      };
      parentControl.Controls.Add(ltrAssessmentBottomHtml);
    }
    #endregion
  }
}
