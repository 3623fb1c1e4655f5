namespace FenvoRo
{
    public partial class Global_asax
    {
        /// <summary>The links with their pictures written to the LinkPictures folder; made again by the link collection's reset.</summary>
        public static Link_Pictures LinkPictures;
    }
}
