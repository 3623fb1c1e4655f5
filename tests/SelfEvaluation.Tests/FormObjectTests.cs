/*
 * Checks the SelfEvaluation form model. FormObjectHelper and FormFieldHelper turn the builder's
 * JSON into typed form objects and fields, and posted values are found by field ID. A response
 * filled in from last year's gets its own copy of an attached file. An evaluation saved with its
 * form objects can be read back and cloned. The database tests open a request through Site, save
 * through its session and flush before checking, and read back in a second request when they need
 * stored data.
 */
using System.Collections.Specialized;
using System.Linq;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using Xunit;

namespace SelfEvaluation.Tests
{
    public class FormObjectTests
    {
        /// <summary>
        /// Three builder objects with negative IDs: a private, required text box with a bold label;
        /// a two-column checkbox group with two fields; and a drop-down with one active and one
        /// inactive choice.
        /// </summary>
        private const string BuilderJson = @"[
 {""id"": -1, ""objectType"": ""SingleLineTextObject"", ""objectKey"": ""title"", ""position"": 1, ""private"": ""on"",
  ""properties"": {""labelText"": ""Title"", ""labelWidth"": 120, ""required"": ""true"", ""labelFormatting"": {""bold"": true}},
  ""field"": {""id"": -2, ""fieldType"": ""TextBoxField"", ""key"": ""title"", ""properties"": {""width"": 300}}},
 {""id"": -3, ""objectType"": ""CheckboxesObject"", ""objectKey"": ""roles"", ""position"": 2,
  ""properties"": {""labelText"": ""Roles"", ""layoutColumns"": 2, ""labelFormatting"": {}},
  ""fields"": [{""id"": -4, ""fieldType"": ""CheckboxField"", ""key"": ""a"", ""position"": 1, ""properties"": {""labelText"": ""Teaching""}},
             {""id"": -5, ""fieldType"": ""CheckboxField"", ""key"": ""b"", ""position"": 2, ""properties"": {""labelText"": ""Research""}}]},
 {""id"": -6, ""objectType"": ""DropDownObject"", ""objectKey"": ""rank"", ""position"": 3, ""properties"": {""labelText"": ""Rank"", ""labelFormatting"": {}},
  ""field"": {""id"": -7, ""fieldType"": ""DropDownField"", ""key"": ""rank"", ""properties"": {""width"": 200},
             ""choices"": [{""id"": -8, ""text"": ""Professor"", ""position"": 1, ""active"": true}, {""id"": -9, ""text"": ""Retired"", ""position"": 2, ""active"": false}]}}
]";

        [Fact]
        public void TheFormBuildersJsonBecomesTypedObjectsWithTheirFieldsAndChoices()
        {
            // Each entry's objectType picks the class it becomes, and the order of the array is
            // kept.
            var objects = FormObjectHelper.DeserializeFromJsonArray(BuilderJson);

            var text = Assert.IsType<SingleLineTextObject>(objects[0]);
            Assert.True(text.Private);
            Assert.True(text.Properties.Required);
            Assert.True(text.Properties.LabelFormatting.Bold);
            Assert.Equal(300, text.Field.Properties.Width);
            // The field points back to the object that owns it.
            Assert.Same(text, text.Field.FormObject);

            var boxes = Assert.IsType<CheckboxesObject>(objects[1]);
            Assert.Equal(new[] { "Teaching", "Research" }, boxes.Fields.Select(f => f.Properties.LabelText));

            var dropDown = Assert.IsType<DropDownObject>(objects[2]);
            Assert.Equal(new[] { "Professor", "Retired" }, dropDown.Field.Choices.Select(c => c.Text));
            // The inactive choice stays in Choices but is left out of the builder markup.
            var markup = dropDown.Field.FormBuilderMarkup();
            Assert.Contains("Professor", markup);
            Assert.DoesNotContain("Retired", markup);
        }

