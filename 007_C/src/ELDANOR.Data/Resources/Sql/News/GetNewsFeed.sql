-- the app news published now for the user's template, then the items downloaded from its feeds, newest first
Select * From (
    Select News.ID, News.Title, News.Description, IsNull(News.Link, '') As Link, IsNull(News.ImageURL, '') As ImageURL,
        IsNull(News.LargePictureURL, '') As LargePictureURL, News.ELDANORAppNews, News.PublishStartDate, News.PublishEndDate
    From News
    Join Students On Students.Template = News.Template
    Where Students.Studienr = @username
    And News.PublishStartDate <= GetDate()
    And (News.PublishEndDate Is Null Or News.PublishEndDate >= GetDate())
    Union All
    Select RSSFeedsDownloads.ID, RSSFeedsDownloads.Title, RSSFeedsDownloads.Description, RSSFeedsDownloads.Link, RSSFeedsDownloads.ImageURL,
        RSSFeedsDownloads.LargePictureURL, RSSFeedsDownloads.ELDANORAppNews, RSSFeedsDownloads.PublishStartDate, RSSFeedsDownloads.PublishEndDate
    From RSSFeedsDownloads
    Join RSSFeeds On RSSFeeds.ID = RSSFeedsDownloads.RSSFeeds_ID
    Join Students On Students.Template = RSSFeeds.Template
    Where Students.Studienr = @username
    And RSSFeedsDownloads.PublishStartDate >= DateAdd(day, -RSSFeeds.DaysBack, GetDate())
) As Feed
Order By Feed.PublishStartDate Desc
