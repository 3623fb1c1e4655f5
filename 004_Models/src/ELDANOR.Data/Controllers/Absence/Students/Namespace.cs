// The namespace ReportsController imports without using any of its classes; none of them is in the first commit.
namespace ELDANOR.Data.Controllers.Absence.Students
{
}
