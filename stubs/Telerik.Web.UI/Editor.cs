// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// the HTML editor, as a text area that posts back the HTML the user wrote.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    [Flags]
    public enum EditModes { Design = 1, Html = 2, Preview = 4, All = 7 }

    public class RadEditor : WebControl, IPostBackDataHandler
    {
        public RadEditor() : base(HtmlTextWriterTag.Textarea) { }

        public string Content
        {
            get => (string)ViewState[nameof(Content)] ?? "";
            set => ViewState[nameof(Content)] = value;
        }

        public EditModes EditModes { get; set; } = EditModes.All;

        /// <summary>The fonts offered to the writer.</summary>
        public List<string> FontNames { get; } = new List<string>();

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
        }

        protected override void RenderContents(HtmlTextWriter writer) => writer.WriteEncodedText(Content);

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            var posted = postCollection[postDataKey];
            if (posted == null || posted == Content) return false;
            Content = posted;
            return true;
        }

        public void RaisePostDataChangedEvent() { }
    }
}
