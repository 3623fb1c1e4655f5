namespace FenvoRo {
public partial class LanguageSelector {
    protected global::System.Web.UI.WebControls.Repeater dataLanguages;
}
}
