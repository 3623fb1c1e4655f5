/*
 * Drives a page that creates or edits an evaluation and its form layout, then saves both in a
 * single unit of work. The page reads the evaluation id from the query string and loads or creates
 * the entity, then fills the filters on the first request. LoadForm puts the form objects into
 * hidden fields as JSON, and SaveForm reads the edited JSON back and merges it into the tracked
 * entities. Merging uses helpers that copy properties and fields, and removals are applied
 * afterwards. When the status changes to Active, ActivateEvaluation creates or removes primary
 * responses for the matching users.
 */
using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Helpers;
using SimpleTypeExtensions = SelfEvaluation.Helpers.SimpleTypeExtensions;
using FormFieldHelper = SelfEvaluation.Helpers.FormFieldHelper;
using FormObjectHelper = SelfEvaluation.Helpers.FormObjectHelper;
using JsonHelper = SelfEvaluation.Helpers.JsonHelper;
using StringExtensions = SelfEvaluation.Helpers.StringExtensions;
using UserSession = SelfEvaluation.Helpers.UserSession;
using System.Web.UI.WebControls;
using System;
using System.Web;
using UnitOfWork = SelfEvaluation.Domain.UnitOfWork;
using UserRepository = SelfEvaluation.Domain.Repositories.UserRepository;
using ResponseRepository = SelfEvaluation.Domain.Repositories.ResponseRepository;
using Department = SelfEvaluation.Domain.Entities.Department;
using Division = SelfEvaluation.Domain.Entities.Division;
using IFormObject = SelfEvaluation.Domain.Entities.FormObjects.IFormObject;
using SingleLineTextObject = SelfEvaluation.Domain.Entities.FormObjects.SingleLineTextObject;
using EmailAddressObject = SelfEvaluation.Domain.Entities.FormObjects.EmailAddressObject;
using ParagraphTextObject = SelfEvaluation.Domain.Entities.FormObjects.ParagraphTextObject;
using DropDownObject = SelfEvaluation.Domain.Entities.FormObjects.DropDownObject;
using FileUploadObject = SelfEvaluation.Domain.Entities.FormObjects.FileUploadObject;
using PredefinedTextObject = SelfEvaluation.Domain.Entities.FormObjects.PredefinedTextObject;
using LineBreakObject = SelfEvaluation.Domain.Entities.FormObjects.LineBreakObject;
using SeparatorObject = SelfEvaluation.Domain.Entities.FormObjects.SeparatorObject;
using CheckedParagraphObject = SelfEvaluation.Domain.Entities.FormObjects.CheckedParagraphObject;
using CheckboxesObject = SelfEvaluation.Domain.Entities.FormObjects.CheckboxesObject;
using TableObject = SelfEvaluation.Domain.Entities.FormObjects.TableObject;
using FormObjectBase = SelfEvaluation.Domain.Entities.FormObjects.FormObjectBase;
using ISingleFieldFormObject = SelfEvaluation.Domain.Entities.FormObjects.ISingleFieldFormObject;
using TextBoxField = SelfEvaluation.Domain.Entities.FormObjects.TextBoxField;
using TextAreaField = SelfEvaluation.Domain.Entities.FormObjects.TextAreaField;
using DropDownField = SelfEvaluation.Domain.Entities.FormObjects.DropDownField;
using CheckboxField = SelfEvaluation.Domain.Entities.FormObjects.CheckboxField;
using FileUploadField = SelfEvaluation.Domain.Entities.FormObjects.FileUploadField;
using Choice = SelfEvaluation.Domain.Entities.FormObjects.Choice;
using IFormField = SelfEvaluation.Domain.Entities.FormObjects.IFormField;
using FormFieldBase = SelfEvaluation.Domain.Entities.FormObjects.FormFieldBase;
using Evaluation = SelfEvaluation.Domain.Entities.Evaluation;
using EvaluationRepository = SelfEvaluation.Domain.Repositories.EvaluationRepository;
using DepartmentRepository = SelfEvaluation.Domain.Repositories.DepartmentRepository;
using FormObjectRepository = SelfEvaluation.Domain.Repositories.FormObjectRepository;
using FormFieldRepository = SelfEvaluation.Domain.Repositories.FormFieldRepository;
using Response = SelfEvaluation.Domain.Entities.Response;

