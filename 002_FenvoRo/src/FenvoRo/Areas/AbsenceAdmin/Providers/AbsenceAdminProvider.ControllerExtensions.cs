namespace FenvoRo.Areas.AbsenceAdmin.Providers
{
    // Only what ControllerExtensions.SetLanguage calls of the AbsenceAdmin area's provider; the provider itself
    // (AbsenceAdminProvider.cs, its texts per ObjectController key) joins with the absence administration area,
    // which replaces this file.
    public enum ObjectController
    {
    }

    public class AbsenceAdminProvider
    {
        public static string SetLanguage(ObjectController ObjectController)
        {
            return "";
        }
    }
}
