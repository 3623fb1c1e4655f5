/*
 * Renders simple input markup, finds posted values by field id, and turns JSON into form fields.
 * DeserializeFromJsonArray splits a JSON array into top-level object texts by counting braces, the
 * same way FormObjectHelper does, and DeserializeFromJson reads each one's fieldType to pick a
 * class in the FormObjects namespace of this assembly, then lets Json.NET fill that class directly
 * rather than going through a JSON holder and constructor.
 */
namespace SelfEvaluation.Helpers;

using Newtonsoft.Json;
using SelfEvaluation.Domain.Entities.FormObjects;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;

public class FormFieldHelper
{
    public static string TextBoxMarkup(string id, string value, int width) 
    {
        var markup = string.Empty;

        // Id and value are attribute-encoded, so quotes in a value cannot end the attribute; width
        // is an int and goes in as digits.
        markup += string.Format("<input id=\"{0}\" type=\"text\" value=\"{1}\" style=\"width: {2}px;\" />", HttpUtility.HtmlAttributeEncode(id), HttpUtility.HtmlAttributeEncode(value), width);
        
        return markup;
    }

    public static string CheckboxMarkup(string id, string label, bool isChecked, string cssClass)
    {
        var encodedId = HttpUtility.HtmlAttributeEncode(id);
        // The id and class are encoded but the label text is written as given, so it is rendered
        // as HTML; the input sits inside the label, so clicking the text toggles it.
        var markup = string.Format("<label class=\"checkbox {0}\" for=\"{1}\">{2}", HttpUtility.HtmlAttributeEncode(cssClass), encodedId, label);

        if (isChecked)
        {
            markup += string.Format("<input id=\"{0}\" type=\"checkbox\" checked=\"true\" />", encodedId);
        }
        else
        {
            markup += string.Format("<input id=\"{0}\" type=\"checkbox\" />", encodedId);
        }

        markup += "</label>";

        return markup;
    }

    public static string GetValueByFieldId(int fieldId, NameValueCollection postedValues)
    {
        for (int i = 0; i < postedValues.Keys.Count; i++)
        {
            // The first key ending in 'Field' plus the id wins: id 12 matches 'section_Field12'
            // but not 'Field120'; no match gives null.
            if (postedValues.Keys[i].EndsWith("Field" + fieldId.ToString()))
            {
                return postedValues[postedValues.Keys[i]];
            }
        }

        return null;
    }
    
    public static List<IFormField> DeserializeFromJsonArray(string value)
    {
        var formObjects = new List<IFormField>();

        var reader = new StringReader(value);
        var nextChar = 0;
        var openBracesCount = 0;
        var formObject = new StringBuilder();
        while ((nextChar = reader.Read()) >= 0)
        {
            if (nextChar == '{')
            {
                openBracesCount++;
            }

            // The append comes after the increment and before the decrement so each object's own
            // outer braces are kept; commas and brackets at depth 0 are dropped.
            if (openBracesCount > 0)
            {
                formObject.Append((char)nextChar);
            }

            if (nextChar == '}')
            {
                openBracesCount--;
            }

            if (openBracesCount == 0 && formObject.Length > 0)
            {
                formObjects.Add(DeserializeFromJson(formObject.ToString()));
                formObject.Length = 0;
            }
        }

        return formObjects;
    }

    public static IFormField DeserializeFromJson(string value)
    {
        var formObjectTypeString = ParseFormObjectTypeFromJson(value);
        var type = GetFormObjectTypeFromString(formObjectTypeString);

        var settings = new JsonSerializerSettings
        {
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
        };

        // The type named by fieldType must implement IFormField or the cast throws; the camel-case
        // resolver maps keys such as 'fieldType' onto the type's properties.
        var formObject = (IFormField)JsonConvert.DeserializeObject(value, type, settings);
        
        return formObject;
    }

    public static Type GetFormObjectTypeFromString(string value)
    {
        return Assembly.GetExecutingAssembly().GetType("SelfEvaluation.Domain.Entities.FormObjects." + value);
    }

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
                    // Only top-level property names are checked, as Skip passes over each other
                    // property's value; the name must match exactly, and the result stays empty
                    // when fieldType is absent.
                    if (reader.Value.ToString() == "fieldType")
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