        [Fact]
        public void ObjectsWhoseTextsHoldABraceAreReadWhole()
        {
            // Braces inside string values, including one after an escaped quote, must not end an
            // object early; both objects come back whole.
            var objects = FormObjectHelper.DeserializeFromJsonArray(@"[
 {""id"": -1, ""objectType"": ""SingleLineTextObject"", ""objectKey"": ""papers"", ""position"": 1,
  ""properties"": {""labelText"": ""Papers (first-author ones marked {)"", ""labelFormatting"": {}},
  ""field"": {""id"": -2, ""fieldType"": ""TextBoxField"", ""key"": ""papers"", ""properties"": {""width"": 300}}},
 {""id"": -3, ""objectType"": ""PredefinedTextObject"", ""objectKey"": ""note"", ""position"": 2,
  ""properties"": {""bodyText"": ""Close each entry with \""}\"" and a new line."", ""labelFormatting"": {}}}
]");

            Assert.Equal(2, objects.Count);
            Assert.Equal("Papers (first-author ones marked {)", Assert.IsType<SingleLineTextObject>(objects[0]).Properties.LabelText);
            Assert.Equal("Close each entry with \"}\" and a new line.", Assert.IsType<PredefinedTextObject>(objects[1]).Properties.BodyText);
        }

        [Fact]
        public void DeletedFieldsFromTheBuilderAreReadAsFieldsOfTheirType()
        {
            // fieldType alone picks the class, and the second entry is read even though it has no
            // key.
            var fields = FormFieldHelper.DeserializeFromJsonArray(@"[{""id"": 12, ""fieldType"": ""CheckboxField"", ""key"": ""a""}, {""id"": 13, ""fieldType"": ""TextAreaField""}]");

            Assert.IsType<CheckboxField>(fields[0]);
            Assert.Equal(12, fields[0].Id);
            Assert.IsType<TextAreaField>(fields[1]);
        }

        [Fact]
        public void APostedValueIsFoundByTheFieldIdEndingItsName()
        {
            // The three names end in 12, 2 and 112, so the lookup must match Field plus the whole
            // ID. That gives y for 2, x for 12, and null for 7, which no name carries.
            var form = new NameValueCollection { { "ctl00$body$Field12", "x" }, { "ctl00$body$Field2", "y" }, { "ctl00$body$Field112", "z" } };

            Assert.Equal("y", FormFieldHelper.GetValueByFieldId(2, form));
            Assert.Equal("x", FormFieldHelper.GetValueByFieldId(12, form));
            Assert.Null(FormFieldHelper.GetValueByFieldId(7, form));
        }

        /// <summary>
        /// Exposes the page's protected AutoPopulateResponseValues to the test.
        /// </summary>
        private class LastYearsResponse : EditResponse
        {
            public void Fill(Response source, Response destination)
            {
                AutoPopulateResponseValues(source, destination);
            }
        }

