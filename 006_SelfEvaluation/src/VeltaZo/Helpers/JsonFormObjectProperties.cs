/*
 * Display settings of a parsed form object, covering label, margins, layout, table columns and
 * rows, and body text; LabelFormatting is the type LabelCssClass turns into CSS classes.
 */
namespace SelfEvaluation.Helpers;
using SelfEvaluation.Domain.Entities.FormObjects;
using System.Collections.Generic;

public class JsonFormObjectProperties
{
    public string LabelText { get; set; }
    public int LabelWidth { get; set; }
    public FormObjectLabelFormatting LabelFormatting { get; set; }
    public string InfoText { get; set; }
    public string FileFormats { get; set; }
    public bool Required { get; set; }
    public bool ShowWhenEmpty { get; set; }
    public int LeftMargin { get; set; }
    public int BottomMargin { get; set; }
    public int LayoutColumns { get; set; }
    public List<TableObjectColumn> Columns { get; set; }
    public int Rows { get; set; }
    public string BodyText { get; set; }
}
