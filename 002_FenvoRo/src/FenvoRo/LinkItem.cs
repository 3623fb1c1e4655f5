using System.Collections.Generic;

namespace FenvoRo
{
    /// <summary>A link of the link collection (table Links) with the link settings that hold it.</summary>
    public class LinkItem
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string LinkText { get; set; }
        public string Url { get; set; }
        public bool Sso { get; set; }
        public bool Written2WebFolder { get; set; }
        /// <summary>The link's picture is written as LinkPictures/{Id}.png.</summary>
        public bool Picture { get; set; }
        /// <summary>Its place in the link setting it was found by (FindLink).</summary>
        public int SortOrder { get; set; }
        public List<LinkSetting> LinkSettings { get; set; }
    }

    /// <summary>A link's place in one link setting (a LinksSettings_Links_Xref row).</summary>
    public class LinkSetting
    {
        public int Id { get; set; }
        public int SortOrder { get; set; }
    }
}
