namespace FenvoRo
{
    public partial class WebSettings
    {
        /// <summary>The site's general settings row (UMSWebGeneralSettings.ID), by the name the app's SMS alert API gives it.</summary>
        public int ELDANORWebGeneralSettings_ID => UMSWebGeneralSettings_ID;
    }
}
