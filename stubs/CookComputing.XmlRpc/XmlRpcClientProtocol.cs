// Stands in for XML-RPC.NET (CookComputing.XmlRpc): a small XML-RPC client over HTTP. Invoke posts a
// <methodCall> to Url and reads the <methodResponse>; a <fault> becomes an XmlRpcFaultException.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace CookComputing.XmlRpc
{
    /// <summary>
    /// Invoke builds the call with ToValue, posts it as UTF-8 and reads the reply with ReadResponse
    /// and FromValue. In ToValue, string is matched before IEnumerable and IDictionary before
    /// IEnumerable, so text stays a string and dictionaries become structs rather than arrays.
    /// Replies come back as int, long, bool, double, DateTime, byte[], object[] or XmlRpcStruct. A
    /// value with no type element is read as its text. A fault whose struct lacks faultCode gives
    /// code 0.
    /// </summary>
    public class XmlRpcStruct : Hashtable
    {
    }

    public class XmlRpcException : Exception
    {
        public XmlRpcException(string message) : base(message) { }
    }

    public class XmlRpcFaultException : XmlRpcException
    {
        public XmlRpcFaultException(int faultCode, string faultString)
            : base("Server returned a fault exception: [" + faultCode + "] " + faultString)
        {
            FaultCode = faultCode;
            FaultString = faultString;
        }

        public int FaultCode { get; }
        public string FaultString { get; }
    }

    public class XmlRpcClientProtocol
    {
        public string Url { get; set; }
        public int Timeout { get; set; } = 100000;

        public object Invoke(string methodName, params object[] parameters)
        {
            var call = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement("methodCall",
                    new XElement("methodName", methodName),
                    new XElement("params", (parameters ?? new object[0]).Select(p => new XElement("param", ToValue(p))))));
            var body = Encoding.UTF8.GetBytes(call.Declaration + call.ToString(SaveOptions.DisableFormatting));

            var request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.Timeout = Timeout;
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);

            XDocument response;
            using (var webResponse = (HttpWebResponse)request.GetResponse())
            using (var stream = webResponse.GetResponseStream())
                response = XDocument.Load(stream);
            return ReadResponse(response);
        }

        private static object ReadResponse(XDocument response)
        {
            var root = response.Root;
            if (root == null || root.Name != "methodResponse")
                throw new XmlRpcException("Response is not an XML-RPC methodResponse.");
            var fault = root.Element("fault");
            if (fault != null)
            {
                var faultStruct = FromValue(fault.Element("value")) as XmlRpcStruct;
                throw new XmlRpcFaultException(Convert.ToInt32(faultStruct?["faultCode"] ?? 0, CultureInfo.InvariantCulture), Convert.ToString(faultStruct?["faultString"], CultureInfo.InvariantCulture));
            }
            var value = root.Element("params")?.Element("param")?.Element("value");
            return value == null ? null : FromValue(value);
        }

        private static XElement ToValue(object value)
        {
            XElement typed;
            switch (value)
            {
                case null: typed = new XElement("nil"); break;
                case string s: typed = new XElement("string", s); break;
                case bool b: typed = new XElement("boolean", b ? "1" : "0"); break;
                case int _:
                case short _:
                case byte _: typed = new XElement("int", Convert.ToString(value, CultureInfo.InvariantCulture)); break;
                case double _:
                case float _:
                case decimal _: typed = new XElement("double", Convert.ToString(value, CultureInfo.InvariantCulture)); break;
                case DateTime d: typed = new XElement("dateTime.iso8601", d.ToString("yyyyMMdd'T'HH':'mm':'ss", CultureInfo.InvariantCulture)); break;
                case byte[] bytes: typed = new XElement("base64", Convert.ToBase64String(bytes)); break;
                case IDictionary dictionary:
                    typed = new XElement("struct", dictionary.Keys.Cast<object>().Select(k =>
                        new XElement("member", new XElement("name", Convert.ToString(k, CultureInfo.InvariantCulture)), ToValue(dictionary[k]))));
                    break;
                case IEnumerable items:
                    typed = new XElement("array", new XElement("data", items.Cast<object>().Select(ToValue)));
                    break;
                default: throw new XmlRpcException("Type " + value.GetType().Name + " cannot be sent as an XML-RPC value.");
            }
            return new XElement("value", typed);
        }

        private static object FromValue(XElement value)
        {
            var typed = value.Elements().FirstOrDefault();
            if (typed == null)
                return value.Value;
            var text = typed.Value;
            switch (typed.Name.LocalName)
            {
                case "string": return text;
                case "i4":
                case "int": return int.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "i8": return long.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "boolean": return text.Trim() == "1";
                case "double": return double.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "dateTime.iso8601":
                    return DateTime.ParseExact(text.Trim(), new[] { "yyyyMMdd'T'HH':'mm':'ss", "yyyy-MM-dd'T'HH':'mm':'ss", "yyyyMMdd'T'HH':'mm':'ssK", "yyyy-MM-dd'T'HH':'mm':'ssK" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
                case "base64": return Convert.FromBase64String(text.Trim());
                case "nil": return null;
                case "array": return typed.Element("data")?.Elements("value").Select(FromValue).ToArray() ?? new object[0];
                case "struct":
                    var result = new XmlRpcStruct();
                    foreach (var member in typed.Elements("member"))
                        result[member.Element("name")?.Value ?? ""] = FromValue(member.Element("value"));
                    return result;
                default: throw new XmlRpcException("Unknown XML-RPC type " + typed.Name.LocalName + ".");
            }
        }
    }
}
