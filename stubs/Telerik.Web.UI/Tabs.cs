// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// the tab strip and the multi page. A click on a tab posts back, selects it and shows the
// page view of the same position in the multi page named by MultiPageID.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadTab
    {
        public string Text { get; set; } = "";

        public string Value { get; set; } = "";

        public bool Selected { get; set; }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class RadTabStrip : WebControl, IPostBackEventHandler
    {
        public RadTabStrip() : base(HtmlTextWriterTag.Ul) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<RadTab> Tabs { get; } = new List<RadTab>();

        public string MultiPageID { get; set; }

        public int SelectedIndex
        {
            get => (int?)ViewState[nameof(SelectedIndex)] ?? Math.Max(0, Tabs.FindIndex(t => t.Selected));
            set => ViewState[nameof(SelectedIndex)] = value;
        }

        public RadTab FindTabByValue(string value) => Tabs.FirstOrDefault(t => t.Value == value);

        public void RaisePostBackEvent(string eventArgument)
        {
            SelectedIndex = int.Parse(eventArgument);
            if (NamingContainer.FindControl(MultiPageID ?? "") is RadMultiPage pages) pages.SelectedIndex = SelectedIndex;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < Tabs.Count; i++)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (i == SelectedIndex)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                    writer.WriteEncodedText(Tabs[i].Text);
                }
                else
                {
                    // Each click posts back; the library switches tabs and the multi page's views
                    // in the browser unless told to post back.
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString()));
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.WriteEncodedText(Tabs[i].Text);
                }
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
        }
    }

    /// <summary>Holds page views and shows the selected one.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class RadMultiPage : WebControl
    {
        public RadMultiPage() : base(HtmlTextWriterTag.Div) { }

        public int SelectedIndex
        {
            get => (int)(ViewState[nameof(SelectedIndex)] ?? 0);
            set => ViewState[nameof(SelectedIndex)] = value;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var views = Controls.OfType<RadPageView>().ToList();
            // Only the selected view is rendered; the library renders every view and hides the
            // others.
            if (SelectedIndex >= 0 && SelectedIndex < views.Count) views[SelectedIndex].RenderControl(writer);
        }
    }

    public class RadPageView : Panel { }
}
