/*
 * Carries one choice: its id, its text, its position and whether it is active.
 */
namespace SelfEvaluation.Domain.Entities.FormObjects
{
    public class JsonChoice
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public int Position { get; set; }
        public bool Active { get; set; }
    }
}
