/*
 * Models for consent questions: Question is the editable form model, whose heading and text are
 * required with messages from the "missingentry" resource in LanguageStrings, while the other
 * three classes each hold one localized piece of a template question, keyed by TemplateQuestionId
 * and LanguageID.
 */
using System.ComponentModel.DataAnnotations;
using ConsentModule.Localization;

namespace ConsentModule.Models
{
    public class Question
    {
        [Editable(false)]
        [Display(AutoGenerateField = false)]
        public int LanguageID {  get; set; }
        [Editable(false)]
        [Display(AutoGenerateField = false)]
        public int TemplateQuestionId { get; set; }

        /// <summary>
        /// Starts as an empty string, which Required rejects by default, so a form left blank fails
        /// validation.
        /// </summary>
        [Required(ErrorMessageResourceName = "missingentry", ErrorMessageResourceType = typeof(LanguageStrings))]
        public string QuestionHeading { get; set; } = "";

        [Required(ErrorMessageResourceName = "missingentry", ErrorMessageResourceType = typeof(LanguageStrings))]
        public string QuestionText { get; set; } = "";
    }

    public class QuestionsHeadingModel
    {
        public int QuestionHeadingId { get; set; }
        public int TemplateQuestionId { get; set; }
        public string? QuestionHeading { get; set; }
        public int LanguageID { get; set; }
    }

    public class QuestionsOptionModel
    {
        public int QuestionOptionId { get; set; }
        public int QuestionOptionTextId { get; set; }
        public int TemplateQuestionId { get; set; }
        public string? QuestionOption { get; set; }
        public int LanguageID { get; set; }
        public bool IsSelectedOption { get; set; }
    }

    public class QuestionsTextModel
    {
        public int QuestionTextId { get; set; }
        public int TemplateQuestionId { get; set; }
        public string? QuestionText { get; set; }
        public int LanguageID { get; set; }
    }
}
