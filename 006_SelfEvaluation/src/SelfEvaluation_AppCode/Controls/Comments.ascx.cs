using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using SelfEvaluation.Helpers;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Controls
{
  public partial class Comments : System.Web.UI.UserControl
  {
    public Response Response { get; set; }
    public User CurrentUser { get; set; }
    public CommentDirection Direction { get; set; }
    public bool CanComment { get; set; }
    public bool CanViewComments { get; set; }
    public bool HasUnsavedComment
    {
      get { return (System.String.IsNullOrEmpty(tbCommentText.Text.Trim())  == false);} 
    }
    public string Title
    {
      get
      {
        if (Direction == CommentDirection.Down) return "Comments for Faculty Member";
        else if (Direction == CommentDirection.Up) return "Reviewer Comments";
        else return string.Empty;
      }
    }

    private WorkflowStep userStep = null;
    private List<Comment> trimmedComments = new List<Comment>();

    public Comments()
    {
      CanComment = false;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      if ((Response != null) && (this.CanViewComments == true))
      {
        WorkflowStepRepository repository = new WorkflowStepRepository();
        List<WorkflowStep> steps = repository.GetWorkflowStepsForResponse(Response.User.Id, Response.ResponseType);

        // get the comments for this response
        CommentRepository commentRepository = new CommentRepository();
        List<Comment> comments = commentRepository.CommentsForResponse(Response.Id, this.Direction);

        // if this user is a faculty administrator, get the step from the list that the user is the administrator for
        if (CurrentUser.UserType == "Faculty Administrator")
        {
          foreach (User alias in CurrentUser.Aliases)
          {
            WorkflowStep testStep = steps.FirstOrDefault(x => x.StepUser.Id == alias.Id);
            if (testStep != null) userStep = testStep;
          }
        }
        else
        {
          userStep = steps.FirstOrDefault(x => x.StepUser.Id == CurrentUser.Id);
        }


        // trim any comments from steps after the next step of the user
        foreach (Comment comment in comments)
        {
          WorkflowStep returnStep = steps.FirstOrDefault(x => x.StepUser.Id == comment.User.Id);
          if (this.Direction == CommentDirection.Down)
          {
            if ((userStep != null && returnStep != null) && (userStep.Position <= returnStep.Position))
              trimmedComments.Add(comment);
          }
          else if (this.Direction == CommentDirection.Up)
          {
            if (Response.Status == "Completed" || CurrentUser.UserType == "System Administrator")
            {
              trimmedComments.Add(comment);
            }
            else if (Response.User.Id == CurrentUser.Id && comment.VisibleToFacultyMember)
            {
              trimmedComments.Add(comment);
            }
            else if (userStep != null && returnStep != null && userStep.Position >= returnStep.Position)
              trimmedComments.Add(comment);
          }
        }
        // check for a comment from this user
        Comment userComment = null;
        userComment = comments.FirstOrDefault(x => userStep != null && x.User.Id == userStep.StepUser.Id);

        hfResponseId.Value = Response.Id.ToString();
        rptComments.DataSource = trimmedComments.Where(x => (x.Status == CommentStatus.Submitted) || (userComment != null && x.Id == userComment.Id)).OrderByDescending(x => x.ModifiedOn); 
        rptComments.DataBind();

        // show the comment input area if the step is current
        if (CanComment == true && userComment == null)
          commentInput.Style.Add(HtmlTextWriterStyle.Display, "table-row");
        else
          commentInput.Style.Add(HtmlTextWriterStyle.Display, "none");
      }
      else
      {
        // Hide this control
        this.Visible = false;
      }

    }

    public void Save()
    {
      WorkflowStepRepository repository = new WorkflowStepRepository();
      List<WorkflowStep> steps = repository.GetWorkflowStepsForResponse(Response.User.Id, Response.ResponseType);

      User enteringUser = null;

      // If this user is a faculty administrator, get the step from the list that the user is the administrator for
      // and get the comment that corresponds to the user they are signed in as.
      if (CurrentUser.UserType == "Faculty Administrator")
      {
        // Get the faculty administrator for the step in which the response is currently in
        WorkflowStep responseStep = steps.FirstOrDefault(x => x.Position == Response.WorkflowPosition);

        enteringUser = (responseStep == null) ? null : CurrentUser.Aliases.FirstOrDefault(x => x.Id == responseStep.StepUser.Id);
        // if not, somehow things got out of sync, so just assign the entering user that the administrator has permission to enter relating to any step and cross fingers
        if (enteringUser == null) 
        {
          foreach (User alias in CurrentUser.Aliases)
          {
            WorkflowStep testStep = steps.FirstOrDefault(x => x.StepUser.Id == alias.Id);
            if (testStep != null) enteringUser = alias;
          }
        }
      }
      else
      {
        enteringUser = CurrentUser;
      }
      
      // Faculty member might not have a matching step for comments
      
      using (UnitOfWork unitOfWork = UnitOfWork.Start())
      {
        CommentRepository repo = new CommentRepository();
        CommentRevisionRepository revRepo = new CommentRevisionRepository();

        // also get the comment that the user is signed in as from the response
        Comment comment = null;

        if (StringExtensions.IsNullOrEmpty(hfCommentId.Value))
        {
          comment = new Comment();
          comment.User = enteringUser;
          comment.Response = Response;
          comment.Status = CommentStatus.Saved;
          comment.Direction = Direction;
          comment.CreatedOn = DateTime.Now;
          comment.ModifiedOn = comment.CreatedOn;
          comment.Text = tbCommentText.Text;
          repo.Save(comment);

          CommentRevision revision = new CommentRevision();
          revision.Comment = comment;
          revision.Response = comment.Response;
          revision.User = comment.User;
          revision.Status = CommentStatus.Saved;
          revision.Direction = comment.Direction;
          revision.Text = tbCommentText.Text;
          revision.Timestamp = comment.CreatedOn;
          revRepo.Save(revision);
        }
        else
        {
          comment = repo.GetById(SimpleTypeExtensions.ToInt(hfCommentId.Value));
          if (enteringUser == null || comment.User.Id != enteringUser.Id) return;
          if (comment.Status == CommentStatus.Saved)
          {
            comment.Status = CommentStatus.Saved;
            comment.Text = tbCommentText.Text;
            comment.ModifiedOn = DateTime.Now;
            repo.Save(comment);
          }

          CommentRevision revision = new CommentRevision();
          revision.Comment = comment;
          revision.Response = comment.Response;
          revision.User = comment.User;
          revision.Status = CommentStatus.Saved;
          revision.Direction = comment.Direction;
          revision.Text = tbCommentText.Text;
          revision.Timestamp = DateTime.Now;
          revRepo.Save(revision);
        }

        unitOfWork.Commit();
      }

    }

    public void rptComments_ItemDataBound(Object Sender, RepeaterItemEventArgs e)
    {
      Comment comment = (Comment)e.Item.DataItem;
      Literal ltrComment = (Literal)e.Item.FindControl("ltrComment");
      if (comment.Revisions.FirstOrDefault().Status == CommentStatus.Saved)
      {
        // use the revision
        ltrComment.Text = comment.Revisions.FirstOrDefault().Text;
      }
      else
      {
        ltrComment.Text = comment.Text;
      }

      LinkButton lbEdit = (LinkButton)e.Item.FindControl("lbEdit");

      // Only display the edit button if it matches the user currently being edited as.
      if ((userStep != null && userStep.StepUser.Id == comment.User.Id) && 
          (userStep.Position == Response.WorkflowPosition))
      {
        lbEdit.Visible = true;
      }
      else
      {
        lbEdit.Visible = false;
      }

      HyperLink hlDelete = (HyperLink)e.Item.FindControl("hlDelete");
      if (CurrentUser.UserType == "System Administrator")
      {
        hlDelete.Visible = true;
      }
      else
      {
        hlDelete.Visible = false; ;
      }

    }

    /// <summary>
    /// Checks whether the user is required to enter a comment and has not
    /// </summary>
    /// <param name="source"></param>
    /// <param name="args"></param>
    protected void ValidateRequiredComments(object source, ServerValidateEventArgs args)
    {
      // Validate only if we need it.
      if (CanComment == true)
      {
        // test if there is text entered in the box now
        if ((StringExtensions.IsNotNullOrEmpty(tbCommentText.Text)) ||
            // or if this step already has a comment
            (trimmedComments.Any(c => c.User.Id == CurrentUser.Id ||
            CurrentUser.Aliases.Any(a => c.User.Id == a.Id))))
        {
          args.IsValid = true;
        }
        else
        {
          args.IsValid = false;
        }
      }
      else
      {
        args.IsValid = true;
      }
    }

    /// <summary>
    /// Required so that the dates are rendered in the same format as they were within the Grid for testing.  No idea why they aren't
    /// in this case.
    /// </summary>
    /// <param name="dateToFormat"></param>
    /// <returns></returns>
    protected string FormatDate(Object dateToFormat)
    {
      return FormValue.ToNullableDateTime(dateToFormat.ToString()).Value.ToString("MM/dd/yyyy hh:mm tt");
    }
  }
}
