/*
 * Client copy of a template's questions with their headings, texts and options, kept as four
 * separate lists that may each be null.
 */
namespace ConsentModule.Models
{
    public class QuestionListModel
    {
        public List<QuestionsModel>? Questions { get; set; }
        public List<QuestionsHeadingModel>? QuestionsHeading { get; set; }
        public List<QuestionsTextModel>? QuestionsText { get; set; }
        public List<QuestionsOptionModel>? QuestionsOption { get; set; }
    }
}
