/*
 * Builds an in-memory list of links from the Links table, each with its settings cross-reference
 * rows, and exports each link's stored picture to a LinkPictures folder as <ID>.png. Construction
 * runs the whole load, so every new instance queries the database and may write files. Links fills
 * LinksArr. FindLink then searches that list by settings cross-reference ID and returns a copy
 * that carries that setting's sort order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using ELDANOR.Data.Models;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public class Link_Pictures
    {
        /// <summary>
        /// Filled by Links; each call appends, so calling Links again on the same instance adds the
        /// rows a second time.
        /// </summary>
        public List<LinkItem> LinksArr = new List<LinkItem>();
        public Link_Pictures()
        {
            Links();
        }
        public void Links()
        {
            // The folder sits one level above the private bin path; backslashes are swapped for
            // the platform separator so the path also works where the separator is '/'.
            string strcartoon = (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + @"\..\LinkPictures").Replace('\\', Path.DirectorySeparatorChar);
            if (!Directory.Exists(strcartoon))
            {
                Directory.CreateDirectory(strcartoon);
            }

            using (SqlConnection localSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web"))
            {
                // The left join yields one row per settings cross-reference, or a single row with
                // cross-reference ID and sort order 0 when a link has none. Ordering by Links.ID
                // keeps each link's rows next to each other, which the grouping loop below depends
                // on. PictureFound only reports whether a picture exists, so the image bytes are
                // fetched later, per link and only when needed.
                string strSQL = @" 
Select Distinct Links.ID, Links.Description, LinkText, URL, SSO, Written2WebFolder
, Convert(Bit, (Case When Links.Picture Is Null Then 'False' Else 'True' End)) As PictureFound
, IsNull(LinksSettings_Links_Xref.ID, 0) As LinksSettings_Links_Xref_ID
, IsNull(LinksSettings_Links_Xref.SortOrder, 0) As SortOrder
From  Links
Left Join LinksSettings_Links_Xref On (LinksSettings_Links_Xref.Links_ID = Links.ID)
Order By Links.ID
";
                SqlCommand go = new SqlCommand(strSQL, localSQLDBConnection);
                DataSet aSet = new DataSet();

                new SqlDataAdapter(go).Fill(aSet);
                // Holds the ID of the current group. For example, rows (5, xref 11), (5, xref 12),
                // (7, xref 0) give LinkItem 5 with settings 11 and 12, and LinkItem 7 with no
                // settings.
                int lastId = 0;

                LinkItem link = null;
                foreach (DataRow link_dr in aSet.Tables[0].Rows)
                {
                    if (lastId != Convert.ToInt32(link_dr["ID"]))
                    {
                        lastId = Convert.ToInt32(link_dr["ID"]);
                        link = new LinkItem()
                        {
                            Id = Convert.ToInt32(link_dr["ID"]),
                            Description = Convert.ToString(link_dr["Description"]),
                            LinkText = Convert.ToString(link_dr["LinkText"]),
                            Url = Convert.ToString(link_dr["URL"]),
                            Sso = Convert.ToBoolean(link_dr["SSO"]),
                            Written2WebFolder = Convert.ToBoolean(link_dr["Written2WebFolder"]),
                            LinkSettings = new List<LinkSetting>()
                        };

                        LinksArr.Add(link);

                        if (Convert.ToBoolean(link_dr["PictureFound"]))
                        {
                            string FileString = Path.Combine(strcartoon, $"{link.Id}.png");

                            // The picture is rewritten when the database says it was not yet
                            // written out or when the file is missing; a flagged link whose file
                            // exists is left alone.
                            if (!link.Written2WebFolder || !File.Exists(FileString))
                            {
                                try
                                {
                                    if (File.Exists(FileString))
                                    {
                                        FileInfo info = new FileInfo(FileString);
                                        // A read-only file must have the flag cleared before
                                        // File.Delete; XOR removes the bit here because the test
                                        // just showed it is set.
                                        if ((info.Attributes & FileAttributes.ReadOnly) > 0)
                                        {
                                            info.Attributes = info.Attributes ^ FileAttributes.ReadOnly;
                                        }
                                        File.Delete(FileString);
                                    }

                                    DbDataReader cartoonOU = new SqlCommand($@"Select Picture From Links Where (ID = {(int)link_dr["ID"]})", localSQLDBConnection).ExecuteReader();
                                    cartoonOU.Read();
                                    MemoryStream cartoonUit = new MemoryStream((byte[])cartoonOU[@"Picture"]);
                                    // The reader is closed before the update below runs on the
                                    // same connection, since SqlClient allows only one open reader
                                    // per connection unless multiple active result sets are
                                    // enabled.
                                    cartoonOU.Close();

                                    using (FileStream fileStrem = new FileStream(FileString, FileMode.Create, FileAccess.Write))
                                    {
                                        // Length - 1 + 1 is just the stream length, so the whole
                                        // image is copied.
                                        byte[] cartoonBytes = new byte[(cartoonUit.Length - 1L) + 1L];
                                        cartoonUit.Read(cartoonBytes, 0, (int)cartoonUit.Length);
                                        fileStrem.Write(cartoonBytes, 0, cartoonBytes.Length);
                                        cartoonUit.Close();
                                    }

                                    // Marks the picture as exported so later loads skip the
                                    // rewrite while the file still exists.
                                    new SqlCommand(
                                        $@"Update Links Set Written2WebFolder = 'True' Where (ID = {link.Id})"
                                        , localSQLDBConnection).ExecuteNonQuery();
                                    link.Written2WebFolder = true;

                                }
                                catch (Exception ex)
                                {
                                    // A failure while deleting, reading or writing is logged as an
                                    // error with the file path and exception, and the loop moves
                                    // on to the next row.
                                    Global_asax.objEventLog.WriteEntry($@"({Global_asax.userManagement.GetActualAsyncMethodName("Links")}) Writing file {FileString}" + "\r\n" + string.Join("\r\n", new object[] { ex }), EventLogEntryType.Error);
                                }
                            }

                            // Picture reflects the file on disk: it is true when an earlier export
                            // is still there and false when the rewrite failed after the old file
                            // was deleted.
                            if (File.Exists(FileString))
                            {
                                link.Picture = true;
                            }
                        }
                    }

                    // Every row with a non-zero cross-reference ID adds a setting, including the
                    // row that started the group.
                    if ((int)link_dr["LinksSettings_Links_Xref_ID"] != 0)
                    {
                        link.LinkSettings
                        .Add(
                            new LinkSetting()
                            {
                                Id = (int)link_dr["LinksSettings_Links_Xref_ID"],
                                SortOrder = Convert.ToInt32(link_dr["SortOrder"])
                            });
                    }
                }
            }
        }

        public LinkItem FindLink(int LinksSettings_Links_Xref_ID)
        {
            // Returns the first link that owns a setting with this ID.
            LinkItem result = LinksArr.FirstOrDefault(x => x.LinkSettings.FirstOrDefault(y => y.Id == LinksSettings_Links_Xref_ID) != null);

            if (result == null)
            {
                Global_asax.objEventLog.WriteEntry($@"({Global_asax.userManagement.GetActualAsyncMethodName("FindLink")}) Link not found. LinksSettings_Links_Xref_ID = {LinksSettings_Links_Xref_ID}", EventLogEntryType.Warning);
                return null;
            }

            // The JSON round trip yields a separate object, so setting SortOrder below does not
            // change the cached item in LinksArr.
            result = JsonSerializer.Deserialize<LinkItem>(JsonSerializer.Serialize(result));
            // First cannot fail here because the search above already found a setting with this
            // ID.
            result.SortOrder = result.LinkSettings.First(x => x.Id == LinksSettings_Links_Xref_ID).SortOrder;

            return result;
        }
    }
}
