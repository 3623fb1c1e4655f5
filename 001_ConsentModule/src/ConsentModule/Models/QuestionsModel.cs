/*
 * A template question as the client reads it; the generator's copy of this model also carries a
 * nullable TrueFalseAnswer.
 */
namespace ConsentModule.Models
{
    public class QuestionsModel
    {
        public int TemplateQuestionId { get; set; }
        public int TemplateId { get; set; }
        public int MasterQuestionId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsMandatory { get; set; }
        public bool IsTrueFalse { get; set; }
        public bool IsSingleAnswer { get; set; }
    }
}
