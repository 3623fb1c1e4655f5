/*
 * Pairs a template's number with its Template string.
 */
namespace ConsentModule.Models
{
    public class TemplatesModel
    {
        public int Number { get; set; }
        public string? Template { get; set; }
    }
}
