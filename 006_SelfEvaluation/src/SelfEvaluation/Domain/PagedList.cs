/*
 * A list holding one page of items, along with the total row count and the page's start and end
 * rows.
 */
using System.Collections.Generic;

namespace SelfEvaluation.Domain
{
    public class PagedList<T> : List<T>
    {
        public int TotalRows { get; set; }
        public int StartRow { get; set; }
        public int EndRow { get; set; }
    }
}
