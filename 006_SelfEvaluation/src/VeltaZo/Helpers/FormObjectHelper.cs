/*
 * Converts form objects to and from JSON and builds CSS classes for labels. A JSON array is split
 * into its top-level objects by a character scan. For each piece, the objectType property is read
 * and resolved to a class in the SelfEvaluation.Domain.Entities.FormObjects namespace. That
 * class's constructor, which takes a JsonFormObject, then builds the concrete IFormObject from the
 * piece's generic deserialized form.
 */
namespace SelfEvaluation.Helpers;

using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

public class FormObjectHelper
{
    /// <summary>
    /// Starts from the base class and appends one modifier for each flag that is set, so Bold plus
    /// Underline gives "field-label field-label-bold field-label-underline".
    /// </summary>
    public static string LabelCssClass(FormObjectLabelFormatting formatting)
    {
        var cssClass = "field-label";
        
        if (formatting.Bold)
        {
            cssClass += " field-label-bold";
        }
        if (formatting.Italics)
        {
            cssClass += " field-label-italics";
        }
        if (formatting.Underline)
        {
            cssClass += " field-label-underline";
        }

        return cssClass;
    }

    public static string SerializeToJson<T>(T formObject)
    {
        return JsonHelper.Serialize(formObject);
    }

    /// <summary>
    /// Characters outside any object, such as the array brackets and commas, are never copied into
    /// a piece.
    /// </summary>
    public static List<IFormObject> DeserializeFromJsonArray(string value)
    {
        var formObjects = new List<IFormObject>();
        var reader = new StringReader(value);
        var nextChar = 0;
        var openBracesCount = 0;
        var inString = false;
        var escaped = false;
        var formObject = new StringBuilder();
        while ((nextChar = reader.Read()) >= 0)
        {
            if (nextChar == '"' && !escaped)
            {
                inString = !inString;
            }
            // A backslash inside a string marks only the next character as escaped, so \" does not
            // toggle inString and \\ escapes just itself.
            escaped = inString && !escaped && nextChar == '\\';

            if (nextChar == '{' && !inString)
            {
                openBracesCount++;
            }

            if (openBracesCount > 0)
            {
                formObject.Append((char)nextChar);
            }

            if (nextChar == '}' && !inString)
            {
                openBracesCount--;
            }

            // This check runs after the closing brace lowers the count, so a whole top-level
            // object is emitted as soon as its last brace is read, and the buffer is then cleared
            // for the next object.
            if (openBracesCount == 0 && formObject.Length > 0)
            {
                formObjects.Add(DeserializeFromJson(formObject.ToString()));
                formObject.Length = 0;
            }
        }

        return formObjects;
    }

    public static IFormObject DeserializeFromJson(string value)
    {
        var jsonFormObject = JsonHelper.Deserialize<JsonFormObject>(value);
        var formObjectTypeString = ParseFormObjectTypeFromJson(value);
        var type = GetFormObjectTypeFromString(formObjectTypeString);
        var constructor = type.GetConstructor(new Type[] { typeof(JsonFormObject) });
        var formObject = (IFormObject)constructor.Invoke(new object[] { jsonFormObject });

        return formObject;
    }

    public static Type GetFormObjectTypeFromString(string value)
    {
        return Assembly.GetExecutingAssembly().GetType("SelfEvaluation.Domain.Entities.FormObjects." + value);
    }

    /// <summary>
    /// Skip() jumps over the value of every other property, so only a top-level objectType is
    /// found; when it is absent, the empty string is returned.
    /// </summary>
    private static string ParseFormObjectTypeFromJson(string value)
    {
        var jsonReader = new StringReader(value);
        var formObjectTypeString = string.Empty;

        using (var reader = new Newtonsoft.Json.JsonTextReader(jsonReader))
        {
            while (reader.Read())
            {
                if (reader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    if (reader.Value.ToString() == "objectType")
                    {
                        reader.Read();
                        formObjectTypeString = reader.Value.ToString();
                        break;
                    }
                    else
                    {
                        reader.Skip();
                    }
                }
            }
        }

        return formObjectTypeString;
    }
}
