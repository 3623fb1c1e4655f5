/*
 * Renders the signed-in user's grades as a print-ready HTML table. A request with no session
 * username is redirected to the site root. When the grades table exists, GenerateHTML fetches the
 * grades through the shared Grades controller and writes the table into the PrintPage element. A
 * startup script then prints the page and closes the window, unless the PreView query value is 1.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using Utilities.CommonTasks.Shared.Functions;
using UserManagement.ELDANOR_SmartElements;
using ELDANOR.Common;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class PrintGrades : ELDANORPage
    {
        public PrintGrades() : base(true)
        {
            this.Load += Page_Load;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A null or empty session username both count as signed out.
            if (Session["Username"] == null || Session["Username"].ToString() == "")
            {
                Response.Redirect("/Default.aspx", false);
                this.Context.ApplicationInstance.CompleteRequest();
                return;
            } //no access to page when logged off

            ChangeLanguage();

            if (Global_asax.GradesTableExists)
            {
                GenerateHTML();
                //Print all pages
                string strScript = "<script language=\"JavaScript\">";
                if (Convert.ToDouble(Request.QueryString["PreView"]) != 1)
                    strScript += " window.print(); window.setTimeout('window.close();', 3500);";
                strScript += " </script>";
                // The script is registered under the type Page and the key "Print", and the client
                // runs it once the page has loaded.
                Page.ClientScript.RegisterStartupScript(typeof(Page), "Print", strScript);
            }
        }

        private void ChangeLanguage()
        {

        }

        private void GenerateHTML()
        {
            StringBuilder sb = new StringBuilder();
            var usrVars = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            // The using block disposes the connection once the grades have been read and the rows
            // built.
            using (SqlConnection conn = Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"))
            {
                List<GradeItem> gradeList = ELDANOR.Data.Controllers.Grades.GetGrades(conn, usrVars.UserName, usrVars.LanguageID);

                // Create table with header
                sb.AppendLine(
                    "\n<table style='width:100%; border:1px solid black; border-collapse:collapse; margin-bottom:15px; padding:20px;'>\n\n" +

                    "<tr>\n" +
                    "<td colspan='9'>\n" + Global_asax.GetTranslationText("grades_for") + " " + HttpUtility.HtmlEncode(usrVars.FullNameDisplay) + "\n</td>\n" +
                    "</tr>\n\n" +

                    "<tr>\n" +
                    "<td>" + Global_asax.GetTranslationText("date") + "</td>\n" +
                    "<td>" + Global_asax.GetTranslationText("education") + "</td>\n" +
                    "<td>" + Global_asax.GetTranslationText("courseactivity") + "</td>\n" +
                    "<td>" + Global_asax.GetTranslationText("level") + "</td>\n" +
                    "<td>" + Global_asax.GetTranslationText("grades") + "</td>\n" +
                    "<td>" + Global_asax.GetTranslationText("type_of_exam") + "</td>\n" +
                    "<td>" + Global_asax.GetTranslationText("type_of_exam") + "</td>\n" +
                    "<td>" + Global_asax.GetTranslationText("comments") + "</td>\n" +
                    "<td>ECTS</td>\n" +
                    "</tr>\n");

                // Create content
                string dateFormat;
                // Danish users get day-month-year with dashes; English and every other language
                // get the year-first format.
                switch (usrVars.LanguageID)
                {
                    case LanguageTypes.Danish:
                    {
                        dateFormat = "dd-MM-yyyy";
                        break;
                    }
                    case LanguageTypes.English:
                    {
                        dateFormat = "yyyy-MM-dd";
                        break;
                    }
                    default:
                        dateFormat = "yyyy-MM-dd";
                        break;
                }
                foreach (GradeItem grade in gradeList)
                {
                    // Each grade becomes one row. Every text value is HTML-encoded so its
                    // characters cannot break the table markup, and the due date uses the format
                    // chosen above.
                    sb.AppendLine("\n" +
                        "<tr>\n" +
                        "<td>" + grade.DueDate.ToString(dateFormat) + "</td>\n" +
                        "<td>" + HttpUtility.HtmlEncode(grade.EducationDescription) + "</td>\n" +
                        "<td>" + HttpUtility.HtmlEncode(grade.CourseDescription) + "</td>\n" +
                        "<td>" + HttpUtility.HtmlEncode(grade.CourseLevel) + "</td>\n" +
                        "<td>" + HttpUtility.HtmlEncode(grade.GradeValue) + "</td>\n" +
                        "<td>" + HttpUtility.HtmlEncode(grade.EvaluationFormDescription) + "</td>\n" +
                        "<td>" + HttpUtility.HtmlEncode(grade.EvaluationFormShortDescription) + "</td>\n" +
                        "<td>" + HttpUtility.HtmlEncode(grade.Comment) + "</td>\n" +
                        "<td>" + HttpUtility.HtmlEncode(grade.ECTS) + "</td>\n" +
                        "</tr>\n");
                }
            }

            // The table is closed after the using block, so an empty grade list still yields a
            // complete table with only its two header rows.
            sb.AppendLine("</table>");

            // InnerHtml is set to the built string, so the markup is sent as written rather than
            // encoded again.
            PrintPage.InnerHtml = sb.ToString();
        }
    }
}
