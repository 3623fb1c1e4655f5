-- the news feeds of the user's template
Select RSSFeeds.FeedURL, RSSFeeds.Description, RSSFeeds.DaysBack, RSSFeeds.AccessToken, RSSFeeds.ID As RSSFeedsDownloads_ID
From Students
Join ConfigurationTable On ConfigurationTable.Template = Students.Template
Join RSSFeeds On RSSFeeds.Template = ConfigurationTable.Template
Where Students.Studienr = @username
Order By RSSFeeds.ID
