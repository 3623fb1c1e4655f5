using System.Web;

namespace FenvoRo.Dallefen.Graphs.StudentInfo
{
    /// <summary>
    /// Dto class for student info object
    /// </summary>
    public class AbsenceStatNew_Student_Dto : AbsenceStatNew_StudentBase
    {
        public string ImageUrl { get; set; }
    }
}
