/*
 * Settings control for predefined text; it only holds the object as ViewModel.
 */
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Forms.Partials
{
    public class PredefinedTextSettings : System.Web.UI.UserControl
    {
        public PredefinedTextObject ViewModel { get; set; }
    }
}
