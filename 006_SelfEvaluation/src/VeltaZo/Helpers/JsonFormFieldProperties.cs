/*
 * Size, placeholder and label text of a field inside JsonFormField.
 */
namespace SelfEvaluation.Helpers;

public class JsonFormFieldProperties
{
    public int Width { get; set; }
    public int Height { get; set; }
    public string PlaceHolder { get; set; }
    public string LabelText { get; set; }
}
