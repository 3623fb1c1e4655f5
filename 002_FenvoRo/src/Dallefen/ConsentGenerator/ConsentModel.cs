/*
 * Nested classes for the consent module's templates, questions and answers. A QuestionListModel
 * keeps a template's questions and their headings, texts and options in four flat lists, where
 * each heading, text and option points back to its question through TemplateQuestionId and to a
 * language through LanguageID. StudentsListModel is a flat row joining a student (FullName,
 * UserName, StudentSliId, PictureUrl) with one question of a template and his answer to it.
 */
using System.Collections.Generic;

namespace Dallefen.ConsentGenerator
{
    /// <summary>
    /// The consent module's models as the generator reads them from the database and the API sends and receives them.
    /// </summary>
    public class ConsentModel
    {
        public class TemplatesModel
        {
            public int Number { get; set; }
            public string Template { get; set; }
        }

        public class QuestionListModel
        {
            /// <summary>
            /// The lists start empty rather than null, so code can add to them or loop over them
            /// without a null check.
            /// </summary>
            public List<QuestionsModel> Questions { get; set; } = new List<QuestionsModel>();
            public List<QuestionsHeadingModel> QuestionsHeading { get; set; } = new List<QuestionsHeadingModel>();
            public List<QuestionsTextModel> QuestionsText { get; set; } = new List<QuestionsTextModel>();
            public List<QuestionsOptionModel> QuestionsOption { get; set; } = new List<QuestionsOptionModel>();
            public string StudentName { get; set; }
        }

        public class QuestionsModel
        {
            public int TemplateQuestionId { get; set; }
            public int TemplateId { get; set; }
            public int MasterQuestionId { get; set; }
            public bool IsDeleted { get; set; }
            public bool IsMandatory { get; set; }
            public bool IsTrueFalse { get; set; }
            public bool IsSingleAnswer { get; set; }
            /// <summary>
            /// Nullable, so a true/false answer can be absent here, while StudentsListModel's
            /// TrueFalseAnswer is a plain bool.
            /// </summary>
            public bool? TrueFalseAnswer { get; set; }
        }

        public class QuestionsHeadingModel
        {
            public int QuestionHeadingId { get; set; }
            public int TemplateQuestionId { get; set; }
            public string QuestionHeading { get; set; }
            /// <summary>
            /// Headings, texts and options each carry their own LanguageID, so the same
            /// TemplateQuestionId may recur with different LanguageID values.
            /// </summary>
            public int LanguageID { get; set; }
        }

        public class QuestionsTextModel
        {
            public int QuestionTextId { get; set; }
            public int TemplateQuestionId { get; set; }
            public string QuestionText { get; set; }
            public int LanguageID { get; set; }
        }

        public class QuestionsOptionModel
        {
            public int QuestionOptionId { get; set; }
            public int QuestionOptionTextId { get; set; }
            public int TemplateQuestionId { get; set; }
            public string QuestionOption { get; set; }
            public int LanguageID { get; set; }
            public bool IsSelectedOption { get; set; }
        }

        /// <summary>
        /// Holds the answer either as TrueFalseAnswer or as AnswerOptionText, next to the
        /// question's IsTrueFalse and IsSingleAnswer flags that say which kind it is.
        /// </summary>
        public class StudentsListModel
        {
            public string FullName { get; set; }
            public bool IsSingleAnswer { get; set; }
            public bool IsTrueFalse { get; set; }
            public int LanguageTextId { get; set; }
            public string QuestionHeading { get; set; }
            public string QuestionText { get; set; }
            public int StudentAnswerId { get; set; }
            public int TemplateQuestionId { get; set; }
            public bool TrueFalseAnswer { get; set; }
            public string AnswerOptionText { get; set; }
            public string Template { get; set; }
            public int TemplateId { get; set; }
            public int MasterQuestionId { get; set; }
            public int StudentSliId { get; set; }
            public string UserName { get; set; }
            public string PictureUrl { get; set; }
        }
    }
}
