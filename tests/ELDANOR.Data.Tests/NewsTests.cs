/*
 * Checks that News.GetNewsFeed merges the user's template news with downloaded RSS items, newest
 * publish start first, and that GetNewsSettings returns the template's feed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ELDANOR.Data.Controllers;
using Xunit;

namespace ELDANOR.Data.Tests
{
    public class NewsTests
    {
        [Fact]
        public async Task The_feed_lists_the_published_news_of_the_users_template_newest_first()
        {
            using var db = new TestDatabase();
            // Of the five news rows only Older and Newer are live for template HF: Ended ended
            // yesterday, Coming starts in five days and Other school belongs to EUD. The
            // two-day-old feed item falls between the one-day-old Newer and the five-day-old
            // Older.
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, Template) VALUES (1, 'elev1', 'HF')
INSERT INTO News (Template, Title, Description, ELDANORAppNews, PublishStartDate, PublishEndDate) VALUES ('HF', 'Older', 'a', 'True', @d2, Null)
INSERT INTO News (Template, Title, Description, ELDANORAppNews, PublishStartDate, PublishEndDate) VALUES ('HF', 'Newer', 'b', 'True', @d1, @future)
INSERT INTO News (Template, Title, Description, ELDANORAppNews, PublishStartDate, PublishEndDate) VALUES ('HF', 'Ended', 'c', 'True', @d2, @d1)
INSERT INTO News (Template, Title, Description, ELDANORAppNews, PublishStartDate) VALUES ('HF', 'Coming', 'd', 'True', @future)
INSERT INTO News (Template, Title, Description, ELDANORAppNews, PublishStartDate) VALUES ('EUD', 'Other school', 'e', 'True', @d1)
INSERT INTO RSSFeeds (Template, FeedURL, Description, DaysBack) VALUES ('HF', 'http://127.0.0.1/feed', 'Skolens feed', 7)
INSERT INTO RSSFeedsDownloads (RSSFeeds_ID, Title, Description, Link, ImageURL, LargePictureURL, ELDANORAppNews, PublishStartDate)
VALUES (1, 'Feed item', 'f', 'http://127.0.0.1/1', '', '', 'False', @d3)",
                ("d1", DateTime.Now.AddDays(-1)), ("d2", DateTime.Now.AddDays(-5)), ("d3", DateTime.Now.AddDays(-2)), ("future", DateTime.Now.AddDays(5)));

            var feed = await News.GetNewsFeed(db.Connection, "elev1", "/App/NewsPictures/");
            var settings = await News.GetNewsSettings(db.Connection, "elev1");

            Assert.Equal(new[] { "Newer", "Feed item", "Older" }, feed.Select(n => n.Title));
            Assert.True(feed[0].EldanorAppNews);
            Assert.NotNull(feed[0].PublishEndDateTime);
            // A null PublishEndDate reads back as a null end time.
            Assert.Null(feed[2].PublishEndDateTime);
            // Downloaded RSS items keep their stored ELDANORAppNews value, here false.
            Assert.False(feed[1].EldanorAppNews);
            Assert.Equal("http://127.0.0.1/feed", Assert.Single(settings).FeedUrl);
        }
    }
}
