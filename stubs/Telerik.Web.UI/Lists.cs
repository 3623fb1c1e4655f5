// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// drop-down list, combo box and list box. Each renders its items as HTML form fields,
// keeps them (with their attributes) across post backs and reads back what was chosen.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>What the three list controls share: items, the selection and its post back.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public abstract class RadListControlBase<TItem> : WebControl, IPostBackDataHandler where TItem : ControlItem, new()
    {
        private bool selectionChanged;

        protected RadListControlBase(HtmlTextWriterTag tag) : base(tag) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ControlItemCollection<TItem> Items { get; } = new ControlItemCollection<TItem>();

        public bool AutoPostBack { get; set; }

        public virtual int SelectedIndex
        {
            get => Items.FindIndex(i => i.Selected);
            set
            {
                ClearSelection();
                if (value >= 0 && value < Items.Count) Items[value].Selected = true;
            }
        }

        public TItem SelectedItem => SelectedIndex < 0 ? null : Items[SelectedIndex];

        public string SelectedValue
        {
            get => SelectedItem?.Value ?? "";
            set => SelectedIndex = Items.FindIndex(i => i.Value == value);
        }

        public string SelectedText => SelectedItem?.Text ?? "";

        public void ClearSelection()
        {
            foreach (var item in Items) item.Selected = false;
        }

        public TItem FindItemByText(string text) => Items.FindItemByText(text);

        public TItem FindItemByValue(string value) => Items.FindItemByValue(value);

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        protected override object SaveViewState() =>
            new object[] { base.SaveViewState(), Items.Select(i => i.SaveItem()).ToArray() };

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            Items.Clear();
            foreach (var itemState in (object[])state[1])
            {
                var item = new TItem();
                item.LoadItem(itemState);
                Items.Add(item);
            }
        }

        /// <summary>Takes what the browser posted for this control; true when the selection changed.</summary>
        protected abstract bool ReadPostData(NameValueCollection form);

        protected virtual void OnSelectionChanged() { }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (!Enabled) return false;
            selectionChanged = ReadPostData(postCollection);
            return selectionChanged;
        }

        public void RaisePostDataChangedEvent()
        {
            if (selectionChanged) OnSelectionChanged();
        }

        protected void AddAutoPostBack(HtmlTextWriter writer)
        {
            if (AutoPostBack)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, ""));
        }

        protected void RenderOption(HtmlTextWriter writer, string value, string text, bool selected, ControlItem item)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Value, value);
            if (selected) writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
            if (item != null && !item.Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.RenderBeginTag(HtmlTextWriterTag.Option);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
        }

        /// <summary>Renders a select element whose options post back the item's index.</summary>
        protected void RenderSelect(HtmlTextWriter writer, string emptyText)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            AddAutoPostBack(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            int selected = SelectedIndex;
            if (!string.IsNullOrEmpty(emptyText) || selected < 0) RenderOption(writer, "-1", emptyText ?? "", selected < 0, null);
            for (int i = 0; i < Items.Count; i++) RenderOption(writer, i.ToString(), Items[i].Text, i == selected, Items[i]);
            writer.RenderEndTag();
        }

        /// <summary>Reads the index a select element posted back.</summary>
        protected bool ReadSelect(NameValueCollection form)
        {
            if (!int.TryParse(form[UniqueID], out int index)) return false;
            if (index >= Items.Count) index = -1;
            if (index == SelectedIndex) return false;
            SelectedIndex = index;
            return true;
        }
    }

    public class DropDownListItem : ControlItem
    {
        public DropDownListItem() { }

        public DropDownListItem(string text, string value)
        {
            Text = text;
            Value = value;
        }
    }

    public class DropDownListEventArgs : EventArgs
    {
        public DropDownListEventArgs(int index, string text, string value)
        {
            Index = index;
            Text = text;
            Value = value;
        }

        public int Index { get; }

        public string Text { get; }

        public string Value { get; }
    }

    public delegate void DropDownListEventHandler(object sender, DropDownListEventArgs e);

    /// <summary>A drop-down list; without DefaultMessage the first item is chosen until another is.</summary>
    public class RadDropDownList : RadListControlBase<DropDownListItem>
    {
        public RadDropDownList() : base(HtmlTextWriterTag.Span) { }

        public string DefaultMessage { get; set; } = "";

        public override int SelectedIndex
        {
            get
            {
                int index = base.SelectedIndex;
                return index < 0 && DefaultMessage.Length == 0 && Items.Count > 0 ? 0 : index;
            }
            set => base.SelectedIndex = value;
        }

        public event DropDownListEventHandler SelectedIndexChanged;

        protected override bool ReadPostData(NameValueCollection form) => ReadSelect(form);

        protected override void OnSelectionChanged() =>
            SelectedIndexChanged?.Invoke(this, new DropDownListEventArgs(SelectedIndex, SelectedText, SelectedValue));

        protected override void RenderContents(HtmlTextWriter writer) => RenderSelect(writer, DefaultMessage);
    }

    public class RadComboBoxItem : ControlItem
    {
        public RadComboBoxItem() { }

        public RadComboBoxItem(string text) : this(text, text) { }

        public RadComboBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }
    }

    /// <summary>A combo box: a list of items with a message shown while none is chosen.</summary>
    public class RadComboBox : RadListControlBase<RadComboBoxItem>
    {
        public RadComboBox() : base(HtmlTextWriterTag.Span) { }

        public string EmptyMessage { get; set; } = "";

        /// <summary>
        /// Setting Text here selects the item with that text, or clears the selection when no item
        /// has it. Reading Text gives the chosen item's text. In Telerik's combo box, Text is what
        /// the input shows, and setting it chooses no item.
        /// </summary>
        public string Text
        {
            get => SelectedText;
            set => SelectedIndex = Items.FindIndex(i => i.Text == value);
        }

        /// <summary>
        /// No event is raised when the selection changes, since OnSelectionChanged is not
        /// overridden. Telerik's combo box raises SelectedIndexChanged in that case.
        /// </summary>
        protected override bool ReadPostData(NameValueCollection form) => ReadSelect(form);

        protected override void RenderContents(HtmlTextWriter writer) => RenderSelect(writer, EmptyMessage);
    }

    public class RadListBoxItem : ControlItem
    {
        public RadListBoxItem() { }

        public RadListBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public bool Checked { get; set; }

        internal override bool Checked2 { get => Checked; set => Checked = value; }
    }

    public class RadListBoxTransferredEventArgs : EventArgs
    {
        public RadListBoxTransferredEventArgs(IList<RadListBoxItem> items, RadListBox sourceListBox, RadListBox destinationListBox)
        {
            Items = items;
            SourceListBox = sourceListBox;
            DestinationListBox = destinationListBox;
        }

        public IList<RadListBoxItem> Items { get; }

        public RadListBox SourceListBox { get; }

        public RadListBox DestinationListBox { get; }
    }

    public delegate void RadListBoxTransferredEventHandler(object sender, RadListBoxTransferredEventArgs e);

    /// <summary>
    /// A list box with a header, optional check boxes and, with TransferToID, buttons that move
    /// the selected items to the other list box and back.
    /// </summary>
    public class RadListBox : RadListControlBase<RadListBoxItem>, IPostBackEventHandler, INamingContainer
    {
        private readonly Panel header = new Panel { ID = "Header" };

        public RadListBox() : base(HtmlTextWriterTag.Div) { }

        public bool CheckBoxes { get; set; }

        public string TransferToID { get; set; }

        public ListSelectionMode SelectionMode { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single), Browsable(false)]
        public ITemplate HeaderTemplate { get; set; }

        public Control Header { get { EnsureChildControls(); return header; } }

        /// <summary>The controls each item shows beside its text; they are the item's child controls (Controls[0], [1], ...).</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadListBoxItem)), Browsable(false)]
        public ITemplate ItemTemplate { get; set; }

        public IList<RadListBoxItem> SelectedItems => Items.Where(i => i.Selected).ToList();

        public event RadListBoxTransferredEventHandler Transferred;

        public event EventHandler SelectedIndexChanged;

        protected override void OnSelectionChanged() => SelectedIndexChanged?.Invoke(this, EventArgs.Empty);

        protected override void CreateChildControls()
        {
            Controls.Clear();
            HeaderTemplate?.InstantiateIn(header);
            Controls.Add(header);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        public override void DataBind()
        {
            base.DataBind();
            ShowItemTemplates();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            ShowItemTemplates();
        }

        // With an item template, each item is a child control of the list box holding the template's controls; the items
        // no longer in the list leave it.
        private void ShowItemTemplates()
        {
            if (ItemTemplate == null) return;
            EnsureChildControls();
            foreach (var gone in Controls.OfType<RadListBoxItem>().Where(i => !Items.Contains(i)).ToList()) Controls.Remove(gone);
            foreach (var item in Items.Where(i => i.Parent != this))
            {
                if (item.Controls.Count == 0) ItemTemplate.InstantiateIn(item);
                Controls.Add(item);
            }
        }

        /// <summary>"Transfer" moves the selected items to TransferToID's list box, "TransferBack" moves them back.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            var other = NamingContainer.FindControl(TransferToID ?? "") as RadListBox;
            if (other == null) return;
            bool back = eventArgument == "TransferBack";
            var source = back ? other : this;
            var destination = back ? this : other;
            var moved = source.SelectedItems;
            foreach (var item in moved)
            {
                source.Items.Remove(item);
                destination.Items.Add(item);
            }
            Transferred?.Invoke(this, new RadListBoxTransferredEventArgs(moved, source, destination));
        }

        protected override bool ReadPostData(NameValueCollection form)
        {
            var chosen = new HashSet<string>(form.GetValues(UniqueID) ?? new string[0]);
            var before = SelectedIndex;
            for (int i = 0; i < Items.Count; i++)
            {
                if (CheckBoxes) Items[i].Checked = form[UniqueID + "$c" + i] != null;
                Items[i].Selected = chosen.Contains(i.ToString());
            }
            return before != SelectedIndex;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            header.RenderControl(writer);
            if (CheckBoxes)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Label);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                    writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$c" + i);
                    if (Items[i].Checked) writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                    if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    writer.RenderEndTag();
                    writer.WriteEncodedText(Items[i].Text);
                    writer.RenderEndTag();
                    if (ItemTemplate != null)
                        foreach (Control control in Items[i].Controls) control.RenderControl(writer);
                }
                return;
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Size, Math.Max(2, Items.Count).ToString());
            if (SelectionMode == ListSelectionMode.Multiple) writer.AddAttribute(HtmlTextWriterAttribute.Multiple, "multiple");
            if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            AddAutoPostBack(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            for (int i = 0; i < Items.Count; i++) RenderOption(writer, i.ToString(), Items[i].Text, Items[i].Selected, Items[i]);
            writer.RenderEndTag();
            if (!string.IsNullOrEmpty(TransferToID))
            {
                RenderTransferLink(writer, "Transfer", "\u203a");
                RenderTransferLink(writer, "TransferBack", "\u2039");
            }
        }

        private void RenderTransferLink(HtmlTextWriter writer, string argument, string text)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, argument));
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
        }
    }
}
