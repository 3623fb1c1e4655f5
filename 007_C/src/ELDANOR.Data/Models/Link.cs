namespace ELDANOR.Data.Models
{
    /// <summary>A link of the user's link collection; the app shows its picture (LinkPictures/{Id}.png) when the site has one.</summary>
    [System.Serializable]
    public class Link
    {
        public int Id { get; set; }
        public string PicturePath { get; set; }
    }
}
