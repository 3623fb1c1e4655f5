/*
 * Holds a department's code and name as two public string fields.
 */
using System.Web;

namespace FenvoRo.Areas.AbsenceAdmin.Providers
{
    public class DepartmentInfo
    {
        public string DepartmentCode;
        public string Department;
    }
}
