/*
 * Validates a caller's credentials and returns one person's contact data as an XML string through
 * a SOAP method. CheckUserAndPassword relies on CheckADLogin throwing a UMSException on failure,
 * then decrypts the user login with Hash and passes it to RetrieveStudent. RetrieveStudent opens
 * its own connection, runs a parameterized query for that StudieNr and writes one Student element
 * per distinct CPR. When the email must come from an alias column, it calls GetSafeticketMailAlias
 * on the same connection. Failures come back as a small error document with code 7 or 8 instead of
 * an exception.
 */
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Data.Utilities;
using System;
using System.Web.Services;
using Microsoft.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml;

namespace FenvoRo
{
    /// <summary>
    /// Summary description for Safeticket.
    /// </summary>
    [WebService(Namespace = "http://Safeticket.dallefen.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Safeticket : System.Web.Services.WebService
    {
        /// <summary>
        /// Decryption key for the user login and the credential check.
        /// </summary>
        readonly string Hash = "SAFETICKET_HASH_PLACEHOLDER";
        readonly int ModuleType = 1;

        /// <summary>
        /// The return value of CheckADLogin is ignored; only a UMSException stops the call, and its
        /// message is returned instead of XML.
        /// </summary>
        [WebMethod]
        public string CheckUserAndPassword(string WebServiceUser, string WebServicePassword, string UserLogin, string UserPassword)
        {
            string Result;

            try
            {
                //Check if WebServiceUser and WebServicePassword is correct.
                Global_asax.CheckADLogin(Hash, WebServiceUser, WebServicePassword, UserLogin, UserPassword, ModuleType);
            }
            catch (UMSException f)
            {
                return f.Message;
            }

            // Only UserLogin is decrypted here; it is matched against StudieNr below.
            UserLogin = PasswordCrypto.Decrypt(UserLogin, Hash);

            Result = RetrieveStudent(UserLogin);
            return Result;
        }

        /// <summary>
        /// Opens its own connection and closes it before returning, on error paths as well as on
        /// success.
        /// </summary>
        public string RetrieveStudent(string Username)
        {
            SqlDataReader objSQLData;
            SqlConnection LocalSQLDBConnection = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
            string LastCPR = "";
            XmlWriterSettings XMLsettings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(),
                Indent = true,
                IndentChars = "\t",
                NewLineChars = "\n"
            };

            StringBuilder XMLStringBuilder = new StringBuilder();
            XmlWriter XMLwriter = XmlWriter.Create(XMLStringBuilder, XMLsettings);
            // The declaration is written by hand and names UTF-8.
            XMLwriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
            // StudieNr is bound as a parameter. Ordering by CPR keeps all rows of one person
            // adjacent, which the CPR-change check below relies on. Email type 0 is
            // StudieNr@UserDomain, type 1 yields the marker '1' for the alias lookup, type 2 the
            // private address.
            string SQLstr
              = @"
Select DISTINCT Students.CPR, Students.Fornavne, Students.Efternavn, IsNull(Students.Adresse, '') As Adresse, IsNull(Students.PostNummer, '') As PostNummer, IsNull(Students.City, '') As City
, IsNull(Students.MobilePhone, '') As Cellphone
, ConfigurationTable.Safeticket_ID
, Safeticket.SafeticketMailAlias, Safeticket.SafeticketMailDomain

, Case
When Safeticket.EmailType = 0 Then Students.StudieNr + '@' + Students.UserDomain
When Safeticket.EmailType = 1 Then '1'
When Safeticket.EmailType = 2 Then ISNULL(Students.PrivateMail, '')
End As Email

From Students
Join ConfigurationTable On Students.TemplateNumber = ConfigurationTable.Number
Join Safeticket On ConfigurationTable.Safeticket_ID = Safeticket.ID
Where
Students.Aktivitet Is Not NULL
And Students.StudieNr = @Username
Order by Students.CPR
";

            string StoredXMLDoc;

            try
            {
                SqlCommand SQLCommand = new SqlCommand(SQLstr, LocalSQLDBConnection);
                SQLCommand.Parameters.AddWithValue("Username", Username);
                SQLCommand.CommandTimeout = Global_asax.userManagement.CommandTimeOut;
                objSQLData = SQLCommand.ExecuteReader();
            }
            catch (Exception ex)
            {
                // If execution fails, the query is logged, the connection closed and an error
                // document with code 7 returned at once, with the message HTML-encoded.
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("RetrieveStudent") + ") Webservice make Student data for Safeticket.\r\n"
                  + string.Join("\r\n", new object[] { ex }) + "\r\n" + SQLstr, System.Diagnostics.EventLogEntryType.Error);
                LocalSQLDBConnection.Close();
                return "<RetrieveStudentsResult>\r\n<ErrorCode>7</ErrorCode>\r\n<ErrorMessage>" + System.Web.HttpUtility.HtmlEncode(ex.Message) + "</ErrorMessage>\r\n</RetrieveStudentsResult>";
            }


            //Write XML start tag.
            XMLwriter.WriteStartElement("xml");

            try
            {
                // True once a Student element is open, so the next person first closes it.
                bool ActExsist = false;
                while (objSQLData.Read())
                {
                    // Only the first row per CPR is written; extra rows for the same person, such
                    // as several Safeticket settings, are skipped. Rows for CPR X, X, Y give two
                    // Student elements.
                    if (objSQLData["CPR"].ToString() != LastCPR)
                    {
                        if (ActExsist)
                        { XMLwriter.WriteEndElement(); }
                        XMLwriter.WriteStartElement("Student");
                        XMLwriter.WriteElementString("Fornavn", Convert.ToString(objSQLData["Fornavne"]));
                        XMLwriter.WriteElementString("Efternavn", Convert.ToString(objSQLData["Efternavn"]));
                        XMLwriter.WriteElementString("Adresse", Convert.ToString(objSQLData["Adresse"]));
                        XMLwriter.WriteElementString("Postnummer", Convert.ToString(objSQLData["Postnummer"]));
                        XMLwriter.WriteElementString("By", Convert.ToString(objSQLData["City"]));
                        XMLwriter.WriteElementString("Telefon", Convert.ToString(objSQLData["Cellphone"]));


                        //Email is 0 is = case sensitive username@domain.
                        //Email is 1 is fetched from another column and appended to the registered domain.
                        //Email is 2 is private email.
                        if (objSQLData["Email"].ToString() == "1")
                        {
                            // Type 1: the alias value is looked up by CPR in the column named by
                            // SafeticketMailAlias, with SafeticketMailDomain appended.
                            XMLwriter.WriteElementString("Email", GetSafeticketMailAlias(Convert.ToString(objSQLData["CPR"]), Convert.ToString(objSQLData["SafeticketMailAlias"]), ref LocalSQLDBConnection) + objSQLData["SafeticketMailDomain"].ToString());
                        }
                        else
                        {
                            XMLwriter.WriteElementString("Email", Convert.ToString(objSQLData["Email"]));
                        }

                        ActExsist = true;
                        LastCPR = Convert.ToString(objSQLData["CPR"]);
                    }
                }
                // Closes the innermost open element; Close then ends any element still open, so
                // the document is complete whether zero or many students were written.
                XMLwriter.WriteEndElement();
                XMLwriter.Close();
                StoredXMLDoc = XMLStringBuilder.ToString();
            }
            catch (Exception ex)
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("RetrieveStudent") + ") Webservice make Student data for Safeticket.\r\n"
                  + string.Join("\r\n", new object[] { ex }) + "\r\n" + SQLstr, System.Diagnostics.EventLogEntryType.Error);
                // A failure while reading or writing replaces the output with an error document
                // with code 8; the reader and connection are still closed below.
                StoredXMLDoc = "<RetrieveStudentsResult>\r\n<ErrorCode>8</ErrorCode>\r\n<ErrorMessage>" + System.Web.HttpUtility.HtmlEncode(ex.Message) + "</ErrorMessage>\r\n</RetrieveStudentsResult>";
            }

