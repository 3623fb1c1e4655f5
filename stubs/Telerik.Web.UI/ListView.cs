// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// the templated list view. It lays its items out from its templates (an empty-data template
// when there are none), filters, sorts and pages its data, keeps its items across post backs
// and raises ItemCommand and PageIndexChanged for the commands its items send.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadListViewDataItem : Control, INamingContainer, IDataItemContainer
    {
        internal RadListViewDataItem(int index, object dataItem)
        {
            DataItemIndex = index;
            DataItem = dataItem;
        }

        public object DataItem { get; }

        /// <summary>
        /// Items are numbered from zero on each page, so DataItemIndex always equals DisplayIndex
        /// here; in Telerik's list view DataItemIndex counts from the start of the whole data
        /// source, not from the first row of the page.
        /// </summary>
        public int DataItemIndex { get; }

        public int DisplayIndex => DataItemIndex;
    }

    public class RadListViewCommandEventArgs : CommandEventArgs
    {
        public RadListViewCommandEventArgs(RadListViewDataItem listViewItem, object commandSource, CommandEventArgs originalArgs)
            : base(originalArgs)
        {
            ListViewItem = listViewItem;
            CommandSource = commandSource;
        }

        public RadListViewDataItem ListViewItem { get; }

        public object CommandSource { get; }
    }

    public class RadListViewPageChangedEventArgs : EventArgs
    {
        public RadListViewPageChangedEventArgs(int newPageIndex) => NewPageIndex = newPageIndex;

        public int NewPageIndex { get; }
    }

    public delegate void RadListViewCommandEventHandler(object sender, RadListViewCommandEventArgs e);

    public delegate void RadListViewPageChangedEventHandler(object sender, RadListViewPageChangedEventArgs e);

    public class RadListViewSortExpressionCollection : List<string>
    {
        public void AddSortExpression(string fieldName) => Add(fieldName);
    }

    /// <summary>Collects conditions on fields; Build adds them to the list view's filter.</summary>
    public class RadListViewFilterExpressionBuilder
    {
        private readonly RadListViewFilterExpressionCollection owner;
        private readonly List<Func<object, bool>> conditions = new List<Func<object, bool>>();

        internal RadListViewFilterExpressionBuilder(RadListViewFilterExpressionCollection owner) => this.owner = owner;

        public RadListViewFilterExpressionBuilder EqualTo<T>(string fieldName, T value)
        {
            conditions.Add(row => DataBinder.Eval(row, fieldName) is T field && EqualityComparer<T>.Default.Equals(field, value));
            return this;
        }

        public void Build() => owner.AddRange(conditions);
    }

    public class RadListViewFilterExpressionCollection : List<Func<object, bool>>
    {
        public RadListViewFilterExpressionBuilder BuildExpression() => new RadListViewFilterExpressionBuilder(this);
    }

    [ParseChildren(true), PersistChildren(false)]
    public class RadListView : CompositeDataBoundControl
    {
        public RadListView() { }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadListView)), Browsable(false)]
        public ITemplate LayoutTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadListViewDataItem)), Browsable(false)]
        public ITemplate ItemTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadListView)), Browsable(false)]
        public ITemplate EmptyDataTemplate { get; set; }

        public string ItemPlaceholderID { get; set; } = "itemPlaceholder";

        public bool AllowPaging { get; set; }

        public int PageSize { get; set; } = 10;

        public int CurrentPageIndex
        {
            get => (int)(ViewState[nameof(CurrentPageIndex)] ?? 0);
            set => ViewState[nameof(CurrentPageIndex)] = value;
        }

        public int PageCount => (int)(ViewState[nameof(PageCount)] ?? 1);

        public RadListViewSortExpressionCollection SortExpressions { get; } = new RadListViewSortExpressionCollection();

        public RadListViewFilterExpressionCollection FilterExpressions { get; } = new RadListViewFilterExpressionCollection();

        private readonly List<RadListViewDataItem> items = new List<RadListViewDataItem>();

        public List<RadListViewDataItem> Items
        {
            get
            {
                EnsureChildControls();
                return items;
            }
        }

        public event RadListViewCommandEventHandler ItemCommand;

        public event RadListViewPageChangedEventHandler PageIndexChanged;

        /// <summary>Binds again to DataSource with the current filter, sort order and page.</summary>
        public void Rebind() => DataBind();

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Div;

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            items.Clear();
            var rows = dataSource?.Cast<object>().ToList() ?? new List<object>();
            if (dataBinding)
            {
                rows = rows.Where(r => FilterExpressions.All(f => f(r))).ToList();
                if (SortExpressions.Count > 0)
                {
                    var sorted = rows.OrderBy(r => DataBinder.Eval(r, SortExpressions[0]));
                    foreach (var field in SortExpressions.Skip(1)) sorted = sorted.ThenBy(r => DataBinder.Eval(r, field));
                    rows = sorted.ToList();
                }
                if (AllowPaging)
                {
                    ViewState[nameof(PageCount)] = Math.Max(1, (rows.Count + PageSize - 1) / PageSize);
                    if (CurrentPageIndex >= PageCount) CurrentPageIndex = PageCount - 1;
                    rows = rows.Skip(CurrentPageIndex * PageSize).Take(PageSize).ToList();
                }
                else
                    ViewState[nameof(PageCount)] = 1;
            }

            var container = new Control();
            Controls.Add(container);
            if (rows.Count == 0)
            {
                EmptyDataTemplate?.InstantiateIn(container);
                return 0;
            }

            LayoutTemplate?.InstantiateIn(container);
            var placeholder = LayoutTemplate == null ? null : container.FindControl(ItemPlaceholderID);
            var parent = placeholder?.Parent ?? container;
            int at = placeholder == null ? parent.Controls.Count : parent.Controls.IndexOf(placeholder);
            placeholder?.Parent.Controls.Remove(placeholder);
            for (int i = 0; i < rows.Count; i++)
            {
                var item = new RadListViewDataItem(i, rows[i]);
                ItemTemplate?.InstantiateIn(item);
                parent.Controls.AddAt(at + i, item);
                items.Add(item);
                if (dataBinding) item.DataBind();
            }
            return rows.Count;
        }

        /// <summary>"Page" commands (First, Prev, Next, Last or a page number) change the page; the rest raise ItemCommand.</summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            if (!(args is CommandEventArgs command)) return false;
            if (command.CommandName == "Page")
            {
                var argument = Convert.ToString(command.CommandArgument);
                int page = argument == "First" ? 0 : argument == "Prev" ? CurrentPageIndex - 1 : argument == "Next" ? CurrentPageIndex + 1
                    : argument == "Last" ? PageCount - 1 : int.Parse(argument, CultureInfo.InvariantCulture) - 1;
                page = Math.Max(0, Math.Min(PageCount - 1, page));
                CurrentPageIndex = page;
                PageIndexChanged?.Invoke(this, new RadListViewPageChangedEventArgs(page));
                return true;
            }
            var item = source as Control;
            while (item != null && !(item is RadListViewDataItem)) item = item.Parent;
            ItemCommand?.Invoke(this, new RadListViewCommandEventArgs(item as RadListViewDataItem, source, command));
            return true;
        }
    }
}
