// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// menu items, context menus and tool bars, as lists the code fills and prunes.
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadMenuItem
    {
        public string Text { get; set; } = "";

        public string Value { get; set; } = "";

        public string ImageUrl { get; set; }

        public bool IsSeparator { get; set; }

        public RadMenuItemCollection Items { get; } = new RadMenuItemCollection();

        internal RadMenuItemCollection Owner { get; set; }

        /// <summary>Takes the item out of the menu that holds it.</summary>
        public void Remove() => Owner?.Remove(this);
    }

    public class RadMenuItemCollection : List<RadMenuItem>
    {
        public new void Add(RadMenuItem item)
        {
            item.Owner = this;
            base.Add(item);
        }

        internal IEnumerable<RadMenuItem> Flatten() => this.ToList().SelectMany(i => new[] { i }.Concat(i.Items.Flatten()));
    }

    /// <summary>A menu shown for an element; renders its items as a list.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class RadContextMenu : WebControl
    {
        public RadContextMenu() : base(HtmlTextWriterTag.Ul) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadMenuItemCollection Items { get; } = new RadMenuItemCollection();

        /// <summary>Every item of the menu, sub-items included.</summary>
        public IList<RadMenuItem> GetAllItems() => Items.Flatten().ToList();

        public RadMenuItem FindItemByText(string text) => GetAllItems().FirstOrDefault(i => i.Text == text);

        /// <summary>
        /// View state keeps only the top-level items, so sub-items are gone after a post back in
        /// this stub; the library keeps the whole item tree.
        /// </summary>
        protected override object SaveViewState() =>
            new object[] { base.SaveViewState(), Items.Select(i => new object[] { i.Text, i.Value, i.ImageUrl, i.IsSeparator }).ToArray() };

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            Items.Clear();
            foreach (object[] item in (object[])state[1])
                Items.Add(new RadMenuItem { Text = (string)item[0], Value = (string)item[1], ImageUrl = (string)item[2], IsSeparator = (bool)item[3] });
        }

        /// <summary>
        /// Only top-level items are drawn, as an always visible list; the library renders nested
        /// levels and shows the menu as a popup on demand.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (var item in Items)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (!item.IsSeparator) writer.WriteEncodedText(item.Text);
                writer.RenderEndTag();
            }
        }
    }

    public class RadToolBarButton
    {
        public string Text { get; set; } = "";

        public string Value { get; set; } = "";

        public string ToolTip { get; set; }

        public string CommandName { get; set; }

        public string CommandArgument { get; set; }
    }

    public class RadToolBarItemCollection : List<RadToolBarButton>
    {
        public RadToolBarButton FindItemByValue(string value) => Find(b => b.Value == value);
    }

    /// <summary>A row of buttons; a click calls the page's function OnClientButtonClicked with the button.</summary>
    public class RadToolBar : WebControl
    {
        public RadToolBar() : base(HtmlTextWriterTag.Div) { }

        public RadToolBarItemCollection Items { get; } = new RadToolBarItemCollection();

        public string OnClientButtonClicked { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == null) continue;
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                if (!string.IsNullOrEmpty(Items[i].ToolTip)) writer.AddAttribute(HtmlTextWriterAttribute.Title, Items[i].ToolTip);
                writer.AddAttribute("data-command", Items[i].CommandName ?? "");
                writer.AddAttribute("data-argument", Items[i].CommandArgument ?? "");
                // The handler gets the HTML button and the browser event here; the library calls
                // it with its client tool bar and an arguments object whose get_item() gives the
                // button.
                if (!string.IsNullOrEmpty(OnClientButtonClicked))
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, OnClientButtonClicked + "(this, event);");
                writer.RenderBeginTag(HtmlTextWriterTag.Button);
                writer.WriteEncodedText(Items[i].Text);
                writer.RenderEndTag();
            }
        }
    }
}