            //Close database related objects.
            objSQLData.Close();
            LocalSQLDBConnection.Close();

            //Return the XML.
            return StoredXMLDoc;
        }

        /// <summary>
        /// Returns the first non-empty value, in sort order, of the students-table column named by
        /// SafeticketMailAlias for the given CPR, or an empty string when there is none. The name
        /// is wrapped in brackets with each ']' doubled, so 'a]b' becomes '[a]]b]' and stays one
        /// identifier.
        /// </summary>
        public string GetSafeticketMailAlias(string CPR, string SafeticketMailAlias, ref SqlConnection LocalSQLDBConnection)
        {
            SqlDataReader objSQLData;
            string Result = "";
            string SafeticketMailAliasCleaned = "[" + SafeticketMailAlias.Replace("]", "]]") + "]";

            string SQLstr
              = $@"
SELECT {SafeticketMailAliasCleaned}
From Students
Where
({SafeticketMailAliasCleaned} Is Not Null)
And ({SafeticketMailAliasCleaned} <> '')
And (cpr = @CPR)
Order by {SafeticketMailAliasCleaned}"; 
            SqlCommand SQLCommand = new SqlCommand(SQLstr, LocalSQLDBConnection);
            SQLCommand.Parameters.AddWithValue("CPR", CPR);
            objSQLData = SQLCommand.ExecuteReader();

            if (objSQLData.HasRows)
            {
                objSQLData.Read();
                // The column is read by its unbracketed name, which is the name the result column
                // carries.
                Result = Convert.ToString(objSQLData[SafeticketMailAlias]);
            }


            objSQLData.Close();

            return Result;
        }
    }
}
