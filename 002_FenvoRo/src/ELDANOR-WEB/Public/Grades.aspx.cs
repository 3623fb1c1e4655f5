/*
 * Lists the signed-in user's registered grades. On a first GET, Page_Load checks the login and the
 * grades license. Only if the application reports that the grades table exists does it set the
 * translated label texts and bind the grade list, which it gets from the shared Grades controller,
 * to the repeater. The home and print buttons are made visible on every request, including
 * postbacks and cases where no grades were loaded.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using Telerik.Web.UI;
using Utilities.CommonTasks.Shared.Classes;
using Utilities.CommonTasks.Shared.Functions;
using UserManagement.ELDANOR_SmartElements;
using System.Linq;
using ELDANOR.Common;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    public partial class Grades : ELDANORPage
    {
        public Grades() : base(true)
        {
            this.Load += Page_Load;
        }

        #region Page_Load

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // A missing session username means the user is not signed in; the requested path
                // is kept in FromHTTP and the login page is run instead.
                if (Session["UserName"] == null)
                {
                    Session["FromHTTP"] = Request.Url.AbsolutePath;
                    Server.Transfer("/Login/Default.aspx");
                    return;
                }
                Session["FromHTTP"] = "";

                if (!Global_asax.WebSiteSettings[Convert.ToInt32(Session["WebSiteID"])].GradesLicense)
                {
                    Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
                    Response.Redirect("/ErrorMessage.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    // Returning here keeps an unlicensed request from filling any labels or the
                    // grade list.
                    return;
                }

                // When GradesTableExists is false, the labels keep their markup defaults and the
                // repeater is never bound.
                if (Global_asax.GradesTableExists)
                {
                    ChangeLanguage();
                    PopulateGrades();
                }
            }

            // These lines sit outside the first-load block, so they run on postbacks too.
            Master.FindControl("home_button").Visible = true;
            PrintButton.Visible = true;
        }
        #endregion

        #region ChangeLanguage

        /// <summary>
        /// Changes language dependent variables (Fetches data from the database)
        /// </summary>
        private void ChangeLanguage()
        {
            // Each label text is looked up by key through GetTranslationText, so the page follows
            // the language that lookup resolves; only "ECTS" is fixed.
            GradePaneHolder.ToolTip = Global_asax.GetTranslationText("click_to_expand");
            ListHeader.Text = Global_asax.GetTranslationText("grade_list");
            welcome_text.Text = Global_asax.GetTranslationText("summary_of_all_your_registered_grades_if_the_specified_grades_are_incorrect_please_contact_the_student_administration");
            module_header.Text = Global_asax.GetTranslationText("grades");
            GradeInfoHeader.Text = Global_asax.GetTranslationText("info");
            GradeCountHeader.Text = Global_asax.GetTranslationText("number_of_grades");
            LastGradeHeader.Text = Global_asax.GetTranslationText("latest_grades");
            PrintButton.ToolTip = Global_asax.GetTranslationText("print_all_grades");
            DueDateLabel.Text = Global_asax.GetTranslationText("date");
            ExamTypeLabel.Text = Global_asax.GetTranslationText("type_of_exam");
            GradeDescriptionLabel.Text = Global_asax.GetTranslationText("description");
            GradesTypeLabel.Text = Global_asax.GetTranslationText("evaluation_form");
            GradeLabel.Text = Global_asax.GetTranslationText("grades");
            CommentLabel.Text = Global_asax.GetTranslationText("comments");
            ECTSLabel.Text = "ECTS";
        }
        #endregion

        #region PopulateGrades
        private void PopulateGrades()
        {

            ELDANOR.Data.Models.UserVariables usrVars = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

            // A new connection is opened here and passed to GetGrades together with the session
            // user's name and language ID.
            List<GradeItem> gradeList = ELDANOR.Data.Controllers.Grades.GetGrades(Global_asax.userManagement.Connect2SQLServerNoErrorHandling("ELDANOR Web"), usrVars.UserName, usrVars.LanguageID);

            // The repeater renders one item per GradeItem in the list; an empty list renders no
            // items.
            repGrades.DataSource = gradeList;
            repGrades.DataBind();


        }
        #endregion
    }
}
