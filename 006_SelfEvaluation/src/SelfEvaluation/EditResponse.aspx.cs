/*
 * Runs an ASP.NET Web Forms page on which the logged-in owner of an evaluation response edits it.
 * OnInit loads the response named by the responseId query string and checks ownership and workflow
 * step. It then builds one edit view per form object into phFormObjects. OnLoad answers AJAX
 * autosaves posted with action=SaveValues with a JSON reply, and the button handlers save and
 * redirect. SaveResponse merges each view's parsed values into the response, writes audit entries,
 * guards against blank autosaves, restores text that was wiped, and commits. The response,
 * currentUser and formAction fields are set in OnInit and read by every later step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Domain.Util;
using SelfEvaluation.Forms.Partials;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;
using SelfEvaluation.Domain.Dto;
using SelfEvaluation.Configuration;

namespace SelfEvaluation
{
  public partial class EditResponse : System.Web.UI.Page
  {
    /// <summary>
    /// Stays null when no id is given; OnLoad checks this before using it.
    /// </summary>
    Response response = null;
    User currentUser = null;
    /// <summary>
    /// Posted "action" form value; "SaveValues" marks an AJAX autosave and changes how both OnLoad
    /// and SaveResponse behave.
    /// </summary>
    string formAction = null;

    /// <summary>
    /// Dynamic views are built here rather than in OnLoad because ASP.NET needs controls added
    /// early to receive posted values and raise button events on postback.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
      currentUser = UserSession.Current.LoginUser;

      if (currentUser == null)
      {
        // Redirect(string) ends the request by default, so the code below runs only for a
        // logged-in user.
        Response.Redirect(String.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
      }

      // Get the id of the response we are supposed to be editing
      formAction = Request.Form["action"];

      // A null id leads to the "no response id" message branch below.
      int? rid = Request.QueryString["responseId"].ToNullableInt();
      if (rid != null)
      {
        // Load the response, and make sure that the logged in user is the one
        // assigned to this response.
        ResponseRepository rr = new ResponseRepository();
        response = rr.GetById((int)rid);

        // Only the assigned user may edit; anyone else gets the message and a hidden form.
        if (response.User.Id == UserSession.Current.LoginUser.Id)
        {
          // Is this editable?
          if (response.WorkflowTask == "Submit" ||
              response.WorkflowTask == "Revise")
          {
            // Only the Submit and Revise workflow steps build the edit form; any other step hides
            // phControls, which also makes OnLoad return early.
            PopulateControls();
          }
          else
          {
            // Show thing cannot be edited
            Literal ltrMessage = new Literal();
            ltrMessage.Text = "Your evaluation cannot be edited futher because it has been submitted for review.";
            phErrorText.Controls.Add(ltrMessage);
            phControls.Visible = false;
            phErrors.Visible = true;
          }
        }
        else
        {
          // Show no view rights, stop
          Literal ltrMessage = new Literal();
          ltrMessage.Text = "This is not your evaluation, so you cannot edit it.  To comment on or assess another users evaluation, go to your queue and select the view option for that evaluation.";
          phErrorText.Controls.Add(ltrMessage);
          phControls.Visible = false;
          phErrors.Visible = true;
        }

        // The auto-populate row is offered only on the first, non-postback view of a response
        // still "Not Started"; the copy-from-primary button only on Secondary responses.
        if (response.Status != "Not Started" || IsPostBack) rwAutoPopulate.Visible = false;
        if (response.ResponseType != "Secondary") btnUsePrimary.Visible = false;
      }
      else
      {
        // Show no response specified
        Literal ltrMessage = new Literal();
        ltrMessage.Text = "No response id specified, so there is nothing to display.";
        phErrorText.Controls.Add(ltrMessage);
        phControls.Visible = false;
        phErrors.Visible = true;
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      // Nothing to serialize or save when loading failed or an error message is shown instead of
      // the form.
      if (response == null || !phControls.Visible)
        return;

      // These hidden fields hand the response id, the response and the user to client script as
      // JSON.
      hfResponseId.Value = response.Id.ToString();
      hfResponse.Value = JsonHelper.Serialize(new ResponseDto(response));
      hfUser.Value = JsonHelper.Serialize(new UserDto(currentUser));

      // An autosave post saves, writes a JSON status object and ends the request so no page markup
      // follows the JSON.
      if (formAction == "SaveValues")
      {
        JsonResponse actionResponse = new JsonResponse();
        try
        {
          SaveResponse();

          actionResponse.Status = "ok";
          actionResponse.Message = "Response saved successfully";
        }
        catch (Exception error)
        {
          // Any failure in SaveResponse, including the wrapped CV upload error, becomes status
          // "error" with its message.
          actionResponse.Status = "error";
          actionResponse.Message = error.Message;
        }
        Response.Write(JsonHelper.Serialize(actionResponse));
        Response.End();
      }
    }

    protected void btnUseLastYear_Click(object sender, EventArgs e)
    {
      ResponseRepository rr = new ResponseRepository();
      // Sorting newest year first makes FirstOrDefault pick the most recent earlier year; e.g.
      // editing 2020 with same-type responses for 2019 and 2018 picks 2019.
      List<Response> allResponses = rr.GetResponsesForUser(response.User.Id).OrderByDescending(x => x.Evaluation.Year).ThenBy(x => x.ResponseType).ToList();

      Response lastYear = allResponses.FirstOrDefault(x => x.ResponseType == response.ResponseType && x.Evaluation.Year < response.Evaluation.Year);
      if (lastYear != null)
      {
        // Replaces the current response's values with copies mapped onto this year's form objects.
        AutoPopulateResponseValues(lastYear, response);
      }

      // Views were built in OnInit with the old values, so they are rebuilt to show the copied
      // ones.
      PopulateControls();
    }

    protected void btnUsePrimary_Click(object sender, EventArgs e)
    {
      ResponseRepository rr = new ResponseRepository();
      List<Response> allResponses = rr.GetResponsesForUser(response.User.Id);

      // Looks for the same user's Primary response in the same evaluation year.
      Response primary = allResponses.FirstOrDefault(x => x.ResponseType == "Primary" && response.Evaluation.Year == x.Evaluation.Year);
      if (primary != null)
      {
        AutoPopulateResponseValues(primary, response);
      }

      PopulateControls();
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
      SaveResponse();
      // Redirecting to the same URL turns the postback into a fresh GET, so the form shows the
      // saved state.
      Response.Redirect(Request.RawUrl);
    }

    protected void btnSaveAndClose_Click(object sender, EventArgs e)
    {
      SaveResponse();
      Response.Redirect("~/FacultyProfile.aspx");
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
      SaveResponse();
      IWorkflowPlugin workflow = PluginLoader.GetWorkflowPlugin();
      // The workflow plugin advances the response only after its values have been saved.
      workflow.MoveToNextStep(response, currentUser.AliasOrSelf);

      Response.Redirect("~/FacultyProfile.aspx");
    }

    private void PopulateControls()
    {
      EvaluationRepository er = new EvaluationRepository();
      Evaluation evaluation = er.GetById(response.Evaluation.Id);
      ltrPageTitle.Text = this.EvaluationTitle(evaluation.Year);

      // Populate the response form
      phFormObjects.Controls.Clear();
      // The flag tells TrimmedFormObjects whether the current user owns the response.
      foreach (IFormObject formObject in evaluation.TrimmedFormObjects(response.User.Id == currentUser.Id))
      {
        Type objectType = FormObjectHelper.GetFormObjectTypeFromString(formObject.ObjectType);

        // Create an intance of the correct view and tell it to display the value
        Control view = LoadControl(String.Format("~/Admin/Evaluations/Partials/{0}View.ascx", formObject.ObjectType.Replace("Object", "")));
        ((IFormObjectView)view).Mode = FormObjectMode.Edit;
        ((IFormObjectView)view).SetFormObject(formObject);

        // Single-field views get the first value stored for their object; multi-field views get
        // every value for it.
        if (formObject is ISingleFieldFormObject)
          ((SingleFieldFormObjectViewBase)view).SubmittedValue = response.ResponseValues.FirstOrDefault(x => x.Object.Id == formObject.Id);
        else if (formObject is IMultipleFieldFormObject)
          ((MultipleFieldFormObjectViewBase)view).SubmittedValues = response.ResponseValues.Where(x => x.Object.Id == formObject.Id).ToList();

        // The order of views in phFormObjects is the order SaveResponse later walks them.
        phFormObjects.Controls.Add(view);
      }

      // Populate the curriculum vitae section
      if (String.IsNullOrEmpty(response.CvFileName))
      {
        // With no CV file name the "no CV" notice shows and the link is hidden; otherwise the link
        // points at the file store's URL.
        phNoCurriculumVitaeTop.Visible = true;

        hlCurriculumVitae.Visible = false;
      }
      else
      {
        phNoCurriculumVitaeTop.Visible = false;

        IFileStore fileStorePlugin = PluginLoader.GetFileStorePlugin();
        UploadedFileInfo fileInfo = fileStorePlugin.GetCurriculumVitaeFileInfo(response);

        hlCurriculumVitae.NavigateUrl = fileInfo.Url;
        hlCurriculumVitae.Visible = true;
      }

      // Comments pane
      IPrivilegeManager privilegeManager = PluginLoader.GetPrivilegeManagerPlugin();
      // The privilege plugin decides whether the comments pane lets this user add or see downward
      // comments.
      ResponsePrivileges privileges = privilegeManager.GetUserPrivilegesForResponse(currentUser.AliasOrSelf, response);

      downwardComments.CanComment = privileges.Has(ResponsePrivilege.CommentDownward);
      downwardComments.CanViewComments = privileges.Has(ResponsePrivilege.ViewDownwardComments);
      downwardComments.Response = response;
      downwardComments.CurrentUser = currentUser;
      downwardComments.Direction = CommentDirection.Down;

      // Bottom controls
      IWorkflowPlugin workflow = PluginLoader.GetWorkflowPlugin();
      // The workflow supplies the next-step label, and both submit buttons share it.
      btnSubmitTop.Text = workflow.GetNextStepButtonText(response, currentUser.AliasOrSelf);
      btnSubmitBottom.Text = btnSubmitTop.Text;
    }

    private void ParseValues()
    {
      // Clear values first
      response.ResponseValues.Clear();

      foreach (IFormObjectView view in phFormObjects.Controls)
      {
        if (view is SingleFieldFormObjectViewBase)
        {
          ResponseValue dirtyValue = ((SingleFieldFormObjectViewBase)view).ParseSubmittedValue();

          if (view is FileUploadView)
          {
            String res = ((FileUploadView)view).SaveUploadedFile(response, dirtyValue);
            if (!String.IsNullOrEmpty(res))
            {
              if (dirtyValue != null)
                dirtyValue.StringValue = res;
            }
          }

          response.AddResponseValue(dirtyValue);
        }
        else if (view is MultipleFieldFormObjectViewBase)
        {
          var listOfValues = ((MultipleFieldFormObjectViewBase)view).ParseSubmittedValues();

          foreach (ResponseValue rv in listOfValues)
          {
            response.AddResponseValue(rv);
          }
        }
      }
    }

    /// <summary>
    /// Saves the posted form into the response; the raw-form audit is written first, before any
    /// parsing, then values are merged, guarded and committed.
    /// </summary>
    private void SaveResponse()
    {
      // Save the raw form submission
      SaveRawFormValues();

      if (response.Status == "Not Started")
      {
        // The first save moves the status on, which also hides the auto-populate row on later
        // loads.
        response.Status = "In Progress";
      }

      // The persisted flag is what GetShownAutoSaveMessage later reports to the page.
      if (formAction == "SaveValues")
      {
        // We have done an ajax save
        response.ShownAutoSaveMessage = true;
      }

      if (downwardComments.HasUnsavedComment)
      {
        // Pending comment text is saved along with the response.
        downwardComments.Save();
      }

      // ----------------------------------------------------------------------------
      // The following entangled logic is to not save a response if the user has
      // managed to strip out everything from his submission. This happens rarely,
      // but on a regular basis, most likely as a result of some badly configured
      // browser interference. See TFS bug #3141435.
      //
      // Future updates should consider whether or not this needs updating, and if
      // caution should be thrown to the wind to try to improve the overall quality
      // of the data.

      // Save a copy of the existing response values
      List<ResponseValue> existingValues = response.ResponseValues.Select(rv => new ResponseValue { Field = rv.Field, StringValue = rv.StringValue }).ToList();

      // existingValues, taken just above before merging, copies only Field and StringValue, which
      // is all FormLostValues and RestoreLostValues compare.
      foreach (IFormObjectView view in phFormObjects.Controls)
      {
        if (view is SingleFieldFormObjectViewBase)
        {
          ResponseValue dirtyValue = ((SingleFieldFormObjectViewBase)view).ParseSubmittedValue();

          // Values are matched to stored ones by field id, so an existing entity is updated in
          // place rather than duplicated.
          ResponseValue responseValue = response.ResponseValues.FirstOrDefault(x => x.Field.Id == dirtyValue.Field.Id);

          if (view is FileUploadView)
          {
            // When a file came in, its data is either attached as a new attachment with its
            // back-reference set, or copied onto the existing attachment.
            String res = ((FileUploadView)view).SaveUploadedFile(response, dirtyValue);
            if (responseValue != null && dirtyValue.FileValue != null)
            {
              if (responseValue.FileValue == null)
              {
                responseValue.FileValue = dirtyValue.FileValue;
                responseValue.FileValue.ResponseValue = responseValue;
              }
              else
              {
                responseValue.FileValue.Filename = dirtyValue.FileValue.Filename;
                responseValue.FileValue.Extension = dirtyValue.FileValue.Extension;
                responseValue.FileValue.Type = dirtyValue.FileValue.Type;
                responseValue.FileValue.Size = dirtyValue.FileValue.Size;
                responseValue.FileValue.Data = dirtyValue.FileValue.Data;
                responseValue.FileValue.UpdatedAt = dirtyValue.FileValue.UpdatedAt;
              }
            }
          }

          // A field with no stored value is added; otherwise the scalar fields are copied onto the
          // stored entity, keeping its identity.
          if (responseValue == null)
          {
            response.AddResponseValue(dirtyValue);
          }
          else
          {
            responseValue.BoolValue = dirtyValue.BoolValue;
            responseValue.IntValue = dirtyValue.IntValue;
            responseValue.Choice = dirtyValue.Choice;
            responseValue.StringValue = dirtyValue.StringValue;
            responseValue.DateTimeValue = dirtyValue.DateTimeValue;
          }
        }
        else if (view is MultipleFieldFormObjectViewBase)
        {
          if (view is CheckboxesView)
          {
            CheckboxesObject checkboxesObject = ((view as CheckboxesView).ViewModel);

            // We remove all response values for checkboxviews,
            // because we do not know which values belong to the
            // correct view to update if the form is repainted.
            // We must simply blow it all away and recreate it
            List<ResponseValue> savedValues = response.ResponseValues.Where(x => x.Object.Id == checkboxesObject.Id).ToList();
            foreach (ResponseValue rv in savedValues)
            {
              response.ResponseValues.Remove(rv);
            }
          }

          // For checkbox views the stored values were just removed, so the lookup below finds none
          // and every parsed value is added anew.
          List<ResponseValue> listOfDirtyValues = ((MultipleFieldFormObjectViewBase)view).ParseSubmittedValues();

          foreach (ResponseValue dirtyValue in listOfDirtyValues)
          {
            ResponseValue responseValue = response.ResponseValues.FirstOrDefault(x => x.Field.Id == dirtyValue.Field.Id);
            if (responseValue == null)
            {
              response.AddResponseValue(dirtyValue);
            }
            else
            {
              responseValue.BoolValue = dirtyValue.BoolValue;
              responseValue.IntValue = dirtyValue.IntValue;
              responseValue.Choice = dirtyValue.Choice;
              responseValue.StringValue = dirtyValue.StringValue;
              responseValue.DateTimeValue = dirtyValue.DateTimeValue;
            }
          }
        }
      }

      // noValues stays true only if no single-line or paragraph text value has a non-empty string;
      // e.g. with just a dropdown answered and every text field empty it stays true.
      bool noValues = true;

      foreach (var value in response.ResponseValues)
      {
        if (value.Object is SingleLineTextObject || value.Object is ParagraphTextObject)
        {
          if (value.StringValue.IsNotNullOrEmpty())
          {
            noValues = false;
            break;
          }
        }
      }

      // Are we doing a save to prevent data from being wiped out by a bad autosave?
      if (formAction == "SaveValues" && noValues)
      {
        // A blank autosave records only an audit entry; the response is not committed in this
        // request.
        SaveAuditEntry("PreventClearingValues");
      }
      else
      {
        // Normal saves are audited before any restore, so the audit shows what was posted.
        SaveAuditEntry();

        // When every previously filled text area came back empty, the earlier HTML is put back and
        // a second audit entry records the restore.
        if (FormLostValues(existingValues) == true)
        {
          RestoreLostValues(existingValues);
          SaveAuditEntry("RestoreResponseValues");
        }

        // A CV failure is held rather than thrown so the response still commits, and it is
        // rethrown afterwards.
        bool cvUploadProblem = false;
        Exception cvUploadError = null;
        if (fuCurriculumVitae.HasFile)
        {
          try
          {
            // Upload the file to a temp location and parse it
            string tempPath = Path.Combine(Path.GetTempPath(), fuCurriculumVitae.FileName);
            FileStream fs = File.Create(tempPath);
            fs.Write(fuCurriculumVitae.FileBytes, 0, fuCurriculumVitae.FileBytes.Length);
            fs.Close();

            // The uploaded CV is parsed into section texts.
            CVParser parser = new CVParser();
            parser.ParseCV(tempPath);

            // See if any of the list fields have values, and if so, only fill in
            // the curriculum vitae content if that section is empty.
            ResponseValue societiesValue = response.ResponseValues.FirstOrDefault(rv => rv.Object.ObjectKey == "societies");
            // Each parsed section fills its response value only if the parser found text and the
            // value exists and is empty, so text the user typed is never overwritten; the sections
            // below follow the same rule.
            if (parser.Societies.IsNotNullOrEmpty() && societiesValue != null && societiesValue.StringValue.IsNullOrEmpty())
            {
              societiesValue.StringValue = parser.Societies;
            }

            ResponseValue editorRolesValue = response.ResponseValues.FirstOrDefault(rv => rv.Object.ObjectKey == "editor-role");
            if (parser.EditorRoles.IsNotNullOrEmpty() && editorRolesValue != null && editorRolesValue.StringValue.IsNullOrEmpty())
            {
              editorRolesValue.StringValue = parser.EditorRoles;
            }

            ResponseValue honorsValue = response.ResponseValues.FirstOrDefault(rv => rv.Object.ObjectKey == "honors");
            if (parser.Honors.IsNotNullOrEmpty() && honorsValue != null && honorsValue.StringValue.IsNullOrEmpty())
            {
              honorsValue.StringValue = parser.Honors;
            }

            ResponseValue presentationsValue = response.ResponseValues.FirstOrDefault(rv => rv.Object.ObjectKey == "presentations");
            if (parser.Presentations.IsNotNullOrEmpty() && presentationsValue != null && presentationsValue.StringValue.IsNullOrEmpty())
            {
              presentationsValue.StringValue = parser.Presentations;
            }

            ResponseValue bookNumberValue = response.ResponseValues.FirstOrDefault(rv => rv.Object.ObjectKey == "book-numbers");
            if (parser.BookNumber.IsNotNullOrEmpty() && bookNumberValue != null && bookNumberValue.StringValue.IsNullOrEmpty())
            {
              bookNumberValue.StringValue = parser.BookNumber;
            }

            // Save the data from the file to the file store
            IFileStore fileStorePlugin = PluginLoader.GetFileStorePlugin();
            // The uploaded CV content is stored through the file store plugin.
            UploadedFileInfo uploadedFileInfo = fileStorePlugin.SaveCurriculumVitae(response, fuCurriculumVitae.FileName, fuCurriculumVitae.FileContent);
          }
          catch (Exception ex)
          {
            cvUploadProblem = true;
            cvUploadError = new Exception("Error while saving Curriculum Vitae. Please contact the system administrator.", ex);
          }
        }

        // Save it!
        using (var unitOfWork = UnitOfWork.Start())
        {
          ResponseRepository rr = new ResponseRepository();
          // The response and its values are saved and committed together in one unit of work.
          rr.Save(response);

          unitOfWork.Commit();
        }

        if (cvUploadProblem == true)
        {
          // Raised only after the commit, so the response data is kept even when the CV step
          // failed.
          throw cvUploadError;
        }
      }
    }

    /// <summary>
    /// Records every posted form key and value as an audit entry, so the raw submission is kept
    /// even if parsing or saving later fails.
    /// </summary>
    private void SaveRawFormValues()
    {
      AuditEntry entry = new AuditEntry();
      entry.User = currentUser;
      entry.Action = "RawFormValues";
      entry.Timestamp = DateTime.Now;

      Dictionary<string, object> formData = new Dictionary<string, object>();
      // Each key in Request.Form is copied into a dictionary stored as the entry's data.
      foreach (string key in Request.Form.Keys)
      {
        formData.Add(key, Request.Form[key]);
      }

      entry.Data = formData;

      EntityRepository<AuditEntry> er = new EntityRepository<AuditEntry>();
      er.Save(entry);
    }

    private void SaveAuditEntry()
    {
      // The audit action name tells autosaves apart from button saves.
      if (formAction == "SaveValues")
        SaveAuditEntry("AutoSaveResponse");
      else
        SaveAuditEntry("SaveResponse");
    }

    private void SaveAuditEntry(string action)
    {
      AuditEntry entry = new AuditEntry();
      entry.User = currentUser;
      entry.Action = action;
      entry.Timestamp = DateTime.Now;
      // AuditData gives the response's current state, so each entry records the values as they
      // were at that step.
      entry.Data = response.AuditData();

      EntityRepository<AuditEntry> er = new EntityRepository<AuditEntry>();
      er.Save(entry);
    }

    /// <summary>
    /// Clears the destination and copies every source value whose form object has a counterpart in
    /// the destination's evaluation with the same ObjectKey and ObjectType.
    /// </summary>
    protected void AutoPopulateResponseValues(Response source, Response destination)
    {
      // Get the evaluation for the source and destination responses
      EvaluationRepository er = new EvaluationRepository();
      Evaluation sourceEvaluation = er.GetById(source.Evaluation.Id);
      Evaluation destinationEvaluation = er.GetById(destination.Evaluation.Id);

      using (var unitOfWork = UnitOfWork.Start())
      {
        ResponseRepository rr = new ResponseRepository();

        // Throw away all destination responses, because we'll be copying things over
        destination.ResponseValues.Clear();

        // Original FormObject data as blob to response value: If they match
        foreach (FormObjectBase sourceObject in sourceEvaluation.FormObjects)
        {
          // Objects are matched across evaluations by key and type, not by id, since each
          // evaluation has its own form object entities.
          FormObjectBase destinationObject = destinationEvaluation.FormObjects.FirstOrDefault(x => x.ObjectKey == sourceObject.ObjectKey && x.ObjectType == sourceObject.ObjectType);

          if (destinationObject == null)
            // The destination object was not found in the new template.  Typically, this should
            // only happen when the templates for two years are radically different, and we
            // should be breaking into the editing of a new form where the object was removed
            // from the new template.
            continue;

          // Source values are read per source object and re-pointed at the destination object,
          // field and choice.
          foreach (ResponseValue sourceValue in source.ResponseValues.Where(x => x.Object.Id == sourceObject.Id).ToList())
          {
            ResponseValue destinationValue = new ResponseValue();
            destinationValue.Evaluation = destination.Evaluation;
            destinationValue.Response = destination;
            destinationValue.Object = destinationObject;
            // We iterate over the fields in the destination object to find the matching one
            destinationValue.Field = MapFieldFromPreviousYear(sourceValue, sourceObject, destinationObject);
            // A value whose field has no counterpart in the new object is dropped.
            if (destinationValue.Field == null)
              continue;
            destinationValue.IntValue = sourceValue.IntValue;
            destinationValue.Choice = MapChoiceFromPreviousYear(sourceValue, sourceObject, destinationObject);
            // The string value is passed through CleanHtml before it is copied.
            destinationValue.StringValue = sourceValue.StringValue.CleanHtml();
            destinationValue.BoolValue = sourceValue.BoolValue;
            destinationValue.DateTimeValue = sourceValue.DateTimeValue;
            // A new attachment is built with its back-reference to the new value, so the
            // destination does not share the source's attachment entity.
            destinationValue.FileValue = sourceValue.FileValue == null ? null : new ResponseAttachment { ResponseValue = destinationValue, Filename = sourceValue.FileValue.Filename, Extension = sourceValue.FileValue.Extension, Type = sourceValue.FileValue.Type, Size = sourceValue.FileValue.Size, Data = sourceValue.FileValue.Data, CreatedAt = sourceValue.FileValue.CreatedAt, UpdatedAt = sourceValue.FileValue.UpdatedAt };

            destination.AddResponseValue(destinationValue);
          }
        }
      }
    }

    protected int GetAutoSaveInterval()
    {
      // The interval comes from the system settings.
      return SystemSettings.Current.AutoSaveInterval;
    }

    protected string GetShownAutoSaveMessage()
    {
      // Lower-cased so the bool reads as a JavaScript literal, "true" or "false".
      return response.ShownAutoSaveMessage.ToString().ToLower();
    }

    /// <summary>
    /// Finds the destination field for a source value when both objects are the same type.
    /// Checkboxes match by label text, so a source box labelled "Grant" maps to the destination box
    /// labelled "Grant". A checked paragraph matches by field kind, and table cells match by
    /// position. Single-field types map to the destination's only field. A type mismatch returns
    /// null, and the caller then drops the value.
    /// </summary>
    private FormFieldBase MapFieldFromPreviousYear(ResponseValue sourceValue, FormObjectBase sourceObject, FormObjectBase destinationObject)
    {
      // Separate ways of finding matching fields per form object type
      // checkboxes (CheckboxField)
      // checked paragraph (CheckboxField or TextAreaField)
      // table (TextBoxField)
      // dropdown (Single DropDownField)
      // Single Text (Single TextAreaField)
      // Single Attachment (Single FileUpload)

      if (sourceObject is CheckboxesObject && destinationObject is CheckboxesObject)
      {
        return (destinationObject as CheckboxesObject).Fields.FirstOrDefault(x => x.Properties.LabelText == (sourceValue.Field as CheckboxField).Properties.LabelText);
      }
      else if (sourceObject is CheckedParagraphObject && destinationObject is CheckedParagraphObject)
      {
        if (sourceValue.Field is CheckboxField)
          return (destinationObject as CheckedParagraphObject).Fields.FirstOrDefault(x => x is CheckboxField);
        return (destinationObject as CheckedParagraphObject).Fields.FirstOrDefault(x => x is TextAreaField);
      }
      else if (sourceObject is DropDownObject && destinationObject is DropDownObject)
      {
        return (destinationObject as DropDownObject).Field;
      }
      else if (sourceObject is EmailAddressObject && destinationObject is EmailAddressObject)
      {
        return (destinationObject as EmailAddressObject).Field;
      }
      else if (sourceObject is FileUploadObject && destinationObject is FileUploadObject)
      {
        return (destinationObject as FileUploadObject).Field;
      }
      else if (sourceObject is ParagraphTextObject && destinationObject is ParagraphTextObject)
      {
        return (destinationObject as ParagraphTextObject).Field;
      }
      else if (sourceObject is SingleLineTextObject && destinationObject is SingleLineTextObject)
      {
        return (destinationObject as SingleLineTextObject).Field;
      }
      else if (sourceObject is TableObject && destinationObject is TableObject)
      {
        return (destinationObject as TableObject).Fields.FirstOrDefault(x => x.Position == (sourceValue.Field as TextBoxField).Position);
      }

      return null;
    }

    private Choice MapChoiceFromPreviousYear(ResponseValue sourceValue, FormObjectBase sourceObject, FormObjectBase destinationObject)
    {
      // Finding matching choices per form object type
      // YES, Literally the only object for which choices are relevant is the drop down 

      if (sourceObject is DropDownObject && destinationObject is DropDownObject)
      {
        DropDownField fld = (destinationObject as DropDownObject).Field;
        return fld.Choices.FirstOrDefault(x => x.Text == sourceValue.Choice.Text);
      }

      return null;
    }

    /// <summary>
    /// Compares the visible text of each TextAreaField before and after the merge. One count holds
    /// fields that had text and are now empty, the other holds fields that had text and still do.
    /// It returns true only when at least one field was emptied and none kept text. E.g. A
    /// "&lt;p&gt;x&lt;/p&gt;"→"&lt;p&gt;&lt;/p&gt;" and B "y"→"" gives 2 and 0, so true; if B still
    /// holds "y" the second count is 1, so false.
    /// </summary>
    private bool FormLostValues(List<ResponseValue> existingValues)
    {
      HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
      HtmlAgilityPack.HtmlNodeCollection textValues = null;

      int existingValuesCount = 0;
      int newValuesCount = 0;

      foreach (ResponseValue newValue in response.ResponseValues)
      {
        if (newValue.Field.FieldType == "TextAreaField")
        {
          string newInnerText = String.Empty;

          if (newValue.StringValue.IsNotNullOrEmpty())
          {
            // Load the new submitted value
            doc.LoadHtml(newValue.StringValue);

            // Grab all the text nodes, combine it and get a count of the characters
            textValues = doc.DocumentNode.SelectNodes("//text()");
            if (textValues != null)
            {
              foreach (HtmlAgilityPack.HtmlNode node in textValues)
              {
                newInnerText += node.InnerText;
              }
            }
          }

          // Find the equivalent luce value
          ResponseValue existingValue = existingValues.FirstOrDefault(rv => rv.Field.Id == newValue.Field.Id);

          string existingInnerText = String.Empty;

          if (existingValue != null && existingValue.StringValue.IsNotNullOrEmpty())
          {
            // Load the new submitted value
            doc.LoadHtml(existingValue.StringValue);

            // Grab all the text nodes, combine it and get a count of the characters
            textValues = doc.DocumentNode.SelectNodes("//text()");
            if (textValues != null)
            {
              foreach (HtmlAgilityPack.HtmlNode node in textValues)
              {
                existingInnerText += node.InnerText;
              }
            }
          }

          // Fields that were empty before are not counted either way.
          if (existingInnerText.IsNotNullOrEmpty() && newInnerText.IsNullOrEmpty())
          {
            existingValuesCount++;
          }
          else if (existingInnerText.IsNotNullOrEmpty() && newInnerText.IsNotNullOrEmpty())
          {
            newValuesCount++;
          }
        }
      }

      return existingValuesCount > 0 && newValuesCount == 0;
    }

    /// <summary>
    /// Walks the merged values and, for each TextAreaField whose visible text is now empty, puts
    /// back the earlier HTML when that earlier value had visible text. Only StringValue is
    /// restored.
    /// </summary>
    private void RestoreLostValues(List<ResponseValue> existingValues)
    {
      HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
      HtmlAgilityPack.HtmlNodeCollection textValues = null;

      foreach (ResponseValue newValue in response.ResponseValues)
      {
        string newInnerText = String.Empty;
        if (newValue.StringValue.IsNotNullOrEmpty())
        {
          // Load the new submitted value
          doc.LoadHtml(newValue.StringValue);

          // Grab all the text nodes, combine it and get a count of the characters
          textValues = doc.DocumentNode.SelectNodes("//text()");
          if (textValues != null)
          {
            foreach (HtmlAgilityPack.HtmlNode node in textValues)
            {
              newInnerText += node.InnerText;
            }
          }
        }

        if (newValue.Field.FieldType == "TextAreaField" 
          && newInnerText.IsNullOrEmpty())
        {
          // Find the equivalent luce value
          ResponseValue existingValue = existingValues.FirstOrDefault(rv => rv.Field.Id == newValue.Field.Id);

          string existingInnerText = String.Empty;
          if (existingValue != null && existingValue.StringValue.IsNotNullOrEmpty())
          {
            // Load the new submitted value
            doc.LoadHtml(existingValue.StringValue);

            // Grab all the text nodes, combine it and get a count of the characters
            textValues = doc.DocumentNode.SelectNodes("//text()");
            if (textValues != null)
            {
              foreach (HtmlAgilityPack.HtmlNode node in textValues)
              {
                existingInnerText += node.InnerText;
              }
            }
          }

          if (existingInnerText.IsNotNullOrEmpty())
          {
            // The whole earlier HTML string is restored, not just its extracted text.
            newValue.StringValue = existingValue.StringValue;
          }
        }
      }
    }
  }
}
