-- the news feeds of the user's template
Select RSSFeeds.FeedURL, RSSFeeds.Description, RSSFeeds.DaysBack, RSSFeeds.AccessToken, RSSFeeds.ID As RSSFeedsDownloads_ID
From Students
Join RSSFeeds On RSSFeeds.Template = Students.Template
Where Students.Studienr = @username
Order By RSSFeeds.ID
