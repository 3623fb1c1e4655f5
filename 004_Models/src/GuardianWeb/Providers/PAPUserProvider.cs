using System.Collections.Generic;
using System.Data;
using System.Linq;
using GuardianMVC.Models;
using GuardianMVC.Utils;
using GuardianWeb.Properties;

namespace GuardianWeb.Providers
{
    /// <summary>The guardian (PAP) users' connections to students.</summary>
    public static class PAPUserProvider
    {
        /// <summary>Connects the student to the guardian user by hand; the number of rows added (0 when already connected).</summary>
        public static int ConnectStudentToPAPUser(string SLI_ID, int PAP_UserID)
        {
            return SqlUtil.ExecuteSql(Resources.ConnectStudentToPAPUser, new { SLI_ID, PAP_UserID });
        }

        public static List<Student> GetConnectedStudents(int PAP_UserID)
        {
            var ds = SqlUtil.ReadSqlDataset(Resources.GetConnectedStudents, new { PAP_UserID });
            return ds.Tables[0].Rows.Cast<DataRow>().Select(StudentsProvider.ReaderToStudentNoAbsence).ToList();
        }

        public static int DeleteConnectedStudent(int PAP_UserID, int SLI_ID)
        {
            return SqlUtil.ExecuteSql("Delete PAP_Connections Where PAP_Users_ID = @PAP_UserID And SLI_ID = @SLI_ID", new { PAP_UserID, SLI_ID });
        }

        /// <summary>Removes the guardian user with its grouping codes and connections.</summary>
        public static void DeletePAPUser(int id)
        {
            SqlUtil.ExecuteSql(@"
Delete PAP_Connections Where PAP_Users_ID = @Id
Delete PAP_Users_Xref_PAP_GroupingCodes Where PAP_Users_ID = @Id
Delete PAP_Users Where ID = @Id
", new SqlParam<int>(id));
        }

        /// <summary>
        /// Renews the user's automatic connections: every student whose municipal code is one of the user's grouping codes
        /// is connected (with the student's category code); automatic connections to others are removed.
        /// </summary>
        public static void UpdatePap_connections(int id)
        {
            SqlUtil.ExecuteSql(@"
Delete PAP_Connections Where PAP_Users_ID = @Id And Automatic = 1

Insert Into PAP_Connections (PAP_Users_ID, SLI_ID, PAP_GroupingCodes_ID, CategoryCode, Active, Automatic)
Select Distinct @Id, Students.SLI_ID, PAP_GroupingCodes.ID, IsNull(Students.Internship_CategoryCode, ''), 1, 1
From PAP_Users_Xref_PAP_GroupingCodes
Join PAP_GroupingCodes On PAP_GroupingCodes.ID = PAP_Users_Xref_PAP_GroupingCodes.PAP_GroupingCodes_ID
Join Students On Students.Internship_MunicipalCode = PAP_GroupingCodes.Code
Where
PAP_Users_Xref_PAP_GroupingCodes.PAP_Users_ID = @Id
And Students.SLI_ID Not In (Select SLI_ID From PAP_Connections Where PAP_Users_ID = @Id)
", new SqlParam<int>(id));
        }
    }
}