namespace SelfEvaluation.Evaluations
{
	public partial class Build : System.Web.UI.Page
	{
		/// <summary>
		/// Taken from the query string in OnPreInit; null means a new evaluation is being built.
		/// </summary>
		private int? evaluationId = null;
		/// <summary>
		/// Loaded from the repository or newly created in OnInit, then mutated and saved by
		/// SaveForm.
		/// </summary>
		private Evaluation evaluation = null;
		/// <summary>
		/// Status as it was before this save; SaveForm compares it with the new status to detect a
		/// change to Active.
		/// </summary>
		private string evaluationStatus = string.Empty;
		/// <summary>
		/// Division chosen in the posted form; null means no division, which ValidateForm and
		/// SaveForm both treat as a distinct value.
		/// </summary>
		private int? selectedDivisionId = null;
		/// <summary>
		/// The three lists below are filled from hidden-field JSON at the start of SaveForm and are
		/// null before that.
		/// </summary>
		private List<IFormObject> formObjects = null;
		private List<IFormObject> deletedFormObjects = null;
		/// <summary>
		/// Starts with the client's deleted fields; SaveFields adds checkbox fields that are
		/// missing from the edited copy before the deletion loop runs.
		/// </summary>
		private List<IFormField> deletedFormFields = null;
		
		protected override void OnPreInit(EventArgs e)
		{
			// A missing or unparsable id leaves this null, so OnInit builds a new Evaluation.
			this.evaluationId = Request.QueryString["evaluationId"].ToNullableInt();
		}
		
		protected override void OnInit(EventArgs e)
		{
			var loginUser = UserSession.Current.LoginUser;
			if (loginUser == null)
			{
				// Sends anonymous users to the login page and passes the current path and query so
				// they can come back.
				Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
			}
			
			if (this.evaluationId.HasValue)
			{
				var evaluationRepository = new EvaluationRepository();
				this.evaluation = evaluationRepository.GetById(this.evaluationId.Value);
				// Records the stored status so a later save can tell whether the evaluation has
				// just become Active.
				this.evaluationStatus = this.evaluation.Status;
			}
			else
			{
				this.evaluation = new Evaluation();
			}
			
			// The posted division is read from the raw form by the control's UniqueID, because
			// this page never binds items to ddlDivision on the server.
			this.selectedDivisionId = FormValue.ToNullableInt(Request.Form, this.ddlDivision.UniqueID);
		}

		protected override void OnLoad(EventArgs e)
		{
			// The lists are bound only on the first request; on postbacks they come back through
			// view state, so rebinding here would reset the user's choices.
			if (!this.Page.IsPostBack)
			{
				var departmentRepository = new DepartmentRepository();
				var departments = departmentRepository.GetAll();
				
				this.ddlDepartment.DataSource = departments;
				this.ddlDepartment.DataTextField = "Name";
				this.ddlDepartment.DataValueField = "Id";
				this.ddlDepartment.DataBind();
				
				// Flattens every department's divisions and stores the department id with each
				// one, so the division list can be matched to the department chosen on the page.
				var divisions = departments
					.SelectMany(dept => dept.Divisions)
					.Select(div => new
					{
						Id = div.Id,
						DeptId = div.Department.Id,
						Name = div.Name
					})
					.ToList();
				this.hfDivisionsJson.Value = JsonHelper.Serialize(divisions);
				
				var year = DateTime.Now.Year;
				// The year list runs from a fixed first year up to the year after the current one,
				// so next year's evaluation can be set up ahead of time.
				for (var i = 2016; i <= (year + 1); i++)
				{
					this.ddlYear.Items.Add(new ListItem(i.ToString(), i.ToString()));
				}
				
				if (this.evaluationId.HasValue)
				{
					// Puts the stored values back into the controls, and the division goes into a
					// hidden field because ddlDivision has no server items. Year.Value assumes a
					// stored evaluation always has a year.
					this.ddlDepartment.SelectedValue = this.evaluation.Department.Id.ToString();
					this.hfSelectedDivisionId.Value = this.evaluation.Division != null ? this.evaluation.Division.Id.ToString() : null;
					this.ddlYear.SelectedValue = this.evaluation.Year.Value.ToString();
					this.ddlReviewType.SelectedValue = this.evaluation.ReviewType;
					this.ddlStatus.SelectedValue = this.evaluation.Status;
					
					this.LoadForm();
				}
			}
		}
		
