/*
 * Represents one self-evaluation, with its year, review type, status, department, division and an
 * insertion-ordered set of form objects. An instance is created empty or loaded from a data reader
 * row. TrimmedFormObjects gives a filtered, position-sorted view of the form objects. Clone copies
 * the evaluation and each of its form objects. UpdateSubmissionData builds one SQL batch that
 * removes stored responses for checkbox fields, table fields or dropdown choices no longer on the
 * form and rewrites stored label text, then runs it on the caller's command.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using Iesi.Collections.Generic;
using SelfEvaluation.Helpers;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.ValueTypes;
using AutoMapper;
using Newtonsoft.Json;

namespace SelfEvaluation.Domain.Entities
{
    public class Evaluation : IEntity
    {
        public virtual int Id { get; set; }
        public virtual Int32? Year { get; set; }
        public virtual String ReviewType { get; set; } 
        public virtual String Status { get; set; }
        public virtual int LastFormScopeUniqueId { get; set; }

        [JsonIgnore]
        public virtual Department Department { get; set; }

        [JsonIgnore]
        public virtual Division Division { get; set; }

        /// <summary>
        /// LinkedHashSet keeps insertion order, so enumeration and the statements built from it
        /// follow the order in which objects were added.
        /// </summary>
        public virtual ISet<FormObjectBase> FormObjects { get; set; }


        /// <summary>
        /// With includePrivate false, objects whose Private is true are skipped. The query is lazy,
        /// so changes to FormObjects made before enumeration are reflected.
        /// </summary>
        public virtual IEnumerable<FormObjectBase> TrimmedFormObjects(bool includePrivate)
        {
            return FormObjects
                  .Where(x => includePrivate || x.Private == false)
                  .OrderBy(x => x.Position);
        }

        public Evaluation()
        {
            FormObjects = new LinkedHashSet<FormObjectBase>();
        }

        /// <summary>
        /// DepartmentId, Id and LastFormScopeUniqueId must be non-null, or .Value throws
        /// InvalidOperationException. ReviewType and Division are not read, and Department carries
        /// only its Id.
        /// </summary>
        public Evaluation(SqlDataReader reader)
        {
            Id = reader["Id"].ToNullableInt().Value;
            Department = new Department { Id = DBValue.ToNullableInt(reader["DepartmentId"]).Value };
            Year = reader["Year"].ToNullableInt();
            Status = reader["Status"].ToString();
            LastFormScopeUniqueId = reader["LastFormScopeUniqueId"].ToNullableInt().Value;

            FormObjects = new LinkedHashSet<FormObjectBase>();
        }

        public virtual void Save(SqlCommand command)
        {
        }

        public virtual void Delete(SqlCommand command)
        {
        }

        public virtual Evaluation Clone()
        {
            Evaluation newEval = new Evaluation();

            // After the mapped properties are copied, each form object is cloned and pointed at
            // the new evaluation, so the copies refer back to the clone rather than the source.
            Mapper.Map(this, newEval);

            foreach (FormObjectBase formObject in FormObjects)
            {
                var newObject = ((IFormObject)formObject).Clone();
                newObject.Evaluation = newEval;
                newEval.FormObjects.Add((FormObjectBase)newObject);
            }

            return newEval;
        }

        public virtual void UpdateSubmissionData(SqlCommand command)
        {
            // One counter runs across all form objects, so every parameter name is unique. For
            // example, two checkbox fields followed by three dropdown choices give @stringValue1
            // through @stringValue5.
            int index = 1;
            StringBuilder commandText = new StringBuilder();
            
            foreach (var formObject in FormObjects)
            {
                if (formObject is CheckboxesObject) // Update checkbox responses
                {
                    // The ids are joined into the NOT IN list; fields 4 and 7 give "FieldId NOT IN
                    // (4,7)". With no fields the clause is dropped, so every response row for that
                    // form object is deleted.
                    var checkboxIds = ((CheckboxesObject)formObject).Fields.Select(x => x.Id.ToString()).ToList<string>();

                    // Delete values that are no longer needed
                    commandText.Append("DELETE FROM ");
                    commandText.Append("    ResponseValues ");
                    commandText.Append("WHERE ");
                    commandText.Append("    FormObjectId = " + formObject.Id.ToString() + " ");
                    if (checkboxIds.Count > 0)
                        commandText.Append("    AND FieldId NOT IN (" + String.Join(",", checkboxIds.ToArray<string>()) + ") ");

                    // Update the labels
                    foreach (var field in ((CheckboxesObject)formObject).Fields)
                    {
                        commandText.Append("UPDATE ");
                        commandText.Append("    ResponseValues ");
                        commandText.Append("SET ");
                        commandText.Append("    StringValue = @stringValue" + index.ToString() + " ");
                        commandText.Append("WHERE ");
                        commandText.Append("    FormObjectId = " + formObject.Id.ToString() + " ");
                        commandText.Append("    AND FieldId = " + field.Id.ToString() + " ");

                        // Only label text travels as a parameter (NText). Ids are concatenated
                        // into the SQL as integers.
                        command.Parameters.Add("@stringValue" + index.ToString(), System.Data.SqlDbType.NText).Value = field.Properties.LabelText.ToDbString();

                        index++;
                    }
                }
                else if (formObject is TableObject)
                {
                    // Table objects only have obsolete field rows pruned; no label text is
                    // rewritten.
                    var textBoxFieldIds = ((TableObject)formObject).Fields.Select(x => x.Id.ToString()).ToList<string>();

                    // Delete values that are no longer needed
                    commandText.Append("DELETE FROM ");
                    commandText.Append("    ResponseValues ");
                    commandText.Append("WHERE ");
                    commandText.Append("    FormObjectId = " + formObject.Id.ToString() + " ");
                    if (textBoxFieldIds.Count > 0)
                        commandText.Append("    AND FieldId NOT IN (" + String.Join(",", textBoxFieldIds.ToArray<string>()) + ") ");
                }
                else if (formObject is DropDownObject)
                {
                    // A dropdown response stores the chosen choice id in IntValue, so pruning and
                    // label updates match on IntValue rather than FieldId.
                    var choiceIds = ((DropDownObject)formObject).Field.Choices.Select(x => x.Id.ToString()).ToList<string>();

                    // Delete values that are no longer needed
                    commandText.Append("DELETE FROM ");
                    commandText.Append("    ResponseValues ");
                    commandText.Append("WHERE ");
                    commandText.Append("    FormObjectId = " + formObject.Id.ToString() + " ");
                    if (choiceIds.Count > 0)
                        commandText.Append("    AND IntValue NOT IN (" + String.Join(",", choiceIds.ToArray<string>()) + ") ");

                    // Update the labels
                    foreach (Choice choice in ((DropDownObject)formObject).Field.Choices)
                    {
                        commandText.Append("UPDATE ");
                        commandText.Append("    ResponseValues ");
                        commandText.Append("SET ");
                        commandText.Append("    StringValue = @stringValue" + index.ToString() + " ");
                        commandText.Append("WHERE ");
                        commandText.Append("    FormObjectId = " + formObject.Id.ToString() + " ");
                        commandText.Append("    AND IntValue = " + choice.Id.ToString() + " ");

                        command.Parameters.Add("@stringValue" + index.ToString(), System.Data.SqlDbType.NText).Value = choice.Text.ToDbString();

                        index++;
                    }
                }
            }

            // If no form object is a checkbox, table or dropdown object, for example when the set
            // is empty, nothing is executed. Otherwise the command's CommandText is replaced and
            // it runs on whatever connection the caller attached.
            if (!String.IsNullOrEmpty(commandText.ToString()))
            {
                command.CommandText = commandText.ToString();
                command.ExecuteNonQuery();
            }
        }
    }
}
