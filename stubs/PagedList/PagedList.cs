// Stands in for the PagedList package (namespace PagedList): one page of a sequence plus the
// figures a pager needs, as GuardianMVC's HomeController asks for with ToPagedList(page, size).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PagedList
{
    /// <summary>
    /// Root.Reports aside, the PagedList package's IPagedList&lt;T&gt; also builds on a non-generic
    /// IPagedList and offers GetMetaData(); this interface has neither.
    /// </summary>
    public interface IPagedList<out T> : IEnumerable<T>
    {
        int PageCount { get; }
        int TotalItemCount { get; }
        int PageNumber { get; }
        int PageSize { get; }
        bool HasPreviousPage { get; }
        bool HasNextPage { get; }
        bool IsFirstPage { get; }
        bool IsLastPage { get; }
        int FirstItemOnPage { get; }
        int LastItemOnPage { get; }
        int Count { get; }
        T this[int index] { get; }
    }

    public class PagedList<T> : IPagedList<T>
    {
        private readonly List<T> items;

        public PagedList(IEnumerable<T> superset, int pageNumber, int pageSize)
        {
            if (pageNumber < 1)
                throw new ArgumentOutOfRangeException(nameof(pageNumber), pageNumber, "PageNumber cannot be below 1.");
            if (pageSize < 1)
                throw new ArgumentOutOfRangeException(nameof(pageSize), pageSize, "PageSize cannot be less than 1.");

            var queryable = superset as IQueryable<T> ?? (superset ?? Enumerable.Empty<T>()).AsQueryable();
            TotalItemCount = queryable.Count();
            PageNumber = pageNumber;
            PageSize = pageSize;
            PageCount = TotalItemCount > 0 ? (int)Math.Ceiling(TotalItemCount / (double)pageSize) : 0;
            items = TotalItemCount > 0 ? queryable.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList() : new List<T>();
        }

        public int PageCount { get; }
        public int TotalItemCount { get; }
        public int PageNumber { get; }
        public int PageSize { get; }
        public bool HasPreviousPage => PageNumber > 1;
        public bool HasNextPage => PageNumber < PageCount;
        public bool IsFirstPage => PageNumber == 1;
        public bool IsLastPage => PageNumber >= PageCount;
        public int FirstItemOnPage => PageNumber > PageCount ? 0 : (PageNumber - 1) * PageSize + 1;
        public int LastItemOnPage => FirstItemOnPage == 0 ? 0 : FirstItemOnPage + items.Count - 1;
        public int Count => items.Count;
        public T this[int index] => items[index];

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class PagedListExtensions
    {
        public static IPagedList<T> ToPagedList<T>(this IEnumerable<T> superset, int pageNumber, int pageSize)
            => new PagedList<T>(superset, pageNumber, pageSize);

        public static IPagedList<T> ToPagedList<T>(this IQueryable<T> superset, int pageNumber, int pageSize)
            => new PagedList<T>(superset, pageNumber, pageSize);
    }
}
