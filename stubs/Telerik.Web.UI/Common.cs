// Stands in for Telerik.Web.UI (Telerik UI for ASP.NET AJAX), which no registry serves:
// the shared pieces of its list controls (items that carry text, value and attributes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum RenderMode { Classic, Lightweight, Mobile, Auto }

    /// <summary>An item of a list control: a web control so that its attributes travel with it.</summary>
    public abstract class ControlItem : WebControl, IComparable<ControlItem>
    {
        protected ControlItem() : base(HtmlTextWriterTag.Unknown) { }

        public string Text { get; set; } = "";

        public string Value { get; set; } = "";

        public bool Selected { get; set; }

        internal IList OwnerList { get; set; }

        public int Index => OwnerList == null ? -1 : OwnerList.IndexOf(this);

        public override string ToString() => Text;

        public int CompareTo(ControlItem other) => string.Compare(Text, other?.Text, StringComparison.CurrentCulture);

        internal virtual bool Checked2 { get => false; set { } }

        internal object SaveItem()
        {
            var attributes = new List<string>();
            foreach (string key in Attributes.Keys) { attributes.Add(key); attributes.Add(Attributes[key]); }
            return new object[] { Text, Value, Selected, Checked2, attributes.ToArray(), Enabled };
        }

        internal void LoadItem(object state)
        {
            var values = (object[])state;
            Text = (string)values[0];
            Value = (string)values[1];
            Selected = (bool)values[2];
            Checked2 = (bool)values[3];
            var attributes = (string[])values[4];
            for (int i = 0; i < attributes.Length; i += 2) Attributes[attributes[i]] = attributes[i + 1];
            Enabled = (bool)values[5];
        }
    }

    /// <summary>An ordered list of items that knows its owner's selection rules.</summary>
    public class ControlItemCollection<T> : List<T> where T : ControlItem
    {
        public new void Add(T item) { item.OwnerList = this; base.Add(item); }

        public new void Insert(int index, T item) { item.OwnerList = this; base.Insert(index, item); }

        public T FindItemByText(string text) => Find(i => i.Text == text);

        public T FindItemByValue(string value) => Find(i => i.Value == value);
    }

    /// <summary>Turns what a control is handed as DataSource into a list of rows.</summary>
    internal static class DataRows
    {
        public static IEnumerable Of(object source)
        {
            switch (source)
            {
                case null: return new object[0];
                case DataSet ds: return ds.Tables.Count == 0 ? (IEnumerable)new object[0] : ds.Tables[0].DefaultView;
                case DataTable dt: return dt.DefaultView;
                case IListSource ls: return ls.GetList();
                case IEnumerable e: return e;
                default: return new[] { source };
            }
        }

        public static string Field(object row, string field)
        {
            if (string.IsNullOrEmpty(field)) return Convert.ToString(row);
            var value = DataBinder.Eval(row, field);
            return value == null || value == DBNull.Value ? "" : Convert.ToString(value);
        }
    }
}