		protected void PreviewFormHandler(object sender, EventArgs e)
		{
			// Validation runs before any save, and on errors nothing is written.
			var errors = this.ValidateForm();
			if (errors.Count == 0)
			{
				this.SaveForm();
				
				var evaluationRepository = new EvaluationRepository();
				// Reloads the entity after the commit so the form below shows the stored state.
				evaluationRepository.Refresh(this.evaluation);
				
				// Updates the stored status so that, after this preview, a later save on the same
				// request compares against the newly saved status.
				this.evaluationStatus = this.evaluation.Status;
				
				this.LoadForm();
				// Shows the preview launcher only after a successful save.
				this.phPreviewLauncher.Visible = true;
			}
			else
			{
				this.FlashErrors(this.pnlFlash, errors);
			}
		}
		
		protected void SaveFormHandler(object sender, EventArgs e)
		{
			var errors = this.ValidateForm();
			if (errors.Count == 0)
			{
				this.SaveForm();
				// Goes back to the list after a successful save; on errors the user stays on the
				// page.
				Response.Redirect("~/Admin/Evaluations/List.aspx");
			}
			else
			{
				this.FlashErrors(this.pnlFlash, errors);
			}
		}
		
		protected void LoadForm()
		{
			// Writes the evaluation id, the form objects ordered by Position and the last scope id
			// into hidden fields, which SaveForm reads back after the postback.
			this.hfFormId.Value = this.evaluation.Id.ToString();
			
			this.hfFormObjectsJson.Value = JsonHelper.Serialize(
				this.evaluation.FormObjects.OrderBy(x => x.Position)
			);
			
			// Clears the object-deletion list so that deletions already saved are not sent again.
			this.hfDeletedFormObjectsJson.Value = "[]";
			
			// The last unique id is stored with the evaluation so it is kept between edits.
			this.hfLastFormScopeUniqueId.Value = this.evaluation.LastFormScopeUniqueId.ToString();
		}
		
