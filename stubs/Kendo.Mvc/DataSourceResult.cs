// Stands in for Kendo.Mvc (Telerik UI for ASP.NET MVC): ToDataSourceResult filters, sorts, groups
// and pages a list by a DataSourceRequest, giving the grid its rows (Data) and the row count (Total).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Kendo.Mvc.UI;

namespace Kendo.Mvc.UI
{
    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }
        public int Total { get; set; }
        public IEnumerable<object> AggregateResults { get; set; }
        public object Errors { get; set; }
    }

    public class AggregateFunctionsGroup
    {
        public object Key { get; set; }
        public string Member { get; set; }
        public bool HasSubgroups { get; set; }
        public IEnumerable Items { get; set; }
        public IEnumerable Subgroups => HasSubgroups ? Items : Enumerable.Empty<object>();
        public IDictionary<string, object> Aggregates { get; } = new Dictionary<string, object>();
    }
}

namespace Kendo.Mvc.Extensions
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Filters, sorts and pages in memory by reading properties through reflection, whereas
        /// Kendo builds LINQ expressions over an IQueryable, which a database provider can
        /// translate and run.
        /// </summary>
        public static DataSourceResult ToDataSourceResult<T>(this IEnumerable<T> enumerable, DataSourceRequest request)
        {
            IEnumerable<T> data = enumerable ?? Enumerable.Empty<T>();
            foreach (var filter in request.Filters)
                data = data.Where(item => Matches(item, filter)).ToList();
            var list = data.ToList();
            var total = list.Count;

            IOrderedEnumerable<T> ordered = null;
            foreach (var sort in request.Groups.Cast<SortDescriptor>().Concat(request.Sorts))
            {
                Func<T, object> key = item => GetValue(item, sort.Member);
                var descending = sort.SortDirection == ListSortDirection.Descending;
                ordered = ordered == null
                    ? (descending ? list.OrderByDescending(key, ValueComparer.Instance) : list.OrderBy(key, ValueComparer.Instance))
                    : (descending ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance));
            }
            IEnumerable<T> rows = ordered ?? (IEnumerable<T>)list;
            if (request.PageSize > 0)
                rows = rows.Skip((Math.Max(request.Page, 1) - 1) * request.PageSize).Take(request.PageSize);
            var page = rows.ToList();

            // This stub has no overload that takes a ModelState, so Errors is never filled, unlike
            // Kendo's overload that copies the model state errors into it.
            return new DataSourceResult
            {
                Data = request.Groups.Count > 0 ? (IEnumerable)Group(page, request.Groups, 0) : page,
                Total = total
            };
        }

        private static List<AggregateFunctionsGroup> Group<T>(IEnumerable<T> rows, IList<GroupDescriptor> groups, int level)
        {
            var member = groups[level].Member;
            return rows.GroupBy(item => GetValue(item, member))
                .Select(g => new AggregateFunctionsGroup
                {
                    Key = g.Key,
                    Member = member,
                    HasSubgroups = level + 1 < groups.Count,
                    Items = level + 1 < groups.Count ? (IEnumerable)Group(g, groups, level + 1) : g.ToList()
                }).ToList();
        }

        private static bool Matches(object item, IFilterDescriptor filter)
        {
            if (filter is CompositeFilterDescriptor composite)
                return composite.LogicalOperator == FilterCompositionLogicalOperator.And
                    ? composite.FilterDescriptors.All(f => Matches(item, f))
                    : composite.FilterDescriptors.Any(f => Matches(item, f));

            var descriptor = (FilterDescriptor)filter;
            var value = GetValue(item, descriptor.Member);
            var operand = descriptor.Value;
            var text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            var operandText = Convert.ToString(operand, CultureInfo.InvariantCulture) ?? "";
            switch (descriptor.Operator)
            {
                case "eq": return ValueComparer.Instance.Compare(value, operand) == 0;
                case "neq": return ValueComparer.Instance.Compare(value, operand) != 0;
                case "lt": return value != null && ValueComparer.Instance.Compare(value, operand) < 0;
                case "lte": return value != null && ValueComparer.Instance.Compare(value, operand) <= 0;
                case "gt": return value != null && ValueComparer.Instance.Compare(value, operand) > 0;
                case "gte": return value != null && ValueComparer.Instance.Compare(value, operand) >= 0;
                case "startswith": return text.StartsWith(operandText, StringComparison.CurrentCultureIgnoreCase);
                case "endswith": return text.EndsWith(operandText, StringComparison.CurrentCultureIgnoreCase);
                case "contains": return text.IndexOf(operandText, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case "doesnotcontain": return text.IndexOf(operandText, StringComparison.CurrentCultureIgnoreCase) < 0;
                case "isnull": return value == null;
                case "isnotnull": return value != null;
                case "isempty": return text.Length == 0;
                case "isnotempty": return text.Length > 0;
                default: throw new NotSupportedException("Filter operator " + descriptor.Operator + " is not supported.");
            }
        }

        private static object GetValue(object item, string member)
        {
            object value = item;
            foreach (var name in member.Split('.'))
            {
                if (value == null)
                    return null;
                var property = value.GetType().GetProperty(name);
                if (property == null)
                    throw new ArgumentException("No property " + member + " on " + item.GetType().Name + ".");
                value = property.GetValue(value);
            }
            return value;
        }

        // Compares a row's value with a filter operand of another type (the grid sends numbers as decimal,
        // dates as DateTime and everything else as text) by bringing the operand to the value's type.
        private class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                    return x == null ? (y == null ? 0 : -1) : 1;
                if (x.GetType() != y.GetType())
                {
                    var type = Nullable.GetUnderlyingType(x.GetType()) ?? x.GetType();
                    try
                    {
                        y = type.IsEnum ? Enum.Parse(type, Convert.ToString(y, CultureInfo.InvariantCulture), true)
                            : type == typeof(Guid) ? Guid.Parse(Convert.ToString(y, CultureInfo.InvariantCulture))
                            : Convert.ChangeType(y, type, CultureInfo.InvariantCulture);
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
                    {
                        return string.Compare(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture), StringComparison.CurrentCultureIgnoreCase);
                    }
                }
                if (x is string sx)
                    return string.Compare(sx, (string)y, StringComparison.CurrentCultureIgnoreCase);
                return Comparer<object>.Default.Compare(x, y);
            }
        }
    }
}
