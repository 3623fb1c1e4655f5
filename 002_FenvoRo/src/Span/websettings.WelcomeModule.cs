namespace FenvoRo
{
    public partial class WebSettings
    {
        /// <summary>The site's general settings row (UMSWebGeneralSettings.ID) by the name the welcome portal's pages use.</summary>
        public int ELDANORWebGeneralSettings_ID
        {
            get => UMSWebGeneralSettings_ID;
            set => UMSWebGeneralSettings_ID = value;
        }
    }
}
