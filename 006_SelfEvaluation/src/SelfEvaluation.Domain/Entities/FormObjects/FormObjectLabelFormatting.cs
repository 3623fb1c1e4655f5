/*
 * Bold, italic and underline flags for a form object's label.
 */
namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class FormObjectLabelFormatting
    {
        public bool Bold { get; set; }
        public bool Italics { get; set; }
        public bool Underline { get; set; }
    }
}
