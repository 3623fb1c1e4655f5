// Stands in for Kendo.Mvc (Telerik UI for ASP.NET MVC): the grid's read request (page, page size,
// sort, filter, group) as the MVC areas' Grid_Read actions take it with [DataSourceRequest], bound
// from the grid's query values ("sort=Name-asc~Date-desc", "filter=Name~contains~'x'~and~Id~gt~2").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web.Mvc;

namespace Kendo.Mvc
{
    public enum ListSortDirection { Ascending, Descending }

    public class SortDescriptor
    {
        public string Member { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class GroupDescriptor : SortDescriptor
    {
    }

    public enum FilterCompositionLogicalOperator { And, Or }

    public interface IFilterDescriptor
    {
    }

    public class FilterDescriptor : IFilterDescriptor
    {
        public string Member { get; set; }
        /// <summary>
        /// The grid's operator token is kept as text, such as contains or gte, whereas Kendo's
        /// FilterDescriptor types Operator as its FilterOperator enum.
        /// </summary>
        public string Operator { get; set; }
        public object Value { get; set; }
    }

    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public FilterCompositionLogicalOperator LogicalOperator { get; set; }
        public IList<IFilterDescriptor> FilterDescriptors { get; } = new List<IFilterDescriptor>();
    }
}

namespace Kendo.Mvc.UI
{
    /// <summary>
    /// Unlike Kendo's DataSourceRequest, this stub has no Aggregates list and its binder never
    /// reads the aggregate query value, so a request here never asks for aggregates.
    /// </summary>
    public class DataSourceRequest
    {
        public int Page { get; set; } = 1;
        public int PageSize { get; set; }
        public IList<SortDescriptor> Sorts { get; set; } = new List<SortDescriptor>();
        public IList<IFilterDescriptor> Filters { get; set; } = new List<IFilterDescriptor>();
        public IList<GroupDescriptor> Groups { get; set; } = new List<GroupDescriptor>();
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Class)]
    public class DataSourceRequestAttribute : CustomModelBinderAttribute
    {
        public override IModelBinder GetBinder() => new DataSourceRequestModelBinder();
    }

    public class DataSourceRequestModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var request = new DataSourceRequest();
            string Value(string key) => bindingContext.ValueProvider.GetValue(key)?.AttemptedValue;

            if (int.TryParse(Value("page"), out var page) && page > 0)
                request.Page = page;
            if (int.TryParse(Value("pageSize"), out var pageSize) && pageSize > 0)
                request.PageSize = pageSize;
            foreach (var sort in ParseSorts(Value("sort")))
                request.Sorts.Add(sort);
            foreach (var group in ParseSorts(Value("group")))
                request.Groups.Add(new GroupDescriptor { Member = group.Member, SortDirection = group.SortDirection });
            var filter = Value("filter");
            if (!string.IsNullOrEmpty(filter))
                request.Filters.Add(new FilterParser(filter).Parse());
            return request;
        }

        private static IEnumerable<SortDescriptor> ParseSorts(string text)
        {
            if (string.IsNullOrEmpty(text))
                yield break;
            foreach (var part in text.Split('~'))
            {
                var dash = part.LastIndexOf('-');
                var member = dash > 0 ? part.Substring(0, dash) : part;
                var direction = dash > 0 && part.Substring(dash + 1) == "desc" ? ListSortDirection.Descending : ListSortDirection.Ascending;
                if (member.Length > 0)
                    yield return new SortDescriptor { Member = member, SortDirection = direction };
            }
        }

        // expression := term ('~and~' | '~or~' term)* ; term := '(' expression ')' | member~operator~value
        private class FilterParser
        {
            private readonly string text;
            private int pos;

            public FilterParser(string text) { this.text = text; }

            public IFilterDescriptor Parse()
            {
                var result = ParseExpression();
                if (pos < text.Length)
                    throw new FormatException("Unexpected text in filter at " + pos + ": " + text);
                return result;
            }

            private IFilterDescriptor ParseExpression()
            {
                var first = ParseTerm();
                CompositeFilterDescriptor composite = null;
                while (pos < text.Length && text[pos] == '~')
                {
                    pos++;
                    var logical = ReadWord();
                    Expect('~');
                    var op = logical == "or" ? FilterCompositionLogicalOperator.Or : FilterCompositionLogicalOperator.And;
                    if (composite == null || composite.LogicalOperator != op)
                    {
                        var inner = composite ?? first;
                        composite = new CompositeFilterDescriptor { LogicalOperator = op };
                        composite.FilterDescriptors.Add(inner);
                    }
                    composite.FilterDescriptors.Add(ParseTerm());
                }
                return composite ?? first;
            }

            private IFilterDescriptor ParseTerm()
            {
                if (pos < text.Length && text[pos] == '(')
                {
                    pos++;
                    var inner = ParseExpression();
                    Expect(')');
                    return inner;
                }
                var member = ReadWord();
                Expect('~');
                var op = ReadWord();
                object value = null;
                if (pos < text.Length && text[pos] == '~')
                {
                    pos++;
                    value = ReadValue();
                }
                return new FilterDescriptor { Member = member, Operator = op, Value = value };
            }

            private object ReadValue()
            {
                if (text.Length > pos && text[pos] == '\'')
                    return ReadQuoted();
                if (string.CompareOrdinal(text, pos, "datetime'", 0, 9) == 0)
                {
                    pos += 8;
                    return DateTime.Parse(ReadQuoted(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                var word = ReadWord();
                if (word == "null") return null;
                if (word == "true") return true;
                if (word == "false") return false;
                if (decimal.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return number;
                return word;
            }

            private string ReadQuoted()
            {
                Expect('\'');
                var sb = new StringBuilder();
                while (pos < text.Length)
                {
                    var c = text[pos++];
                    if (c == '\'')
                    {
                        if (pos < text.Length && text[pos] == '\'') { sb.Append('\''); pos++; continue; }
                        return sb.ToString();
                    }
                    sb.Append(c);
                }
                throw new FormatException("Unterminated string in filter: " + text);
            }

            private string ReadWord()
            {
                var start = pos;
                while (pos < text.Length && text[pos] != '~' && text[pos] != '(' && text[pos] != ')')
                    pos++;
                return text.Substring(start, pos - start);
            }

            private void Expect(char c)
            {
                if (pos >= text.Length || text[pos] != c)
                    throw new FormatException("Expected '" + c + "' in filter at " + pos + ": " + text);
                pos++;
            }
        }
    }
}
