// Stands in for AjaxControlToolkit, which no registry serves: the accordion. It shows the
// headers of all its panes and the content of the selected one; a click on a header posts
// back and selects that pane.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    [ParseChildren(true), PersistChildren(false)]
    public class AccordionPane : WebControl, INamingContainer
    {
        public AccordionPane() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single), Browsable(false)]
        public ITemplate Header { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single), Browsable(false)]
        public ITemplate Content { get; set; }

        public Panel HeaderContainer { get { EnsureChildControls(); return headerContainer; } }

        public Panel ContentContainer { get { EnsureChildControls(); return contentContainer; } }

        private readonly Panel headerContainer = new Panel { ID = "header" };

        private readonly Panel contentContainer = new Panel { ID = "content" };

        protected override void CreateChildControls()
        {
            Header?.InstantiateIn(headerContainer);
            Content?.InstantiateIn(contentContainer);
            Controls.Add(headerContainer);
            Controls.Add(contentContainer);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }
    }

    /// <summary>The panes of an accordion; each pane added is also one of its child controls.</summary>
    public class AccordionPaneCollection : Collection<AccordionPane>
    {
        private readonly Accordion owner;

        internal AccordionPaneCollection(Accordion owner) => this.owner = owner;

        protected override void InsertItem(int index, AccordionPane item)
        {
            base.InsertItem(index, item);
            owner.Controls.AddAt(index, item);
        }

        protected override void RemoveItem(int index)
        {
            owner.Controls.Remove(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var pane in this) owner.Controls.Remove(pane);
            base.ClearItems();
        }

        protected override void SetItem(int index, AccordionPane item)
        {
            owner.Controls.Remove(this[index]);
            base.SetItem(index, item);
            owner.Controls.AddAt(index, item);
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class Accordion : WebControl, IPostBackEventHandler
    {
        public Accordion() : base(HtmlTextWriterTag.Div) => Panes = new AccordionPaneCollection(this);

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public AccordionPaneCollection Panes { get; }

        public int SelectedIndex
        {
            get => (int)(ViewState[nameof(SelectedIndex)] ?? 0);
            set => ViewState[nameof(SelectedIndex)] = value;
        }

        public void RaisePostBackEvent(string eventArgument) => SelectedIndex = int.Parse(eventArgument);

        /// <summary>
        /// In this stub a header is a link that posts back with its pane's index, and only the
        /// selected pane's content is written. The toolkit's Accordion instead writes every pane
        /// and opens or closes them in the browser without a post-back.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            int index = 0;
            foreach (var pane in Panes)
            {
                int i = index++;
                if (!pane.Visible) continue;
                writer.AddAttribute(HtmlTextWriterAttribute.Id, pane.ClientID);
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString()));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                pane.HeaderContainer.RenderControl(writer);
                writer.RenderEndTag();
                if (i == SelectedIndex) pane.ContentContainer.RenderControl(writer);
                writer.RenderEndTag();
            }
        }
    }
}
