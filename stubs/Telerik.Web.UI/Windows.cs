// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// windows, notifications, tooltips and the light box. Each renders its content in a
// container that is shown when the code says so and hidden otherwise.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>A box with a title bar and content, hidden until shown.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class RadWindow : WebControl, INamingContainer
    {
        public RadWindow() : base(HtmlTextWriterTag.Div) { }

        public string Title { get; set; } = "";

        public string Skin { get; set; }

        public string NavigateUrl { get; set; }

        public bool VisibleOnPageLoad { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single), Browsable(false)]
        public ITemplate ContentTemplate { get; set; }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            ContentTemplate?.InstantiateIn(this);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // Telerik shows RadWindow as a floating popup with client script. This stub renders a
            // plain div, hidden by an inline display:none unless VisibleOnPageLoad is set, and
            // never applies Skin.
            if (!VisibleOnPageLoad) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (Title.Length > 0)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.H3);
                writer.WriteEncodedText(Title);
                writer.RenderEndTag();
            }
            if (!string.IsNullOrEmpty(NavigateUrl))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(NavigateUrl));
                writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
                writer.RenderEndTag();
            }
            base.RenderContents(writer);
        }
    }

    /// <summary>Holds the windows of a page, placed in it as its children.</summary>
    public class RadWindowManager : PlaceHolder { }

    public enum NotificationPosition { TopLeft, TopCenter, TopRight, MiddleLeft, Center, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public enum NotificationAnimation { None, Resize, Fade, Slide, FlyIn }

    /// <summary>A message box that is shown on the response in which Show is called.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class RadNotification : WebControl, INamingContainer
    {
        private readonly PlaceHolder content = new PlaceHolder();
        private bool shown;

        public RadNotification() : base(HtmlTextWriterTag.Div) { }

        public string Title { get; set; } = "";

        public string Text { get; set; } = "";

        /// <summary>
        /// Skin, the icons, Animation, AnimationDuration, EnableShadow and EnableRoundedCorners are
        /// stored but never rendered by this stub, whereas Telerik applies them.
        /// </summary>
        public string Skin { get; set; }

        public string TitleIcon { get; set; }

        public string ContentIcon { get; set; }

        public bool VisibleTitlebar { get; set; } = true;

        public bool VisibleOnPageLoad { get; set; }

        public NotificationPosition Position { get; set; } = NotificationPosition.BottomRight;

        public NotificationAnimation Animation { get; set; }

        public int AnimationDuration { get; set; }

        public bool EnableShadow { get; set; }

        public bool EnableRoundedCorners { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single), Browsable(false)]
        public ITemplate ContentTemplate { get; set; }

        public Control ContentContainer { get { EnsureChildControls(); return content; } }

        /// <summary>
        /// Telerik shows the notification with client script. Here Show only drops the display:none
        /// for this response, because shown is not kept across requests.
        /// </summary>
        public void Show() => shown = true;

        public void Show(string text)
        {
            Text = text;
            shown = true;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            ContentTemplate?.InstantiateIn(content);
            Controls.Add(content);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "notification " + Position.ToString().ToLowerInvariant());
            if (!shown && !VisibleOnPageLoad) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (VisibleTitlebar && Title.Length > 0)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                writer.WriteEncodedText(Title);
                writer.RenderEndTag();
            }
            if (Text.Length > 0)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.P);
                writer.Write(Text);
                writer.RenderEndTag();
            }
            base.RenderContents(writer);
        }
    }

    /// <summary>Help text for one control: given to the control as its title and kept beside it.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class RadToolTip : WebControl
    {
        public RadToolTip() : base(HtmlTextWriterTag.Span) { }

        public string TargetControlID { get; set; }

        public string Text { get; set; } = "";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Telerik shows a popup on the client when the target is hovered. This stub only
            // copies Text into the target's ToolTip, and only when that ToolTip is still empty.
            if (!string.IsNullOrEmpty(TargetControlID) && Text.Length > 0 &&
                NamingContainer.FindControl(TargetControlID) is WebControl target && string.IsNullOrEmpty(target.ToolTip))
                target.ToolTip = Text;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("role", "tooltip");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(Text);
            base.RenderContents(writer);
        }
    }

    public class ToolTipTargetControl
    {
        public ToolTipTargetControl(string targetControlID, string value, bool isClientID)
        {
            TargetControlID = targetControlID;
            Value = value;
            IsClientID = isClientID;
        }

        public string TargetControlID { get; }

        public string Value { get; }

        public bool IsClientID { get; }
    }

    public class ToolTipTargetControlCollection : List<ToolTipTargetControl>
    {
        public void Add(string targetControlID, string value, bool isClientID) =>
            Add(new ToolTipTargetControl(targetControlID, value, isClientID));
    }

    public class ToolTipUpdateEventArgs : EventArgs
    {
        public ToolTipUpdateEventArgs(string value, UpdatePanel updatePanel)
        {
            Value = value;
            UpdatePanel = updatePanel;
        }

        public string Value { get; }

        public UpdatePanel UpdatePanel { get; }
    }

    /// <summary>
    /// Tooltips for many targets whose content the page makes on request: a post back to the
    /// manager with a target's value raises AjaxUpdate, and the content the handler puts in the
    /// panel is rendered with the response.
    /// </summary>
    public class RadToolTipManager : WebControl, IPostBackEventHandler, INamingContainer
    {
        public RadToolTipManager() : base(HtmlTextWriterTag.Div) { }

        public ToolTipTargetControlCollection TargetControls { get; } = new ToolTipTargetControlCollection();

        public event EventHandler<ToolTipUpdateEventArgs> AjaxUpdate;

        public void RaisePostBackEvent(string eventArgument)
        {
            var panel = new UpdatePanel { ID = "Content" };
            Controls.Add(panel);
            AjaxUpdate?.Invoke(this, new ToolTipUpdateEventArgs(eventArgument, panel));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Telerik requests the content by AJAX when a tooltip opens. This stub renders one
            // empty postback link per target, so AjaxUpdate runs only after a full postback.
            foreach (var target in TargetControls)
            {
                writer.AddAttribute("data-target", target.TargetControlID);
                writer.AddAttribute(HtmlTextWriterAttribute.Href,
                    Page.ClientScript.GetPostBackClientHyperlink(this, target.Value));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.RenderEndTag();
            }
            base.RenderContents(writer);
        }
    }

    /// <summary>A box that shows the pictures placed in it.</summary>
    public class RadLightBox : Panel { }
}
