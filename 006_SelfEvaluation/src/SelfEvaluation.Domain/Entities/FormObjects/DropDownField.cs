/*
 * Drop-down field with a list of choices, built from JSON, rendered as a select for the form
 * builder and deep-copied on clone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class DropDownField : FormFieldBase
    {
        public virtual IList<Choice> Choices { get; set; }

        public DropDownField()
        {
            Choices = new List<Choice>();
        }

        public DropDownField(JsonFormField json) : base(json)
        {
            Choices = new List<Choice>();
            foreach (var jsonChoice in json.Choices ?? new List<JsonChoice>())
            {
                // Each choice points back to this field.
                Choices.Add(new Choice(jsonChoice) { Field = this });
            }
        }

        public override string FormBuilderMarkup()
        {
            var markup = new StringBuilder();
            // E.g. Id 5 with width 200 opens `<select id="Field5" style="width: 200px;">`.
            markup.AppendFormat("<select id=\"Field{0}\" style=\"width: {1}px;\">", Id, Properties.Width);
            // Inactive choices are left out and the rest follow Position, not list order.
            foreach (var choice in Choices.Where(c => c.Active).OrderBy(c => c.Position))
            {
                // The option value is the choice's Id; only the text is HTML-encoded.
                markup.AppendFormat("<option value=\"{0}\">{1}</option>", choice.Id, HttpUtility.HtmlEncode(choice.Text));
            }
            markup.Append("</select>");
            return markup.ToString();
        }

        public override IFormField Clone()
        {
            var copy = CopyTo(new DropDownField());
            foreach (var choice in Choices)
            {
                // The copies are new choices without an Id, inactive ones included, each pointing
                // at the copy.
                copy.Choices.Add(new Choice { Field = copy, Text = choice.Text, Position = choice.Position, Active = choice.Active });
            }
            return copy;
        }
    }
}
