/*
 * Searches the CAPS Applicants table by name prefixes taken from the query string and writes the
 * matches to the response as a JSON array. The SQL text is built from optional first-name and
 * last-name clauses. A parameter is added only for each clause actually used, so the placeholders
 * and parameters always match. Rows are read into Applicant objects, ordered by last, first and
 * middle name.
 */
using System;
using System.Collections;
using Microsoft.Data.SqlClient;
using System.Configuration;
using System.Web.UI;
using Newtonsoft.Json;

namespace SelfEvaluation.Services
{
    public partial class SearchCAPS : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ArrayList results = new ArrayList();
            string first = Request.QueryString.Get("first");
            string last = Request.QueryString.Get("last");

            // Style 101 in CONVERT turns the date of birth into mm/dd/yyyy text in the birth
            // column.
            string selectstatement = "SELECT ap.*,convert(varchar,ap.dob,101) as birth "
                + "FROM Applicants ap "
                + "WHERE ";
            // This holds the joining keyword once the first-name clause exists, so a last-name
            // clause gets an AND prefix only when both names are given.
            string and = "";
            if (first.Length>0)
            {
                // A prefix match: first=Jo matches any FirstName or FirstName_other that starts
                // with Jo, such as Joan or Jonas.
                selectstatement += "(FirstName like @first + '%' OR FirstName_other like @first + '%')";
                and = "AND";
            }
            if (last.Length>0)
            {
                selectstatement += and + " (LastName like @last + '%' OR LastName_other like @last + '%')";
            }
            selectstatement += " ORDER BY LastName, FirstName, MiddleName ";

            SqlConnection c = new SqlConnection(ConfigurationManager.AppSettings.Get("CAPSConnectionString"));
            c.Open();
            SqlCommand cmd = new SqlCommand(selectstatement, c);
            if (first.Length>0)
                cmd.Parameters.AddWithValue("@first", first);
            if (last.Length>0)
                cmd.Parameters.AddWithValue("@last", last);

            SqlDataReader reader1 = cmd.ExecuteReader();
            while (reader1.Read())
            {
                Applicant a = new Applicant();
                a.DOB = reader1["birth"].ToString();
                a.FirstName = reader1["FirstName"].ToString();
                a.LastName = reader1["LastName"].ToString();
                a.MiddleName = reader1["MiddleName"].ToString();
                a.ApplicantID = reader1["ApplicantID"].ToString();
                results.Add(a);
            }
            reader1.Close();
            c.Close();
            Response.Write(JsonConvert.SerializeObject(results));
        }

        public class Applicant
        {
            public string FirstName;
            public string MiddleName;
            public string LastName;
            public string DOB;
            public string ApplicantID;
        }
    }
}
