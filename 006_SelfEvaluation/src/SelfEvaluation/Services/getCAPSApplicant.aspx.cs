/*
 * Looks up one CAPS applicant by the applicantid query-string value and writes that applicant to
 * the response as JSON. The first query fills in the basic details. The second query runs on the
 * same connection and joins requests with approved hmsprocessing rows and COMPLETE finalprocessing
 * rows. It takes the hospital and medical school titles from the newest such request. If either
 * query finds nothing, its fields stay null in the JSON.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Configuration;
using System.Web.UI;
using Newtonsoft.Json;

namespace SelfEvaluation.Services
{
    public partial class getCAPSApplicant : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Applicant a = new Applicant();
            string id = Request.QueryString.Get("applicantid");
            string selectstatement = "SELECT ap.*,convert(varchar,ap.dob,101) as birth "
                + "FROM Applicants ap "
                + "WHERE ap.applicantid=@applicantid";

            SqlConnection c = new SqlConnection(ConfigurationManager.AppSettings.Get("CAPSConnectionString"));
            c.Open();
            SqlCommand cmd = new SqlCommand(selectstatement, c);
            // A missing applicantid is sent as DBNull, so the command still receives the
            // parameter.
            cmd.Parameters.AddWithValue("@applicantid", (object)id ?? DBNull.Value);

            SqlDataReader reader1 = cmd.ExecuteReader();
            if (reader1.Read())
            {
                a.DOB = reader1["birth"].ToString();
                a.FirstName = reader1["FirstName"].ToString();
                a.LastName = reader1["LastName"].ToString();
                a.MiddleName = reader1["MiddleName"].ToString();
                a.ApplicantID = reader1["ApplicantID"].ToString();
                a.PHSID = reader1["PHSID"].ToString();
                a.EmailAddress = reader1["EmailAddress"].ToString();
            }
            // The first reader must close before the second command runs. Both commands share
            // connection c, and a connection allows only one open reader unless multiple active
            // result sets are enabled.
            reader1.Close();

            // yeah, this could be done in the previous query, but it gets messy as the
            // join conditions don't directly relate to each other and I did this quickly
            // and dirty for testing purposes
            selectstatement = "SELECT ap.*,convert(varchar,ap.dob,101) as birth "
                + ",r.*,torrelio.* "
                + "FROM Applicants ap, Requests r, hmsprocessing torrelio, finalprocessing fp "
                + "WHERE ap.applicantid=r.applicantid "
                + "AND r.requestid=torrelio.requestid "
                + "and r.requestid=fp.requestid "
                + "and torrelio.hmsstatus='Approved' "
                + "AND fp.fpstatus='COMPLETE' "
                + "AND ap.applicantid=@applicantid "
                + "ORDER BY r.requestdate desc";
            cmd = new SqlCommand(selectstatement, c);
            cmd.Parameters.AddWithValue("@applicantid", (object)id ?? DBNull.Value);

            reader1 = cmd.ExecuteReader();
            // Only the first row is read. Because the query orders by requestdate descending, that
            // row is the most recent qualifying request.
            if (reader1.Read())
            {
                // The requested title takes precedence over the current one, and a NULL column
                // reads as an empty string via DBNull.ToString. A non-empty title type is put in
                // front with a space, so type Clinical and title Professor give Clinical
                // Professor.
                if (reader1["RequestedGALROVIATitle"].ToString().Length>0)
                {
                    if (reader1["RequestGALROVIATitleType"].ToString().Length>0)
                        a.HospitalTitle = reader1["RequestGALROVIATitleType"].ToString() + " " + reader1["RequestedGALROVIATitle"].ToString();
                    else
                        a.HospitalTitle = reader1["RequestedGALROVIATitle"].ToString();
                }
                else if (reader1["CurrentGALROVIATitle"].ToString().Length>0)
                {
                    if (reader1["CurrentGALROVIATitleType"].ToString().Length>0)
                        a.HospitalTitle = reader1["CurrentGALROVIATitleType"].ToString() + " " + reader1["CurrentGALROVIATitle"].ToString();
                    else
                        a.HospitalTitle = reader1["CurrentGALROVIATitle"].ToString();
                }

                // This is set from the same newest row, whichever hospital title branch ran.
                a.MedSchoolTitle = reader1["ApprovedTORRELIOTitle"].ToString();

            }
            reader1.Close();
            c.Close();

            Response.Write(JsonConvert.SerializeObject(a));
        }

        /// <summary>
        /// These are public fields rather than properties. Json.NET serializes public fields by
        /// default, so all nine appear in the output.
        /// </summary>
        public class Applicant
        {
            public string FirstName;
            public string MiddleName;
            public string LastName;
            public string DOB;
            public string ApplicantID;
            public string PHSID;
            public string EmailAddress;
            public string HospitalTitle;
            public string MedSchoolTitle;
        }
    }
}