		private void SaveForm()
		{
			this.formObjects = FormObjectHelper.DeserializeFromJsonArray(this.hfFormObjectsJson.Value); 
			this.deletedFormObjects = FormObjectHelper.DeserializeFromJsonArray(this.hfDeletedFormObjectsJson.Value); 
			this.deletedFormFields = FormFieldHelper.DeserializeFromJsonArray(this.hfDeletedFormFieldsJson.Value);
			// If ToNullableInt yields null for the hidden value, .Value throws before anything is
			// saved.
			var lastFormScopeUniqueId = this.hfLastFormScopeUniqueId.Value.ToNullableInt().Value;
			
			var deletedFormFieldIds = new List<int>();

			// All changes below are committed together, and ActivateEvaluation runs only after the
			// commit, outside this unit of work.
			using (var unitOfWork = UnitOfWork.Start())
			{
				var evaluationRepository = new EvaluationRepository();
				
				// The department and division are set as new instances that carry only their ids.
				this.evaluation.Department = new Department
				{
					Id = ddlDepartment.SelectedValue.ToInt()
				};
				this.evaluation.Division = this.selectedDivisionId != null
					? new Division
					{
						Id = this.selectedDivisionId.Value
					}
					: null;
				this.evaluation.Year = this.ddlYear.SelectedValue.ToNullableInt();
				this.evaluation.ReviewType = this.ddlReviewType.SelectedValue;
				this.evaluation.Status = this.ddlStatus.SelectedValue;
				this.evaluation.LastFormScopeUniqueId = lastFormScopeUniqueId;
				
				var formObjectRepository = new FormObjectRepository();
				var formFieldRepository = new FormFieldRepository();

				// Each edited object is matched to a stored one by Id. A match is updated in
				// place, and anything unmatched is added as new with Id 0 and linked to this
				// evaluation.
				foreach (FormObjectBase dirtyObject in this.formObjects)
				{
					var formObject = this.evaluation.FormObjects.FirstOrDefault(x => x.Id == dirtyObject.Id);
					
					// BodyText is HTML-decoded before either branch, so stored and new predefined
					// text objects both keep the decoded text.
					if (dirtyObject is PredefinedTextObject)
					{
						(dirtyObject as PredefinedTextObject).Properties.BodyText = HttpUtility.HtmlDecode((dirtyObject as PredefinedTextObject).Properties.BodyText);
					}

					if (formObject != null)
					{
						// Copies the scalar state, and MapObjectProperties then replaces the
						// Properties reference with the one from the edited copy.
						formObject.ObjectKey = dirtyObject.ObjectKey;
						this.MapObjectProperties(formObject, dirtyObject);
						formObject.Position = dirtyObject.Position;
						formObject.Private = dirtyObject.Private;
					}
					else
					{
						formObject = dirtyObject;
						formObject.Id = 0;
						formObject.Evaluation = this.evaluation;
						
						this.evaluation.FormObjects.Add(formObject);
					}
					
					// Merges fields for both branches. For a new object, dirtyObject and
					// formObject are the same instance, so its fields are merged onto themselves.
					this.SaveFields(dirtyObject, formObject);
				}
			
				// Deleted objects are looked up among the evaluation's current objects, so ids the
				// evaluation does not contain are ignored.
				foreach (FormObjectBase deletedFormObject in this.deletedFormObjects)
				{
					var formObject = this.evaluation.FormObjects.FirstOrDefault(x => x.Id == deletedFormObject.Id);
					
					if (formObject != null)
					{
						// The ids are collected before removal, because the object and its fields
						// are removed together.
						deletedFormFieldIds.AddRange(this.GetFieldIds(formObject));
						
						this.evaluation.FormObjects.Remove(formObject);
						formObjectRepository.Delete(formObject);
					}
				}
				
				// Runs after the object deletions, so GetExistingField cannot find fields whose
				// parent object was removed above, and those are skipped.
				foreach (FormFieldBase deletedFormField in this.deletedFormFields)
				{
					var formField = this.GetExistingField(deletedFormField.Id);
					
					if (formField != null)
					{
						// Only checkbox and table fields are detached from their parent's
						// collection before deletion, because those are the objects with field
						// collections here.
						if (formField.FormObject is CheckboxesObject)
						{
							(formField.FormObject as CheckboxesObject).Fields.Remove(formField as CheckboxField);
						}
						else if (formField.FormObject is TableObject)
						{
							(formField.FormObject as TableObject).Fields.Remove(formField as TextBoxField);
						}
						
						deletedFormFieldIds.Add(formField.Id);
						formFieldRepository.Delete(formField);
					}
				}
				
				// Saves the evaluation along with the form objects and fields it now holds.
				evaluationRepository.Save(this.evaluation);
				
				unitOfWork.Commit();
			}
			
			// Runs only when the status changes into Active. For a new evaluation the stored
			// status is empty, so saving it as Active triggers activation.
			if (this.evaluationStatus != "Active" && this.evaluation.Status == "Active")
			{
				this.ActivateEvaluation(this.evaluation);
			}
		}
		
		/// <summary>
		/// Gathers every error rather than stopping at the first one, so the user sees all problems
		/// together.
		/// </summary>
		private List<string> ValidateForm()
		{
			var errors = new List<string>();
			
			var departmentId = FormValue.ToNullableInt(this.ddlDepartment.SelectedValue);
			var year = FormValue.ToNullableInt(this.ddlYear.SelectedValue);
			var reviewType = this.ddlReviewType.SelectedValue;
			
			if (!departmentId.HasValue)
			{
				errors.Add("You must select a department for this evaluation.");
			}
			
			if (!year.HasValue)
			{
				errors.Add("You must select a year for this evaluation.");
			}
			
			if (reviewType.IsNullOrEmpty())
			{
				errors.Add("You must select a review type for this evaluation.");
			}
			
			// The duplicate check needs a department and a year. A missing review type matches
			// only evaluations whose stored type equals the selected value.
			if (departmentId.HasValue && year.HasValue)
			{
				var evaluationRepository = new EvaluationRepository();
				var matchingEvaluations = evaluationRepository.EvaluationsForDepartment(departmentId.Value);
				foreach (var matchingEvaluation in matchingEvaluations)
				{
					// A match needs the same department, division (null equals null), year and
					// review type.
					if (matchingEvaluation.Department.Id == departmentId.Value
						&& this.HasSameDivision(matchingEvaluation, this.selectedDivisionId)
						&& matchingEvaluation.Year == year
						&& matchingEvaluation.ReviewType == reviewType
					)
					{
						// Example: when evaluation 7 is edited and the only match is 7 itself, no
						// error is added, but a new evaluation that matches 7 gets the error. Each
						// matching evaluation adds its own copy of the message.
						if (!this.evaluationId.HasValue || this.evaluationId != matchingEvaluation.Id)
						{
							errors.Add("An evaluation already exists for the specified department, year, and review type.  Please edit that evaluation instead of creating a new one.");
						}
					}
				}
			}
			
			return errors;
		}
		
