// Mono's System.Data.DataSetExtensions does not implement DataTable.AsDataView() (it throws PlatformNotSupportedException);
// the site's pages take the view of their table through this one, which the compiler finds first in namespace FenvoRo.
using System.Data;

namespace FenvoRo
{
    public static class DataViewOfTable
    {
        /// <summary>A view of all the table's rows, as DataTableExtensions.AsDataView gives it.</summary>
        public static DataView AsDataView(this DataTable table) => new DataView(table);
    }
}