        /// <summary>
        /// Builds a file upload object from builder JSON and adds it to the evaluation, with its
        /// IDs set to 0 in place of the builder's negative ones.
        /// </summary>
        private static FileUploadObject Grants(Evaluation evaluation)
        {
            var grants = (FileUploadObject)FormObjectHelper.DeserializeFromJsonArray(@"[{""id"": -1, ""objectType"": ""FileUploadObject"", ""objectKey"": ""grants"", ""position"": 1,
  ""properties"": {""labelText"": ""Grants"", ""labelFormatting"": {}}, ""field"": {""id"": -2, ""fieldType"": ""FileUploadField"", ""key"": ""grants"", ""properties"": {""width"": 300}}}]")[0];
            grants.Id = 0;
            grants.Field.Id = 0;
            grants.Evaluation = evaluation;
            evaluation.FormObjects.Add(grants);
            return grants;
        }

        [Fact]
        public void AResponseFilledInFromLastYearsGetsItsOwnCopyOfTheAttachedFile()
        {
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var owner = Data.User(session, "Faculty", department);
                var lastYear = Data.Response(session, Data.Evaluation(session, department, 2025), owner);
                var thisYear = Data.Response(session, Data.Evaluation(session, department), owner, 1, "Not Started");
                var grants = Grants(lastYear.Evaluation);
                Grants(thisYear.Evaluation);
                // Last year's value holds an 11-byte attachment, the length of its ASCII text,
                // whose back-reference points to that value.
                var kept = new ResponseValue { Evaluation = lastYear.Evaluation, Object = grants, Field = grants.Field, StringValue = "grants.pdf" };
                kept.FileValue = new ResponseAttachment { ResponseValue = kept, Filename = "grants.pdf", Extension = "pdf", Type = "application/pdf", Size = 11, Data = System.Text.Encoding.ASCII.GetBytes("%PDF-grants") };
                lastYear.AddResponseValue(kept);
                session.Flush();

                // the page's method alone: System.Web builds no page outside a site
                ((LastYearsResponse)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(LastYearsResponse))).Fill(lastYear, thisYear);

                // The copy gets an attachment that points back to the copy, while last year's
                // attachment still points to last year's value, so the two responses do not share
                // one attachment.
                var copied = thisYear.ResponseValues.Single();
                Assert.Equal("grants.pdf", copied.FileValue.Filename);
                Assert.Same(copied, copied.FileValue.ResponseValue);
                Assert.Same(kept, kept.FileValue.ResponseValue);
            }
        }

        [Fact]
        public void ATemplateIsSavedWithItsPropertiesAndCopiedWithNewObjects()
        {
            // Sets up the mappings for this test before any session work.
            AutoMapperConfiguration.Configure();
            int evaluationId;
            using (var session = Site.Request())
            {
                var evaluation = Data.Evaluation(session, Data.Department(session));
                // The builder objects get ID 0 and the evaluation before they are added; their
                // fields and choices are reset below.
                foreach (FormObjectBase formObject in FormObjectHelper.DeserializeFromJsonArray(BuilderJson))
                {
                    formObject.Id = 0;
                    formObject.Evaluation = evaluation;
                    evaluation.FormObjects.Add(formObject);
                }
                foreach (var field in evaluation.FormObjects.OfType<CheckboxesObject>().SelectMany(o => o.Fields))
                {
                    field.Id = 0;
                }
                var single = evaluation.FormObjects.OfType<SingleLineTextObject>().Single();
                single.Field.Id = 0;
                var dropDown = evaluation.FormObjects.OfType<DropDownObject>().Single();
                dropDown.Field.Id = 0;
                foreach (var choice in dropDown.Field.Choices)
                {
                    choice.Id = 0;
                }
                // Saving the evaluation stores its form objects, fields and choices with it, as
                // the read-back shows.
                session.Save(evaluation);
                session.Flush();
                evaluationId = evaluation.Id;
            }

            // A second request reads from the database, so the counts below come from stored rows.
            using (Site.Request())
            {
                var saved = new EvaluationRepository().GetById(evaluationId);
                var boxes = saved.FormObjects.OfType<CheckboxesObject>().Single();
                Assert.Equal(2, boxes.Properties.LayoutColumns);
                Assert.Equal(2, boxes.Fields.Count);
                Assert.Equal(2, saved.FormObjects.OfType<DropDownObject>().Single().Field.Choices.Count);

                // The clone is unsaved, with ID 0, and keeps the year. Its three form objects are
                // new objects that point to the clone, not the saved ones.
                var copy = saved.Clone();
                Assert.Equal(0, copy.Id);
                Assert.Equal(saved.Year, copy.Year);
                Assert.Equal(3, copy.FormObjects.Count);
                Assert.All(copy.FormObjects, o => Assert.Same(copy, o.Evaluation));
                Assert.DoesNotContain(copy.FormObjects, o => saved.FormObjects.Contains(o));
                Assert.Equal("Roles", copy.FormObjects.OfType<CheckboxesObject>().Single().Properties.LabelText);
            }
        }
    }
}
