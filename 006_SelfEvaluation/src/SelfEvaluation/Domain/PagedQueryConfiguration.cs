/*
 * Groups paging and sorting options: start row, page size, sort column, and a Web Forms ascending
 * or descending direction.
 */
using System.Web.UI.WebControls;

namespace SelfEvaluation.Domain
{
    public class PagedQueryConfiguration
    {
        public int StartRow { get; set; }
        public int PageSize { get; set; }
        public string SortColumn { get; set; }
        public SortDirection SortDirection { get; set; }        
    }
}
