// Stands in for AjaxControlToolkit, which no registry serves: the extenders the pages use.
// Each works on the server, on the control named by TargetControlID: the modal popup shows or
// hides its panel, the calendar fills its text box with the day chosen, the masked edit and
// the slider set what the browser accepts, the auto-complete offers its service's suggestions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Compilation;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    /// <summary>What every extender shares: the control it works on.</summary>
    public abstract class ExtenderControlBase : Control
    {
        public string TargetControlID { get; set; }

        protected Control FindNear(string id) =>
            string.IsNullOrEmpty(id) ? null : NamingContainer.FindControl(id) ?? Page?.FindControl(id);

        protected Control TargetControl => FindNear(TargetControlID);

        /// <summary>True when the post back was sent by the control of the given ID.</summary>
        protected bool PostedBy(string id)
        {
            var control = FindNear(id);
            if (control == null || Page == null || !Page.IsPostBack) return false;
            var form = Page.Request.Form;
            return form["__EVENTTARGET"] == control.UniqueID ||
                   (control is IButtonControl && (form[control.UniqueID] != null || form[control.UniqueID + ".x"] != null));
        }
    }

    /// <summary>Shows the panel named by PopupControlID on the response in which Show is called or its target is clicked; hides it otherwise.</summary>
    public class ModalPopupExtender : ExtenderControlBase
    {
        private bool shown;

        public string PopupControlID { get; set; }

        public string CancelControlID { get; set; }

        public void Show() => shown = true;

        public void Hide() => shown = false;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (PostedBy(TargetControlID)) shown = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (PostedBy(CancelControlID)) shown = false;
            switch (FindNear(PopupControlID))
            {
                case WebControl popup:
                    popup.Visible = true;
                    if (shown) popup.Style.Remove("display"); else popup.Style["display"] = "none";
                    break;
                case System.Web.UI.HtmlControls.HtmlControl popup:
                    popup.Visible = true;
                    if (shown) popup.Style.Remove("display"); else popup.Style["display"] = "none";
                    break;
            }
        }
    }

    /// <summary>Opens a month calendar under its text box when PopupButtonID is clicked and writes the day chosen in Format.</summary>
    public class CalendarExtender : ExtenderControlBase, INamingContainer
    {
        private readonly System.Web.UI.WebControls.Calendar calendar = new System.Web.UI.WebControls.Calendar { ID = "Calendar", Visible = false };

        public CalendarExtender()
        {
            calendar.SelectionChanged += (s, e) =>
            {
                if (TargetControl is ITextControl target) target.Text = calendar.SelectedDate.ToString(Format);
                calendar.Visible = false;
            };
        }

        public string PopupButtonID { get; set; }

        public string Format { get; set; } = "d";

        protected override void CreateChildControls() => Controls.Add(calendar);

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (PostedBy(string.IsNullOrEmpty(PopupButtonID) ? TargetControlID : PopupButtonID)) calendar.Visible = true;
            if (calendar.Visible && TargetControl is ITextControl target &&
                DateTime.TryParseExact(target.Text, Format, null, System.Globalization.DateTimeStyles.None, out var date))
                calendar.SelectedDate = calendar.VisibleDate = date;
        }
    }

    /// <summary>Lets the text box take only text that fits Mask (9 a digit, L a letter, A a letter or digit, ? any).</summary>
    public class MaskedEditExtender : ExtenderControlBase
    {
        public string Mask { get; set; } = "";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!(TargetControl is TextBox target) || Mask.Length == 0) return;
            var pattern = string.Concat(Mask.Select(c => c == '9' ? "[0-9]" : c == 'L' ? "[A-Za-z]" : c == 'A' ? "[A-Za-z0-9]"
                : c == '?' ? "." : System.Text.RegularExpressions.Regex.Escape(c.ToString())));
            target.Attributes["pattern"] = pattern;
            target.MaxLength = Mask.Length;
        }
    }

    /// <summary>Turns its text box into a range between Minimum and Maximum and shows the value in BoundControlID.</summary>
    public class SliderExtender : ExtenderControlBase
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; } = 100;

        public string BoundControlID { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!(TargetControl is TextBox target)) return;
            target.TextMode = TextBoxMode.Range;
            // Mono's TextBox writes no type for the HTML5 modes
            if (Type.GetType("Mono.Runtime") != null) target.Attributes["type"] = "range";
            target.Attributes["min"] = Minimum.ToString(System.Globalization.CultureInfo.InvariantCulture);
            target.Attributes["max"] = Maximum.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(target.Text)) target.Text = Minimum.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (FindNear(BoundControlID) is ITextControl bound) bound.Text = target.Text;
        }
    }

    /// <summary>
    /// Offers, for the text its text box holds, the suggestions of the web service method
    /// ServiceMethod at ServicePath, as a list the browser shows under the text box.
    /// </summary>
    public class AutoCompleteExtender : ExtenderControlBase
    {
        public string ServicePath { get; set; }

        public string ServiceMethod { get; set; }

        /// <summary>Kept in the view state, as the toolkit keeps its extenders' properties across post-backs.</summary>
        public string ContextKey { get => (string)ViewState["ContextKey"]; set => ViewState["ContextKey"] = value; }

        public int MinimumPrefixLength { get; set; } = 3;

        public int CompletionSetCount { get; set; } = 10;

        /// <summary>Packs the text shown and the value behind it into one suggestion.</summary>
        public static string CreateAutoCompleteItem(string text, string value) =>
            new JavaScriptSerializer().Serialize(new Pair(text, value));

        private IEnumerable<string> Suggestions(string prefix)
        {
            var type = BuildManager.GetCompiledType(ServicePath);
            var method = type?.GetMethod(ServiceMethod);
            if (method == null) return new string[0];
            var args = method.GetParameters().Select(p =>
                p.Name == "prefixText" ? prefix : p.Name == "count" ? (object)CompletionSetCount : p.Name == "contextKey" ? ContextKey : null).ToArray();
            var items = (IEnumerable<string>)method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), args) ?? new string[0];
            return items.Select(i => i.StartsWith("{") ? Convert.ToString(new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(i)["First"]) : i);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!(TargetControl is TextBox target) || target.Text.Length < MinimumPrefixLength || string.IsNullOrEmpty(ServicePath)) return;
            writer.AddAttribute(HtmlTextWriterAttribute.Id, target.ClientID + "_list");
            writer.RenderBeginTag("datalist");
            foreach (var text in Suggestions(target.Text).Take(CompletionSetCount))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, text);
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (TargetControl is TextBox target) target.Attributes["list"] = target.ClientID + "_list";
        }
    }
}
