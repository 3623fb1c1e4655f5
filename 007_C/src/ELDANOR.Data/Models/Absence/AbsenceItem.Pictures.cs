/*
 * The picture properties of AbsenceItem: one plain picture and three sized ones, kept in this part
 * of the partial class.
 */
namespace ELDANOR.Data.Models.Absence
{
    public partial class AbsenceItem
    {
        public string Picture { get; set; }
        public string PictureSmall { get; set; }
        public string PictureMedium { get; set; }
        public string PictureLarge { get; set; }
    }
}
