/*
 * Renders one file-upload question and moves its file between the request and the plugin file
 * store. In Edit mode, OnInit builds a hidden field holding the saved file name, a download link
 * and a FileUpload control. ParseSubmittedValue, SaveUploadedFile and GetUnsavedFileStream find
 * these controls by ID, so they work only on a control that was initialised in Edit mode.
 * ParseSubmittedValue picks the answer's file name, and SaveUploadedFile stores the posted bytes
 * and returns the stored name.
 */
using System;
using System.IO;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation.Forms.Partials
{
    public class FileUploadView : SingleFieldFormObjectViewBase
    {
        protected System.Web.UI.WebControls.PlaceHolder phField;
        protected System.Web.UI.WebControls.PlaceHolder phScripts;
        /// <summary>
        /// Receives the FileUpload's client ID in Edit mode, for use by the control's markup.
        /// </summary>
        protected System.Web.UI.WebControls.Literal ltrFileInputId;

        public FileUploadObject ViewModel { get; set; }

        public override void SetFormObject(IFormObject formObject)
        {
            // Other object types are ignored, leaving ViewModel unchanged.
            if (formObject is FileUploadObject)
            {
                ViewModel = (FileUploadObject)formObject;
            }
        }

        public override ResponseValue ParseSubmittedValue()
        {
            var responseValue = new ResponseValue();
            responseValue.Evaluation = ViewModel.Evaluation;
            responseValue.Object = ViewModel;
            responseValue.Field = ViewModel.Field;

            int fieldId = this.ViewModel.Field.Id;

            // Both controls are found by the IDs that OnInit gives them, e.g. FileNameField7 and
            // Field7 for field 7.
            var filenameInput = (System.Web.UI.WebControls.HiddenField)this.phField.FindControl("FileNameField" + fieldId.ToString());
            var fileInput = (System.Web.UI.WebControls.FileUpload)this.phField.FindControl("Field" + fieldId.ToString());

            // A newly posted file takes priority; otherwise the hidden field's earlier name keeps
            // the existing attachment. With neither, StringValue stays unset.
            if (fileInput.HasFile)
            {
                responseValue.StringValue = fileInput.FileName;
            }
            else if (string.IsNullOrEmpty(filenameInput.Value) == false)
            {
                responseValue.StringValue = filenameInput.Value;
            }

            return responseValue;
        }

        /// <summary>
        /// Saves the posted file only when one was sent and returns the file name the store
        /// reports. When no file was posted it returns an empty string, and any existing attachment
        /// is left alone.
        /// </summary>
        public string SaveUploadedFile(Response response, ResponseValue responseValue)
        {
            int fieldId = this.ViewModel.Field.Id;

            var fileInput = (System.Web.UI.WebControls.FileUpload)this.phField.FindControl("Field" + fieldId.ToString());

            if (fileInput.HasFile)
            {
                var store = PluginLoader.GetFileStorePlugin();
                var fileStoreResponse = store.SaveAttachment(response, responseValue, this.ViewModel.Field.Id, fileInput.FileName, fileInput.FileContent);

                return fileStoreResponse.FileName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the posted file's content stream without storing it.
        /// </summary>
        public Stream GetUnsavedFileStream()
        {
            int fieldId = this.ViewModel.Field.Id;

            var fileInput = (System.Web.UI.WebControls.FileUpload)this.phField.FindControl("Field" + fieldId.ToString());

            return fileInput.FileContent;
        }

        protected override void OnInit(EventArgs e)
        {
            if (this.Mode == FormObjectMode.Build)
            {
                var markup = ViewModel.Field.FormBuilderMarkup();
                this.phField.Controls.Add(new System.Web.UI.WebControls.Literal() { Text = markup });
            }
            else if (this.Mode == FormObjectMode.View)
            {
                // A link is shown only when an answer with a non-empty file name exists, and its
                // URL comes from the file store for that answer.
                if (this.SubmittedValue != null && this.SubmittedValue.StringValue.IsNotNullOrEmpty())
                {
                    var fileStore = PluginLoader.GetFileStorePlugin();

                    var link = new System.Web.UI.WebControls.HyperLink();
                    link.Text = "Download File";
                    link.NavigateUrl = fileStore.GetAttachmentFileInfo(this.SubmittedValue).Url;
                    link.Target = "_blank";

                    this.phField.Controls.Add(link);
                }
            }
            else if (this.Mode == FormObjectMode.Edit)
            {
                // The hidden field is created on every Edit render and carries the saved file name
                // across the post, so submitting again without choosing a file keeps the
                // attachment.
                var fileNameField = new System.Web.UI.WebControls.HiddenField();
                fileNameField.ID = "FileNameField" + ViewModel.Field.Id.ToString();
                this.phField.Controls.Add(fileNameField);

                if (this.SubmittedValue != null && this.SubmittedValue.StringValue.IsNotNullOrEmpty())
                {
                    fileNameField.Value = this.SubmittedValue.StringValue;

                    var fileStore = PluginLoader.GetFileStorePlugin();

                    var link = new System.Web.UI.WebControls.HyperLink();
                    link.Text = "Download File";
                    link.NavigateUrl = fileStore.GetAttachmentFileInfo(this.SubmittedValue).Url;
                    link.Target = "_blank";
                    link.CssClass = "download-link";

                    this.phField.Controls.Add(link);
                }

                var fu = new System.Web.UI.WebControls.FileUpload();
                fu.ID = "Field" + ViewModel.Field.Id.ToString();
                fu.Style.Add("width", ViewModel.Field.Properties.Width.ToString());
                // The allowed formats are passed to the browser as a data-file-formats attribute.
                fu.Attributes.Add("data-file-formats", ViewModel.Properties.FileFormats);
                this.phField.Controls.Add(fu);

                // ClientID is read after the control is added to phField, so it includes the
                // naming-container prefix.
                this.ltrFileInputId.Text = fu.ClientID;
            }
        }

        protected string RequiredIndicatorMarkup()
        {
            var markup = string.Empty;
            // Adds the asterisk only for a required field.
            if (this.ViewModel.Properties.Required == true)
            {
                markup += "<span class=\"required-indicator\">*</span>";
            }

            return markup;
        }

        protected string ObjectBoxStyles()
        {
            var style = string.Empty;

            style = string.Format("margin-left: {0}px; margin-bottom: {1}px;", ViewModel.Properties.LeftMargin, ViewModel.Properties.BottomMargin);

            return style;
        }

        protected string LabelStyles()
        {
            var style = string.Empty;

            style = string.Format("width: {0}px;", ViewModel.Properties.LabelWidth);

            return style;
        }
    }
}
