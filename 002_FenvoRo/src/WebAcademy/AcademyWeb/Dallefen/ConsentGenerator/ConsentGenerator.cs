/*
 * Reads and writes consent templates, questions, per-language texts, options, student answers and
 * consent settings through SQL, and builds a CSV export and an answer e-mail from them. Read
 * methods run a stored or inline query and map the rows into model objects, mostly through
 * MakeQuestionListModel, which expects a fixed table order in the returned DataSet. The save
 * methods first mark existing rows deleted and then add or update what the model still holds, so
 * the model passed in is the complete new state. GetAccessLevel and HasAccess form a separate role
 * check that the rest of the class does not call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Data.SqlClient;
using FenvoRo;
using static Dallefen.ConsentGenerator.ConsentModel;
using ConsentModel;
using ELDANOR.Data.Models;
using ELDANOR.Common;
using System.Text;
using System.Data;

namespace Dallefen.ConsentGenerator
{
    /// <summary>
    /// Stateless static helpers; every method opens its own SQL call through SqlUtils, so no call
    /// order is needed between them.
    /// </summary>
    public class ConsentGenerator
    {
        /// <summary>
        /// Checks flags in a fixed priority, so the first match wins: a user with both
        /// ConsentViewAll and the Teacher type gets ViewAll, not Teacher. A null user falls through
        /// to Student.
        /// </summary>
        public static AccessLevel GetAccessLevel(UserVariables userVariable)
        {
            if (userVariable == null)
                return AccessLevel.Student;

            if (userVariable.ConsentAdmin)
                return AccessLevel.Admin;

            if (userVariable.ConsentViewAll)
                return AccessLevel.ViewAll;

            // The null check keeps a user without a type list from throwing; such a user ends as
            // Student.
            if (userVariable.UserTypes != null && userVariable.UserTypes.Contains(ELDANOR.Common.UserTypes.Teacher))
                return AccessLevel.Teacher;

            return AccessLevel.Student;
        }

        /// <summary>
        /// Returns whether a user level meets a required level. Admin meets every requirement.
        /// Teacher meets ViewAll, Teacher and Student. ViewAll meets only ViewAll, so a ViewAll
        /// user asking for Student access gets false. An unknown required level gives false.
        /// </summary>
        public static bool HasAccess(AccessLevel requiredAccessLevel, AccessLevel userAccessLevel)
        {
            switch (requiredAccessLevel)
            {
                case AccessLevel.Admin:
                    return userAccessLevel == AccessLevel.Admin;
                case AccessLevel.ViewAll:
                    return userAccessLevel == AccessLevel.Admin || userAccessLevel == AccessLevel.ViewAll || userAccessLevel == AccessLevel.Teacher;
                case AccessLevel.Teacher:
                    return userAccessLevel == AccessLevel.Admin || userAccessLevel == AccessLevel.Teacher;
                case AccessLevel.Student:
                    return userAccessLevel == AccessLevel.Admin || userAccessLevel == AccessLevel.Teacher || userAccessLevel == AccessLevel.Student;
                default:
                    return false;
            }
        }

        public static List<ConsentModel.TemplatesModel> GetTemplates()
        {
            // The query text comes from the resources file and takes no parameters; each row
            // becomes one TemplatesModel.
            return SqlUtils.ReadToModel(FenvoRo.My.Resources.Resources.ConsentTemplates, null, ReaderToTemplatesModel);
        }

        private static ConsentModel.TemplatesModel ReaderToTemplatesModel(DataRow row)
        {
            // Number is unboxed directly, so the column must be a non-null int or the cast throws.
            return new TemplatesModel { Template = row["Template"].ToString(), Number = (int)row["Number"] };
        }

        /// <summary>
        /// The same resource query and parameters are used by CreateCSVFile, so both return the
        /// same rows; an omitted teacherName is sent as an empty string, not as DBNull.
        /// </summary>
        public static List<StudentsListModel> GetStudentsList(string studentName, int languageId, string teacherName = "")
        {
            string sql = FenvoRo.My.Resources.Resources.ConsentStudentsList;
            List<SqlParameter> parameters = new()
            {
                new("studentName", studentName),
                new("languageId", languageId),
                new("teacherName", teacherName)
            };
            return SqlUtils.ReadToModel(sql, parameters, ReaderToStudentsListModel);
        }
        private static StudentsListModel ReaderToStudentsListModel(DataRow row)
        {
            // Each nullable column maps to a default instead of throwing: strings to "", ids to -1
            // and flags to false. The -1 ids let callers tell a missing answer or question apart
            // from a real one.
            return new()
            {
                FullName = row["FullName"] == DBNull.Value ? "" : row["FullName"].ToString(),
                IsSingleAnswer = row["IsSingleAnswer"] != DBNull.Value && (bool)row["IsSingleAnswer"],
                IsTrueFalse = row["IsTrueFalse"] != DBNull.Value && (bool)row["IsTrueFalse"],
                LanguageTextId = row["LanguageTextId"] == DBNull.Value ? -1 : (int)row["LanguageTextId"],
                QuestionHeading = row["QuestionHeading"] == DBNull.Value ? "" : row["QuestionHeading"].ToString(),
                QuestionText = row["QuestionText"] == DBNull.Value ? "" : row["QuestionText"].ToString(),
                StudentAnswerId = row["StudentAnswerId"] == DBNull.Value ? -1 : (int)row["StudentAnswerId"],
                TemplateQuestionId = row["TemplateQuestionId"] == DBNull.Value ? -1 : (int)row["TemplateQuestionId"],
                TrueFalseAnswer = row["TrueFalseAnswer"] != DBNull.Value && (bool)row["TrueFalseAnswer"],
                AnswerOptionText = row["AnswerOptionText"] == DBNull.Value ? "" : row["AnswerOptionText"].ToString(),
                Template = row["Template"] == DBNull.Value ? "" : row["Template"].ToString(),
                TemplateId = row["TemplateId"] == DBNull.Value ? -1 : (int)row["TemplateId"],
                MasterQuestionId = row["MasterQuestionId"] == DBNull.Value ? -1 : (int)row["MasterQuestionId"],
                StudentSliId = row["StudentSliId"] == DBNull.Value ? -1 : (int)row["StudentSliId"],
                UserName = row["UserName"] == DBNull.Value ? "" : row["UserName"].ToString(),
                PictureUrl = "https://" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + Global_asax.userManagement.GetImage(ELDANOR.Common.PictureTypes.UserPicture, row["UserName"].ToString(), true)
            };
        }

        /// <summary>
        /// The query returns four tables (questions, headings, texts, options) that
        /// MakeQuestionListModel splits by index.
        /// </summary>
        public static QuestionListModel GetTemplateQuestions(int id)
        {
            string sql = FenvoRo.My.Resources.Resources.ConsentTemplateQuestions;
            List<SqlParameter> parameters = new()
            {
                new("TemplateId", id)
            };
            return MakeQuestionListModel(SqlUtils.ReadSqlDataset(sql, parameters));
        }

        public static QuestionListModel GetMasterQuestions()
        {
            // Master questions use the same table layout as template questions, so the same mapper
            // applies.
            return MakeQuestionListModel(SqlUtils.ReadSqlDataset(FenvoRo.My.Resources.Resources.ConsentMasterQuestions, null));
        }

        /// <summary>
        /// Table 0 holds the questions; tables 1 to 3 hold headings, texts and options, one row per
        /// language, and link back through their QuestionId column. The lists stay flat, and
        /// callers match them to questions by TemplateQuestionId. An optional fifth table carries
        /// the student name.
        /// </summary>
        private static QuestionListModel MakeQuestionListModel(DataSet ds)
        {
            List<ConsentModel.QuestionsModel> questions = new();
            List<ConsentModel.QuestionsTextModel> questionsTexts = new();
            List<ConsentModel.QuestionsHeadingModel> questionsHeadings = new();
            List<ConsentModel.QuestionsOptionModel> questionOptions = new();
            // Fewer than four tables in the DataSet makes one of these index lookups throw.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                questions.Add(new ConsentModel.QuestionsModel
                {
                    IsSingleAnswer = row["IsSingleAnswer"] != DBNull.Value && (bool)row["IsSingleAnswer"],
                    IsTrueFalse = row["IsTrueFalse"] != DBNull.Value && (bool)row["IsTrueFalse"],
                    TemplateId = row["TemplateId"] == DBNull.Value ? -1 : (int)row["TemplateId"],
                    MasterQuestionId = row["MasterQuestionId"] == DBNull.Value ? -1 : (int)row["MasterQuestionId"],
                    TemplateQuestionId = row["QuestionId"] == DBNull.Value ? -1 : (int)row["QuestionId"],
                    TrueFalseAnswer = row["TrueFalseAnswer"] != DBNull.Value ? (bool?)row["TrueFalseAnswer"] : null,
                    IsMandatory = row["IsMandatory"] != DBNull.Value && (bool)row["IsMandatory"]
                });
            }
            // Unlike table 0, these columns are cast without DBNull checks, so every row must have
            // all of its values.
            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                questionsHeadings.Add(new ConsentModel.QuestionsHeadingModel
                {
                    LanguageID = (int)dr["LanguageID"],
                    QuestionHeadingId = (int)dr["QuestionHeadingId"],
                    QuestionHeading = dr["QuestionHeading"].ToString(),
                    TemplateQuestionId = (int)dr["QuestionId"]
                });
            }
            foreach (DataRow dr in ds.Tables[2].Rows)
            {
                questionsTexts.Add(new ConsentModel.QuestionsTextModel
                {
                    LanguageID = (int)dr["LanguageID"],
                    QuestionTextId = (int)dr["QuestionTextId"],
                    QuestionText = dr["QuestionText"].ToString(),
                    TemplateQuestionId = (int)dr["QuestionId"]
                });
            }
            foreach (DataRow dr in ds.Tables[3].Rows)
            {
                questionOptions.Add(new ConsentModel.QuestionsOptionModel
                {
                    LanguageID = (int)dr["LanguageID"],
                    QuestionOptionId = (int)dr["QuestionOptionId"],
                    QuestionOptionTextId = (int)dr["QuestionOptionTextId"],
                    QuestionOption = dr["QuestionOption"].ToString(),
                    TemplateQuestionId = (int)dr["QuestionId"],
                    IsSelectedOption = (bool)dr["IsSelectedOption"]
                });
            }
            string studentName = "";
            // The name is read only when exactly five tables come back and the fifth has a row;
            // otherwise it stays "".
            if (ds.Tables.Count == 5 && ds.Tables[4].Rows.Count > 0)
            {
                studentName = ds.Tables[4].Rows[0]["StudentName"].ToString();
            }
            var result = new ConsentModel.QuestionListModel
            {
                Questions = questions,
                QuestionsHeading = questionsHeadings,
                QuestionsText = questionsTexts,
                QuestionsOption = questionOptions,
                StudentName = studentName
            };
            return result;
        }

        /// <summary>
        /// Saves an edited template in two passes: first every question flagged IsDeleted is marked
        /// deleted, then every other question is added or updated together with its heading, text
        /// and option rows. Returns the number of questions in the second pass, for example 3 when
        /// the model holds 4 questions and 1 is flagged deleted.
        /// </summary>
        public static int LinkQuestionWithTemplate(QuestionListModel questionListModel, string Username)
        {
            int addedQuestions = 0;

            foreach (ConsentModel.QuestionsModel question in questionListModel.Questions.Where(a => a.IsDeleted))
            {
                var sql = FenvoRo.My.Resources.Resources.ConsentMarkQuestionDeleted;
                List<SqlParameter> parameters = new()
                {
                    new("TemplateQuestionId", question.TemplateQuestionId),
                    new("CreatedBy", Username)
                };
                SqlUtils.ExecuteSql(sql, parameters);
            }

            foreach (var question in questionListModel.Questions.Where(a => !a.IsDeleted))
            {
                var sql = FenvoRo.My.Resources.Resources.ConsentTemplateQuestionsAddUpdate;
                List<SqlParameter> parameters = new()
                {
                    new("TemplateQuestionId", question.TemplateQuestionId),
                    new("IsSingleAnswer", question.IsSingleAnswer),
                    new("ConfigurationTableTemplateId", question.TemplateId),
                    new("IsTrueFalse", question.IsTrueFalse),
                    new("CreatedBy", Username),
                    new("IsMandatory", question.IsMandatory)
                };
                // The save returns the stored id, which may differ from the id in the model for a
                // new question. Texts and options are written under this returned id, while the
                // model lists are still filtered by the id the model holds.
                int templateQuestionId = (int)SqlUtils.ReadSqlDataset(sql, parameters).Tables[0].Rows[0]["TemplateQuestionId"];

                // Each heading row is one language; the language-text query gets the LCID and the
                // existing text id so it can add or update that single entry.
                foreach (var qh in questionListModel.QuestionsHeading.Where(a => a.TemplateQuestionId == question.TemplateQuestionId))
                {
                    sql = FenvoRo.My.Resources.Resources.ConsentLanguageTextAddUpdate;
                    parameters = new()
                    {
                        new("RelationId", templateQuestionId),
                        new("FieldsEnum", "ConsentTemplateQuestionsHeading"),
                        new("LanguageTextId", qh.QuestionHeadingId),
                        new("FieldValue", qh.QuestionHeading),
                        new("LCID", qh.LanguageID),
                        new("CreatedBy", Username),
                        new("ConsentQuestionOptions_ID", DBNull.Value),
                        question.MasterQuestionId == -1 ? new ("MasterQuestionId", DBNull.Value) : new ("MasterQuestionId", question.MasterQuestionId)
                    };
                    SqlUtils.ExecuteSql(sql, parameters);
                }

                foreach (var qt in questionListModel.QuestionsText.Where(a => a.TemplateQuestionId == question.TemplateQuestionId))
                {
                    sql = FenvoRo.My.Resources.Resources.ConsentLanguageTextAddUpdate;
                    parameters = new()
                    {
                        new("RelationId", templateQuestionId),
                        new("FieldsEnum", "ConsentTemplateQuestionsText"),
                        new("LanguageTextId", qt.QuestionTextId),
                        new("FieldValue", qt.QuestionText),
                        new("LCID", qt.LanguageID),
                        new("CreatedBy", Username),
                        new("ConsentQuestionOptions_ID", DBNull.Value),
                        question.MasterQuestionId == -1 ? new ("MasterQuestionId", DBNull.Value) : new ("MasterQuestionId", question.MasterQuestionId)
                    };
                    SqlUtils.ExecuteSql(sql, parameters);
                }

                // Every option of the question is marked deleted first, so an option left out of
                // the model stays deleted after the loop below re-adds the rest.
                sql = FenvoRo.My.Resources.Resources.ConsentMarkOptionsDeleted;
                parameters = [
                    new("TemplateQuestionId", templateQuestionId)
                ];
                SqlUtils.ExecuteSql(sql, parameters);

                var optionsBelongsToQuestion = questionListModel.QuestionsOption.Where(a => a.TemplateQuestionId == question.TemplateQuestionId);
                // Options appear once per language in the model, so the ids are deduplicated and
                // each option is saved once before its texts.
                foreach (int OptionID in optionsBelongsToQuestion.Select(a => a.QuestionOptionId).Distinct())
                {
                    sql = FenvoRo.My.Resources.Resources.ConsentTemplateOptionAddUpdate;
                    parameters = [
                        new("TemplateQuestionId", templateQuestionId),
                        new("TemplateQuestionOptionId", OptionID),
                        new("CreatedBy", Username)];
                    // The id the option save returns is the one the texts below link to through
                    // ConsentQuestionOptions_ID.
                    int optionId = (int)SqlUtils.ReadSqlDataset(sql, parameters).Tables[0].Rows[0]["OptionID"];

                    // Picks this option's language rows for this question, plus any option row
                    // whose QuestionOptionId already equals the id the save returned.
                    foreach (var qo in questionListModel.QuestionsOption.Where(a => (a.TemplateQuestionId == question.TemplateQuestionId && a.QuestionOptionId == OptionID) || a.QuestionOptionId == optionId))
                    {
                        sql = FenvoRo.My.Resources.Resources.ConsentLanguageTextAddUpdate;
                        parameters = [
                            new("RelationId", templateQuestionId),
                            new("FieldsEnum", "ConsentTemplateQuestionsOptions"),
                            new("LanguageTextId", qo.QuestionOptionTextId),
                            new("FieldValue", qo.QuestionOption),
                            new("LCID", qo.LanguageID),
                            new("CreatedBy", Username),
                            new("ConsentQuestionOptions_ID", optionId),
                            question.MasterQuestionId == -1 ? new ("MasterQuestionId", DBNull.Value) : new ("MasterQuestionId", question.MasterQuestionId)
                        ];
                        SqlUtils.ExecuteSql(sql, parameters);
                    }
                }
                addedQuestions++;
            }
            return addedQuestions;
        }

        public static DataSet GetLanguages(string userName)
        {
            // The user's stored language type is converted to a language code and passed to the
            // languages query as the selected language.
            ELDANOR.Common.LanguageCodes selectedlanguageID = GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(GetUserLanguage(userName));

            string sql = FenvoRo.My.Resources.Resources.ConsentLanguages;

            List<SqlParameter> parameters = new()
            {
                new("selectedLanguageID", selectedlanguageID)
            };

            return SqlUtils.ReadSqlDataset(sql, parameters);
        }

        /// <summary>
        /// Reads the language saved for the user; with no matching row the application-wide default
        /// from Global_asax.LanguageID is returned.
        /// </summary>
        public static ELDANOR.Common.LanguageTypes GetUserLanguage(string userName)
        {
            var sql = @"
            Select Language from ActivitiesSMSPhoneNumbers
            WHERE UserName = @UserName
            ";
            List<SqlParameter> parameters = new()
            {
                new("userName", userName)
            };
            var ds = SqlUtils.ReadSqlDataset(sql, parameters);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // Only the first row is used if the user has several.
                return (ELDANOR.Common.LanguageTypes)ds.Tables[0].Rows[0]["Language"];
            }
            return Global_asax.LanguageID;
        }

        /// <summary>
        /// The student query can return the fifth table, which fills StudentName in the result.
        /// </summary>
        public static ConsentModel.QuestionListModel GetStudentQuestions(string UserName)
        {
            string sql = FenvoRo.My.Resources.Resources.ConsentStudentTemplateQuestions;
            List<SqlParameter> parameters = new()
            {
                new("UserName", UserName)
            };
            return MakeQuestionListModel(SqlUtils.ReadSqlDataset(sql, parameters));
        }

        /// <summary>
        /// Flattens the student list into one CSV row for each pair of StudentSliId and
        /// TemplateQuestionId. The query returns one row per answer option and activity, so the
        /// same pair can appear many times. Each output row takes its names and texts from the
        /// first matching row and builds the answer from all matching rows.
        /// </summary>
        public static StringBuilder CreateCSVFile(string studentName, int languageId, string teacherName = "")
        {
            CsvCreator csvCreator = new();

            string sql = FenvoRo.My.Resources.Resources.ConsentStudentsList;
            List<SqlParameter> parameters = new()
            {
                new("studentName", studentName),
                new("languageId", languageId),
                new("teacherName", teacherName)
            };
            DataTable csvData = new();
            csvData.Columns.Add("UserName");
            csvData.Columns.Add("FullName");
            csvData.Columns.Add("Aktivitet");
            csvData.Columns.Add("Template");
            csvData.Columns.Add("QuestionHeading");
            csvData.Columns.Add("QuestionText");
            csvData.Columns.Add("QuestionAnswer");


            DataTable distinctPerStudentSli = SqlUtils.ReadSqlDataset(sql, parameters).Tables[0];
            // StudentSliId is cast to int, so the column must be non-null for every row.
            foreach (var StudentSliId in distinctPerStudentSli.AsEnumerable().Select(x => x["StudentSliId"]).Distinct().Select(v => (int)v))
            {
                foreach (var TemplateQuestionId in distinctPerStudentSli.AsEnumerable().Where(x => (int)x["StudentSliId"] == StudentSliId).Select(x => x["TemplateQuestionId"]).Distinct())
                {
                    // A null TemplateQuestionId is compared as -1 on both sides, so rows without a
                    // question still group together instead of failing the cast.
                    var row = distinctPerStudentSli.AsEnumerable().Where(x => (int)x["StudentSliId"] == StudentSliId && (x["TemplateQuestionId"] == DBNull.Value ? -1 : (int)x["TemplateQuestionId"]) == (TemplateQuestionId == DBNull.Value ? -1 : (int)TemplateQuestionId)).FirstOrDefault();
                    string questionAnwer = "";
                    bool IsTrueFalse = row["IsTrueFalse"] != DBNull.Value && (bool)row["IsTrueFalse"];
                    bool IsSingleAnswer = row["IsSingleAnswer"] != DBNull.Value && (bool)row["IsSingleAnswer"];
                    if (IsTrueFalse)
                    {
                        questionAnwer = row["TrueFalseAnswer"] == DBNull.Value ? "" : row["TrueFalseAnswer"].ToString();
                        // The bool prints as "True" or "False", so lowercasing maps it to "Yes" or
                        // "No"; a missing answer gives "".
                        questionAnwer = questionAnwer.ToLower() == "true" ? "Yes" : questionAnwer.ToLower() == "false" ? "No" : "";
                    }
                    else if (!IsTrueFalse && IsSingleAnswer)
                    {
                        questionAnwer = row["AnswerOptionText"] == DBNull.Value ? "" : row["AnswerOptionText"].ToString();
                    }
                    else if (!IsTrueFalse && !IsSingleAnswer && (TemplateQuestionId == DBNull.Value ? -1 : (int)TemplateQuestionId) > 0)
                    {
                        // Joins the option text of every row for this student and question, for
                        // example two rows "A" and "B" give "A;B".
                        questionAnwer = string.Join(";", distinctPerStudentSli.AsEnumerable().Where(x => (int)x["StudentSliId"] == StudentSliId).Where(x => (x["TemplateQuestionId"] == DBNull.Value ? -1 : (int)x["TemplateQuestionId"]) == (TemplateQuestionId == DBNull.Value ? -1 : (int)TemplateQuestionId)).Select(a => a["AnswerOptionText"].ToString()).ToList());
                    }
                    // Joins each distinct Aktivitet value across all rows of this student, so
                    // every CSV row of the same student repeats the same list.
                    string aktiviteter = string.Join(";", distinctPerStudentSli.AsEnumerable().Where(x => (int)x["StudentSliId"] == StudentSliId).Select(a => a["Aktivitet"].ToString()).Distinct());
                    DataRow csvDataRow = csvData.NewRow();
                    csvDataRow["UserName"] = row["UserName"];
                    csvDataRow["FullName"] = row["FullName"];
                    csvDataRow["Aktivitet"] = aktiviteter;
                    csvDataRow["Template"] = row["Template"];
                    csvDataRow["QuestionHeading"] = row["QuestionHeading"];
                    csvDataRow["QuestionText"] = row["QuestionText"];
                    csvDataRow["QuestionAnswer"] = questionAnwer;
                    csvData.Rows.Add(csvDataRow);
                }
            }
            return csvCreator.CreateCsvInMemeory(csvData);
        }


        /// <summary>
        /// Replaces a student's answers: all earlier options are marked deleted, then answered
        /// true/false questions and selected options are saved again. The returned count sums the
        /// affected rows of every statement, the initial clear included.
        /// </summary>
        public static int SaveStudentQuestions(string UserName, ConsentModel.QuestionListModel questionListModel)
        {
            int rows = 0;

            //Clear all previous answers
            string sql = FenvoRo.My.Resources.Resources.ConsentMarkStudentOptionsDeleted;

            List<SqlParameter> parameters = new()
            {
                new("UserName", UserName)
            };

            rows += SqlUtils.ExecuteSql(sql, parameters);

            //Add true false questions
            var trueFalseQuestions = questionListModel.Questions.Where(a => a.IsTrueFalse && a.TrueFalseAnswer != null);
            foreach (var question in trueFalseQuestions)
            {

                sql = FenvoRo.My.Resources.Resources.ConsentSaveStudentOption;

                parameters = new()
                {
                    new("UserName", UserName),
                    new("TemplateQuestionId", question.TemplateQuestionId),
                    new("OptionId", DBNull.Value),
                    new("TrueFalseAnswer", question.TrueFalseAnswer.GetValueOrDefault() ? 1 : 0)
            };

                rows += SqlUtils.ExecuteSql(sql, parameters);
            }

            //Add input and multiple choice questions
            var checkedOptions = questionListModel.QuestionsOption.Where(a => a.IsSelectedOption).Select(a => new { a.TemplateQuestionId, a.QuestionOptionId });
            foreach (var o in checkedOptions)
            {
                sql = FenvoRo.My.Resources.Resources.ConsentSaveStudentOption;

                parameters = new()
                {
                    new("UserName", UserName),
                    new("TemplateQuestionID", o.TemplateQuestionId),
                    new("OptionID", o.QuestionOptionId),
                    new("TrueFalseAnswer", false)
                };
                rows += SqlUtils.ExecuteSql(sql, parameters);
            }
            return rows;
        }


        /// <summary>
        /// Updates the settings row of one language; the returned count is 0 when no row has that
        /// LCID, since nothing is inserted.
        /// </summary>
        public static int SaveSettings(ConsentSettings ConsentSettings)
        {
            var sql = @"
UPDATE ConsentSettings 
SET InfoText = @InfoText,
AlertForNoConsent = @AlertForNoConsent,
EmailSubject = @EmailSubject,
EmailBodyPre = @EmailBodyPre,
EmailBodyPost = @EmailBodyPost
Where LCID = @languageId
";
            List<SqlParameter> parameters =
            [
                new("InfoText", ConsentSettings.InfoText),
                new("AlertForNoConsent", ConsentSettings.AlertForNoConsent),
                new("EmailSubject", ConsentSettings.EmailSubject),
                new("EmailBodyPre", ConsentSettings.EmailBodyPre),
                new("EmailBodyPost", ConsentSettings.EmailBodyPost),
                new("languageId", ConsentSettings.LCID)
            ];
            return SqlUtils.ExecuteSql(sql, parameters);
        }

        /// <summary>
        /// Returns the settings of all languages in one table; callers pick a language by filtering
        /// on LCID.
        /// </summary>
        public static DataSet GetSettings()
        {
            return SqlUtils.ReadSqlDataset(@"
            Select Infotext, AlertForNoConsent, EmailSubject, EmailBodyPre, EmailBodyPost, LCID From ConsentSettings
            ", null);
        }

        /// <summary>
        /// Mails a student the headings and texts of their answered true/false questions, each text
        /// followed by a check or cross mark. Subject and surrounding body text come from the
        /// settings of the user's language. The user name itself is used as the recipient address,
        /// and the sender address is looked up through Global_asax.GetEMailFromAD.
        /// </summary>
        public static async Task SendAnswersByMail(string AbsolutePath, string Username, string Domain, ConsentModel.QuestionListModel questionListModel)
        {
            var settings = GetSettings();
            var languageId = GlobalUMSVariables.Convert_LanguageTypes_To_LanguageCodes(GetUserLanguage(Username));
            UserVariables userVariabel = new()
            {
                UserName = Username,
                Domain = Domain
            };
            string subject = "";
            string bodyPre = "";
            string bodyPost = "";
            // If several settings rows share the LCID the last one wins; with none, subject and
            // body stay empty and the mail is still sent.
            foreach (DataRow dr in settings.Tables[0].Select("LCID = " + ((int)languageId).ToString()))
            {
                subject = dr["emailSubject"].ToString();
                bodyPre = dr["EmailBodyPre"].ToString();
                bodyPost = dr["EmailBodyPost"].ToString();
            }
            string[] toAddresses = [userVariabel.UserName];
            string fromAddresses = Global_asax.GetEMailFromAD(AbsolutePath, userVariabel, userVariabel.UserName, userVariabel.Domain);
            string emailContent = "";

            string sql = @"
Select ConsentLanguageText.FieldValue, ConsentFieldsEnum.Description, ConsentLanguageText.ConsentTemplateQuestions_ID from ConsentLanguageText
Join ConsentFieldsEnum on ConsentFieldsEnum.ID = ConsentLanguageText.ConsentFieldsEnum_ID
Where
(
";
            var trueFalseQuestions = questionListModel.Questions.Where(a => a.IsTrueFalse && a.TrueFalseAnswer != null);
            foreach (var question in trueFalseQuestions)
            {
                // Adds one condition per answered question, each joined by " Or ".
                sql += $"(ConsentTemplateQuestions_ID = {question.TemplateQuestionId} And LCID = {(int)languageId}) Or ";
            }
            // Remove(sql.Length - 4) cuts the final " Or "; with no answered questions "1 = 0" is
            // added instead, so the query returns no rows and the mail body carries only the
            // settings text.
            sql = trueFalseQuestions.Any() ? sql.Remove(sql.Length - 4) : sql + "1 = 0";
            sql += ")";
            var row = SqlUtils.ReadSqlDataset(sql, null);
            foreach (DataRow dr in row.Tables[0].Rows)
            {
                // Headings are shown in bold; every other field type is treated as a question text
                // and followed by the answer mark.
                if (dr["Description"].ToString() == "ConsentTemplateQuestionsHeading")
                {
                    emailContent += "<b>" + dr["FieldValue"] + "</b>" + "<br/>";
                }
                else
                {
                    // The id in the row came from a question in the model, so First finds it; the
                    // mark uses that question's stored answer, where null counts as false.
                    var question = questionListModel.Questions.First(x => x.TemplateQuestionId == (int)dr["ConsentTemplateQuestions_ID"]);
                    emailContent += $"{dr["FieldValue"]}<br/>{(question.TrueFalseAnswer.GetValueOrDefault() ? "✔" : "❌")}<br/><br/>";
                }

            }
            // The body is the pre-text, the generated answer lines and the post-text, separated by
            // line breaks.
            await Global_asax.SendMailNew(AbsolutePath, userVariabel, subject, bodyPre + "<br/><br/>" + emailContent + "<br/>" + bodyPost, fromAddresses, toAddresses, "");
        }

    }


}
