namespace ELDANOR.Data.Models
{
    public partial class UserVariables
    {
        // Whether the user may see other students' and employees' pictures (the picture handler, GetImage.ashx)
        public bool ShowStudentPictures { get; set; }
        public bool ShowEmployeePictures { get; set; }
        // Whether the user approves the app's selfies (the selfie approval page)
        public bool AppSelfieAccessGroup { get; set; }
    }
}