		/// <summary>
		/// Both without a division gives true, and both with the same division id gives true. If
		/// only one of them has a division, or the ids differ, the result is false.
		/// </summary>
		private bool HasSameDivision(Evaluation evaluation, int? divisionId)
		{
			if (evaluation.Division == null && !divisionId.HasValue)
				return true;
			else if (evaluation.Division != null && divisionId.HasValue && evaluation.Division.Id == divisionId.Value)
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Fetches users in the evaluation's department, and in its division if it has one, along
		/// with the responses already held for the evaluation.
		/// </summary>
		private void ActivateEvaluation(Evaluation evaluation)
		{
			var userRepository = new UserRepository();
			var users = userRepository.GetAll(departmentId: evaluation.Department.Id, divisionId: ((evaluation.Division != null) ? (int?)evaluation.Division.Id : null), subdivisionId: null, name: null);
			
			var responseRepository = new ResponseRepository();
			var responses = responseRepository.GetResponsesForEvaluation(evaluation.Id);
			
			var now = DateTime.Now;
			
			// Only users whose review type equals the evaluation's are considered, and everyone
			// else is left alone.
			foreach (var user in users.Where(u => evaluation.ReviewType == u.ReviewType))
			{
				// Each user's existing Primary response is looked up, and if there are several,
				// the first one found is used.
				var response = responses.FirstOrDefault(x => x.User.Id == user.Id && x.ResponseType == "Primary");
				
				// A user who meets all of these rules gets a response: the role settings let them
				// submit, they have no AlterEgo, neither inactive date has passed, and
				// EvaluationRequired is "Yes".
				if (Configuration.RoleSettings.For(user.UserType).WorkflowRights.SubmitsResponse
					&& user.AlterEgo == null
					&& (!user.HospitalInactiveDate.HasValue || user.HospitalInactiveDate > now)
					&& (!user.MedicalSchoolInactiveDate.HasValue || user.MedicalSchoolInactiveDate > now)
					&& user.EvaluationRequired == "Yes"
				)
				{
					// A response is created only when none exists and the user has more than one
					// workflow step, so running activation again does not add duplicates.
					if (response == null && user.WorkflowSteps.Count > 1)
					{
						var newResponse = new Response();
						newResponse.Evaluation = evaluation;
						newResponse.User = user;
						// A new response starts at workflow position 1 on the Submit task and gets
						// a snapshot of the user's titles, organisation names and dates. A missing
						// department, division or subdivision is stored as an empty string.
						newResponse.Status = "Not Started";
						newResponse.ResponseType = "Primary";
						newResponse.WorkflowPosition = 1;
						newResponse.WorkflowTask = "Submit";
						newResponse.HospitalTitle = user.HmsRank;
						newResponse.MedicalSchoolTitle = user.FullMedicalSchoolTitle;
						newResponse.Department = (user.Department != null) ? user.Department.Name : string.Empty;
						newResponse.Division = (user.PrimaryDivision != null) ? user.PrimaryDivision.Name : string.Empty;
						newResponse.Subdivision = (user.PrimarySubdivision != null) ? user.PrimarySubdivision.Name : string.Empty;
						newResponse.HospitalEffectiveDate = user.HospitalEffectiveDate;
						newResponse.HospitalInactiveDate = user.HospitalInactiveDate;
						newResponse.MedicalSchoolEffectiveDate = user.MedicalSchoolEffectiveDate;
						newResponse.MedicalSchoolInactiveDate = user.MedicalSchoolInactiveDate;
						newResponse.YearsInRank = user.YearsInRank;
						
						responseRepository.Save(newResponse);
					}
				}
				else
				{
					// For users who no longer qualify, only a response that has not been started
					// is deleted, and any progress is kept.
					if (response != null && response.Status == "Not Started")
					{
						responseRepository.Delete(response);
					}
				}
			}
		}
		
		/// <summary>
		/// Replaces the target's Properties reference with the one from the edited copy, chosen by
		/// the target's type. The source must be the same concrete type, or the cast yields null
		/// and throws. A type with no branch is left unchanged.
		/// </summary>
		private void MapObjectProperties(FormObjectBase target, FormObjectBase source)
		{
			if (target is SingleLineTextObject) (target as SingleLineTextObject).Properties = (source as SingleLineTextObject).Properties;
			else if (target is EmailAddressObject) (target as EmailAddressObject).Properties = (source as EmailAddressObject).Properties;
			else if (target is ParagraphTextObject) (target as ParagraphTextObject).Properties = (source as ParagraphTextObject).Properties;
			else if (target is DropDownObject) (target as DropDownObject).Properties = (source as DropDownObject).Properties;
			else if (target is FileUploadObject) (target as FileUploadObject).Properties = (source as FileUploadObject).Properties;
			else if (target is PredefinedTextObject) (target as PredefinedTextObject).Properties = (source as PredefinedTextObject).Properties;
			else if (target is LineBreakObject) (target as LineBreakObject).Properties = (source as LineBreakObject).Properties;
			else if (target is SeparatorObject) (target as SeparatorObject).Properties = (source as SeparatorObject).Properties;
			else if (target is CheckedParagraphObject) (target as CheckedParagraphObject).Properties = (source as CheckedParagraphObject).Properties;
			else if (target is CheckboxesObject) (target as CheckboxesObject).Properties = (source as CheckboxesObject).Properties;
			else if (target is TableObject) (target as TableObject).Properties = (source as TableObject).Properties;
		}
		
		/// <summary>
		/// Same pattern for fields: the Properties reference is picked by the target field's type,
		/// and the source must match that type.
		/// </summary>
		private void MapFieldProperties(IFormField target, IFormField source)
		{
			if (target is TextBoxField) (target as TextBoxField).Properties = (source as TextBoxField).Properties;
			else if (target is TextAreaField) (target as TextAreaField).Properties = (source as TextAreaField).Properties;
			else if (target is FileUploadField) (target as FileUploadField).Properties = (source as FileUploadField).Properties;
			else if (target is DropDownField) (target as DropDownField).Properties = (source as DropDownField).Properties;
			else if (target is CheckboxField) (target as CheckboxField).Properties = (source as CheckboxField).Properties;
		}
		
		/// <summary>
		/// Merges the edited fields of an object into the tracked one. Single-field objects and
		/// checked paragraphs update their fixed fields, while checkbox and table objects merge a
		/// collection by Id.
		/// </summary>
		private void SaveFields(FormObjectBase dirtyObject, FormObjectBase formObject)
		{
			// Single-field types share one update path after the branches below pick out the
			// stored field and its edited copy.
			if (formObject is ISingleFieldFormObject)
			{
				IFormField dirtyField = null;
				IFormField field = null;
				
				if (formObject is SingleLineTextObject)
				{
					field = (formObject as SingleLineTextObject).Field;
					dirtyField = (dirtyObject as SingleLineTextObject).Field;
				}
				else if (formObject is EmailAddressObject)
				{
					field = (formObject as EmailAddressObject).Field;
					dirtyField = (dirtyObject as EmailAddressObject).Field;
				}
				else if (formObject is ParagraphTextObject)
				{
					field = (formObject as ParagraphTextObject).Field;
					dirtyField = (dirtyObject as ParagraphTextObject).Field;
				}
				else if (formObject is DropDownObject)
				{
					field = (formObject as DropDownObject).Field;
					dirtyField = (dirtyObject as DropDownObject).Field;
					
					// Edited choices are matched to stored ones by Id, and unmatched choices are
					// added with Id 0. Stored choices missing from the edited list are not removed
					// here.
					foreach (Choice dirtyChoice in (dirtyField as DropDownField).Choices)
					{
						var choice = (field as DropDownField).Choices.FirstOrDefault(x => x.Id == dirtyChoice.Id);
						
						if (choice != null)
						{
							// A negative Id is clamped to 0, the same Id given to newly added
							// choices and fields in this method.
							choice.Id = (choice.Id < 0) ? 0 : choice.Id;
							choice.Field = (FormFieldBase)field;
							choice.Text = dirtyChoice.Text;
							choice.Position = dirtyChoice.Position;
							choice.Active = dirtyChoice.Active;
						}
						else
						{
							choice = dirtyChoice;
							choice.Id = 0;
							choice.Field = (FormFieldBase)field;
							(field as DropDownField).Choices.Add(choice);
						}
					}
				}
				else if (formObject is FileUploadObject)
				{
					field = (formObject as FileUploadObject).Field;
					dirtyField = (dirtyObject as FileUploadObject).Field;
				}
				
				// Every single-field object goes through here after one of the branches above has
				// set both variables. A type with no branch leaves field null and throws here.
				field.Id = (field.Id < 0) ? 0 : field.Id;
				field.FormObject = formObject;
				field.Key = dirtyField.Key;
				field.Name = dirtyField.Name;
				this.MapFieldProperties(field, dirtyField);
				field.Position = dirtyField.Position;
			}
			else if (formObject is CheckedParagraphObject)
			{
				// A checked paragraph holds two fixed fields, a checkbox and a text area, and each
				// is updated with the same steps.
				var field = (formObject as CheckedParagraphObject).Checkbox;
				var dirtyField = (dirtyObject as CheckedParagraphObject).Checkbox;
				
				field.Id = (field.Id < 0) ? 0 : field.Id;
				field.FormObject = formObject;
				field.Key = dirtyField.Key;
				field.Name = dirtyField.Name;
				this.MapFieldProperties(field, dirtyField);
				field.Position = dirtyField.Position;
				
				var textArea = (formObject as CheckedParagraphObject).TextArea;
				var dirtyTextArea = (dirtyObject as CheckedParagraphObject).TextArea;
				
				textArea.Id = (textArea.Id < 0) ? 0 : textArea.Id;
				textArea.FormObject = formObject;
				textArea.Key = dirtyTextArea.Key;
				textArea.Name = dirtyTextArea.Name;
				this.MapFieldProperties(textArea, dirtyTextArea);
				textArea.Position = dirtyTextArea.Position;
			}
			else if (formObject is CheckboxesObject)
			{
				// Stored checkboxes are matched by Id and updated. An unmatched edited checkbox is
				// added with Id 0.
				foreach (CheckboxField dirtyField in (dirtyObject as CheckboxesObject).Fields)
				{
					var field = (formObject as CheckboxesObject).Fields.FirstOrDefault(x => x.Id == dirtyField.Id);
					
					if (field != null)
					{
						field.Id = (field.Id < 0) ? 0 : field.Id;
						field.FormObject = formObject;
						field.Key = dirtyField.Key;
						field.Name = dirtyField.Name;
						field.Properties = dirtyField.Properties;
						field.Position = dirtyField.Position;
					}
					else
					{
						field = dirtyField;
						field.Id = 0;
						field.FormObject = formObject;
						(formObject as CheckboxesObject).Fields.Add(field);
					}
				}
				
				// A stored checkbox with no edited copy is queued in deletedFormFields. SaveForm
				// processes that list after this loop, so the checkbox is then removed and
				// deleted.
				foreach (CheckboxField field in (formObject as CheckboxesObject).Fields)
				{
					var dirtyField = (dirtyObject as CheckboxesObject).Fields.FirstOrDefault(x => x.Id == field.Id);
					
					if (dirtyField == null)
					{
						this.deletedFormFields.Add(field);
					}
				}
			}
			else if (formObject is TableObject)
			{
				// Table fields are merged the same way, but stored ones are never queued for
				// deletion here, so removals rely on the client's deleted-field list.
				foreach (TextBoxField dirtyField in (dirtyObject as TableObject).Fields)
				{
					var field = (formObject as TableObject).Fields.FirstOrDefault(x => x.Id == dirtyField.Id);
					
					if (field != null)
					{
						field.Id = (field.Id < 0) ? 0 : field.Id;
						field.FormObject = formObject;
						field.Key = dirtyField.Key;
						field.Name = dirtyField.Name;
						field.Properties = dirtyField.Properties;
						field.Position = dirtyField.Position;
					}
					else
					{
						field = dirtyField;
						field.Id = 0;
						field.FormObject = formObject;
						(formObject as TableObject).Fields.Add(field);
					}
				}
			}
		}
		
		/// <summary>
		/// Single-field objects give their one field id, and multi-field types give all their field
		/// ids. Line breaks, separators and predefined text give an empty list.
		/// </summary>
		private List<int> GetFieldIds(FormObjectBase formObject)
		{
			var fieldIds = new List<int>();
			
			if (formObject is SingleLineTextObject)
			{
				fieldIds.Add((formObject as SingleLineTextObject).Field.Id);
			}
			else if (formObject is EmailAddressObject)
			{
				fieldIds.Add((formObject as EmailAddressObject).Field.Id);
			}
			else if (formObject is ParagraphTextObject)
			{
				fieldIds.Add((formObject as ParagraphTextObject).Field.Id);
			}
			else if (formObject is DropDownObject)
			{
				fieldIds.Add((formObject as DropDownObject).Field.Id);
			}
			else if (formObject is FileUploadObject)
			{
				fieldIds.Add((formObject as FileUploadObject).Field.Id);
			}
			else if (formObject is CheckedParagraphObject)
			{
				fieldIds = (formObject as CheckedParagraphObject).Fields.Select(x => x.Id).ToList();
			}
			else if (formObject is CheckboxesObject)
			{
				fieldIds = (formObject as CheckboxesObject).Fields.Select(x => x.Id).ToList();
			}
			else if (formObject is TableObject)
			{
				fieldIds = (formObject as TableObject).Fields.Select(x => x.Id).ToList();
			}
			
			return fieldIds;
		}
		
		/// <summary>
		/// Searches the evaluation's current form objects for a field with the given id and returns
		/// the first match, or null if there is none.
		/// </summary>
		private FormFieldBase GetExistingField(int fieldId)
		{
			foreach (FormObjectBase formObject in this.evaluation.FormObjects)
			{
				if (formObject is SingleLineTextObject)
				{
					if ((formObject as SingleLineTextObject).Field.Id == fieldId) return (formObject as SingleLineTextObject).Field;
				}
				else if (formObject is EmailAddressObject)
				{
					if ((formObject as EmailAddressObject).Field.Id == fieldId) return (formObject as EmailAddressObject).Field;
				}
				else if (formObject is ParagraphTextObject)
				{
					if ((formObject as ParagraphTextObject).Field.Id == fieldId) return (formObject as ParagraphTextObject).Field;
				}
				else if (formObject is DropDownObject)
				{
					if ((formObject as DropDownObject).Field.Id == fieldId) return (formObject as DropDownObject).Field;
				}
				else if (formObject is FileUploadObject)
				{
					if ((formObject as FileUploadObject).Field.Id == fieldId) return (formObject as FileUploadObject).Field;
				}
				else if (formObject is CheckedParagraphObject)
				{
					if ((formObject as CheckedParagraphObject).Fields.Any(x => x.Id == fieldId))
					{
						return (formObject as CheckedParagraphObject).Fields.FirstOrDefault(x => x.Id == fieldId);
					}
				}
				else if (formObject is CheckboxesObject)
				{
					if ((formObject as CheckboxesObject).Fields.Any(x => x.Id == fieldId))
					{
						return (formObject as CheckboxesObject).Fields.FirstOrDefault(x => x.Id == fieldId);
					}
				}
				else if (formObject is TableObject)
				{
					if ((formObject as TableObject).Fields.Any(x => x.Id == fieldId))
					{
						return (formObject as TableObject).Fields.FirstOrDefault(x => x.Id == fieldId);
					}
				}
			}
			
			return null;
		}
	}
}
