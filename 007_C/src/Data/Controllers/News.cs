/*
 * Runs two queries loaded from embedded SQL resources, each filtered by user name, and copies
 * their first result table into model objects. GetNewsSettings returns one NewsSettings per row
 * with every field read as text. GetNewsFeed returns one NewsItem per row and swaps in locally
 * stored pictures when those files exist.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ELDANOR.Data.Models;

namespace ELDANOR.Data.Controllers
{
    public static class News
    {
        public static async Task<List<NewsSettings>> GetNewsSettings(System.Data.Common.DbConnection localSqlConnection, string username)
        {
            // The query text comes from a resource, so the column names read below must match what
            // that query returns.
            var sql = Helper.LoadResourceAsString("Resources.Sql.News.GetNewsSettings.sql");

            var cmd = localSqlConnection.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@username",
                Value = username,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });
            var dataset = await SqlHandler.FillDataSetAsync(cmd);
            var list = new List<NewsSettings>();
            foreach (System.Data.DataRow row in dataset.Tables[0].Rows)
            {
                // Each column goes through ToString, so NULL values become empty strings, and
                // DaysBack and the download id stay as text.
                var newsSetting = new NewsSettings()
                {
                    FeedUrl = row["FeedURL"].ToString(),
                    Description = row["Description"].ToString(),
                    DaysBack = row["DaysBack"].ToString(),
                    AccessToken = row["AccessToken"].ToString(),
                    RssFeedDownloadsId = row["RSSFeedsDownloads_ID"].ToString()
                };
                list.Add(newsSetting);
            }
            return list;
        }
        public static async Task<List<NewsItem>> GetNewsFeed(
            System.Data.Common.DbConnection localSqlConnection,
            string username,
            string urlPathToNewsPictures
        )
        {

            var sql = Helper.LoadResourceAsString("Resources.Sql.News.GetNewsFeed.sql");

            var cmd = localSqlConnection.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@username",
                Value = username,
                SqlDbType = System.Data.SqlDbType.NVarChar,

            });

            var dataset = await SqlHandler.FillDataSetAsync(cmd);
            var list = new List<NewsItem>();
            foreach (System.Data.DataRow row in dataset.Tables[0].Rows)
            {
                // ID, ELDANORAppNews and PublishStartDate are cast directly and throw on NULL,
                // while PublishEndDate uses 'as', so NULL becomes a null end date.
                NewsItem newsItem = new NewsItem
                {
                    Title = row["Title"].ToString(),
                    Description = row["Description"].ToString(),
                    Link = row["Link"].ToString(),
                    ImageUrl = row["ImageURL"].ToString(),
                    LargePictureUrl = row["LargePictureURL"].ToString(),
                    Id = (int)row["ID"],
                    EldanorAppNews = (bool)row["ELDANORAppNews"],
                    PublishStartDateTime = (DateTime)row["PublishStartDate"],
                    PublishEndDateTime = row["PublishEndDate"] as DateTime?


                };
                // Only app news with a non-zero id looks for pictures under App\NewsPictures, one
                // level above the private bin path. Each file found replaces the database URL with
                // urlPathToNewsPictures followed by the file name: prefix 'P/' and id 42 give
                // 'P/42-Large.jpg', so the prefix must end with its separator. Missing files leave
                // the database URLs unchanged.
                if (newsItem.EldanorAppNews && newsItem.Id != 0)
                {
                    string TempDirectory = "";
                    TempDirectory = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath!;
                    if (File.Exists(string.Format("{0}\\..\\App\\NewsPictures\\{1}-Large.jpg", TempDirectory, newsItem.Id)))
                    {
                        newsItem.LargePictureUrl = string.Format("{0}{1}-Large.jpg",
                        urlPathToNewsPictures, newsItem.Id);
                    }
                    if (File.Exists(string.Format("{0}\\..\\App\\NewsPictures\\{1}-Small.jpg", TempDirectory, newsItem.Id)))
                    {
                        newsItem.ImageUrl = string.Format("{0}{1}-Small.jpg",
                        urlPathToNewsPictures, newsItem.Id);
                    }
                }
                list.Add(newsItem);
            }

            return list;
        }
    }
}
