/*
 * Reads every AppSchoolInformation row, ordered by SortOrder and then ID, into one
 * SchoolInformation object, and turns stored picture file names into picture addresses.
 */
using System.Data.Common;
using ELDANOR.Data.Models.SchoolInformation;

namespace ELDANOR.Data.Controllers
{
    /// <summary>The school's information for the app, in its order; pictures are given by their address under the site's picture folder.</summary>
    public static class SchoolInformation
    {
        public static Models.SchoolInformation.SchoolInformation GetSchoolInformation(DbConnection connection, string pictureUrlPath)
        {
            var command = connection.CreateCommand();
            command.CommandText = "Select ID, Title, Text, PictureFileName From AppSchoolInformation Order By SortOrder, ID";
            var result = new Models.SchoolInformation.SchoolInformation();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // A NULL or empty file name gives no PictureUrl. Otherwise the name is
                    // appended to pictureUrlPath as it is, with no separator added, so the path
                    // must end in one. Title and Text become null for NULL columns.
                    string picture = reader["PictureFileName"] as string;
                    result.Items.Add(new SchoolInformationItem
                    {
                        ID = System.Convert.ToInt32(reader["ID"]),
                        Title = reader["Title"] as string,
                        Text = reader["Text"] as string,
                        PictureUrl = string.IsNullOrEmpty(picture) ? null : pictureUrlPath + picture
                    });
                }
            }
            return result;
        }
    }
}
