/*
 * Exposes the consent module over ASP.NET Web API. Most actions first call ConsentEnsureAccess
 * with the access levels they allow and return Unauthorized when it fails. Otherwise they hand the
 * work to static ConsentGenerator methods and wrap the result in Ok. POST actions read the raw
 * request body as a string and deserialize it with System.Text.Json into QuestionListModel or
 * ConsentSettings. Student-list queries are narrowed to the caller's username when the caller is a
 * Teacher.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Threading.Tasks;
using Dallefen.ConsentGenerator;
using static Dallefen.ConsentGenerator.ConsentModel;
using ConsentModel;
using System.Text.Json.Nodes;
using System.Text.Json;
using System.Text;
using ELDANOR.Data.Models;
using System.Data.SqlClient;
using static System.Net.Mime.MediaTypeNames;
using ELDANOR.Data.Controllers;
using System.Web.Http.Results;
using FenvoRo;
using System.Security.Policy;
using System.Web;
using System.Diagnostics;

namespace Controllers.Consent
{
    public class ConsentController : ApiController
    {
        [HttpGet]
        public IHttpActionResult GetTemplates()
        {
            
                if (!this.ConsentEnsureAccess(AccessLevel.Teacher, AccessLevel.Admin, AccessLevel.ViewAll))
                    return Unauthorized();
            

            return Ok(ConsentGenerator.GetTemplates());
        }

        public IHttpActionResult GetStudentsList(string studentName, int languageId)
        {

            if (!this.ConsentEnsureAccess(AccessLevel.Teacher, AccessLevel.Admin, AccessLevel.ViewAll))
                return Unauthorized();

            // Teachers get the list narrowed by their own username; every other permitted level
            // passes an empty string in that argument.
            if (this.ConsentGetAccessLevel() == AccessLevel.Teacher)
                return Ok(ConsentGenerator.GetStudentsList(studentName, languageId, this.GetUsername()));
            else
                return Ok(ConsentGenerator.GetStudentsList(studentName, languageId ,""));
            
        }

        [HttpGet]
        public IHttpActionResult GetStudentsListFile(string studentName, int languageId)
        {
            
                if (!this.ConsentEnsureAccess(AccessLevel.Teacher, AccessLevel.Admin, AccessLevel.ViewAll))
                    return Unauthorized();
            
            
            StringBuilder csvFile;
            if (this.ConsentGetAccessLevel() == AccessLevel.Teacher)
                csvFile = ConsentGenerator.CreateCSVFile(studentName, languageId, this.GetUsername());
            else
                csvFile = ConsentGenerator.CreateCSVFile(studentName, languageId, "");  

            // The CSV is written straight into the underlying ASP.NET response instead of being
            // returned as action content, and Clear comes first so no buffered output precedes it.
            System.Web.HttpContext.Current.Response.Clear();
            System.Web.HttpContext.Current.Response.Write(csvFile.ToString());
            System.Web.HttpContext.Current.Response.StatusCode = 200;
            System.Web.HttpContext.Current.Response.BufferOutput = true;
            System.Web.HttpContext.Current.Response.ContentType = "text/csv";
            System.Web.HttpContext.Current.Response.ContentEncoding = Encoding.UTF8;
            // Marks the body as a download named ConsentStudentsList.csv.
            System.Web.HttpContext.Current.Response.Headers.Add("Content-Disposition", "attachment; filename='ConsentStudentsList.csv'");
            
            // This Ok carries no content; the CSV exists only in what was written to the response
            // above.
            return Ok();

            
        }


        [HttpGet]
        public IHttpActionResult GetTemplateQuestions(int id)
        {
            
                if (!this.ConsentEnsureAccess(AccessLevel.Teacher, AccessLevel.Admin, AccessLevel.ViewAll))
                    return Unauthorized();
            

            return Ok(ConsentGenerator.GetTemplateQuestions(id));
        }



        [HttpGet]
        public IHttpActionResult GetMasterQuestions()
        {
            
                // default(AccessLevel) is the enum's zero value, and the same check guards
                // LinkQuestionWithTemplate and SaveSettings.
                if (!this.ConsentEnsureAccess(default(AccessLevel)))
                    return Unauthorized();
            

            return Ok(ConsentGenerator.GetMasterQuestions());
        }


        [HttpPost]
        public IHttpActionResult LinkQuestionWithTemplate()
        {
            
                if (!this.ConsentEnsureAccess(default(AccessLevel)))
                    return Unauthorized();
            

            // The body is read synchronously through .Result and must be JSON matching
            // QuestionListModel; the id the generator returns is sent back.
            QuestionListModel qs = JsonSerializer.Deserialize<QuestionListModel>(Request.Content.ReadAsStringAsync().Result);
            int _templateId = ConsentGenerator.LinkQuestionWithTemplate(qs, this.GetUsername());
            return Ok(_templateId);
        }
        
        [HttpGet]
        public IHttpActionResult GetLanguages()
        {
            // GetLanguages receives the caller's username, and only the first table of its data
            // set is returned.
            var lang = this.GetUsername();
            return Ok(ConsentGenerator.GetLanguages(lang).Tables[0]);
        }


        [HttpGet]
        public IHttpActionResult GetStudentQuestions()
        {
            // The username is read before the Student check, and questions are looked up by it
            // alone.
            string username = this.GetUsername();

            
                if (!this.ConsentEnsureAccess(AccessLevel.Student))
                    return Unauthorized();
            

            return Ok(ConsentGenerator.GetStudentQuestions(username));
        }


        [HttpPost]
        public async Task<IHttpActionResult> SaveStudentQuestions()
        {

            string UserName = this.GetUsername();
            // password holds the value of GetUsernameDomain and is passed to SendAnswersByMail
            // along with the username.
            string password = this.GetUsernameDomain();

            
                if (!this.ConsentEnsureAccess(AccessLevel.Student))
                    return Unauthorized();
            

            string bodyStr = Request.Content.ReadAsStringAsync().Result;
            QuestionListModel questionList = JsonSerializer.Deserialize<QuestionListModel>(bodyStr);
            // Each ?. link lets strPath be null when there is no current HTTP context, request or
            // URL, and a null is passed on as is.
            string strPath = System.Web.HttpContext.Current?.Request?.Url?.AbsolutePath;
            
            // Mail is sent before saving; a mail failure is only logged to the event log as an
            // error, so the answers are still saved and Ok still returned.
            try
            {
                await ConsentGenerator.SendAnswersByMail(strPath, UserName, password, questionList);
            }
            catch (Exception e)
            {
                Global_asax.objEventLog.WriteEntry("Error sending mail from consent module\r\n" + string.Join("\r\n", new Object[] { e }), System.Diagnostics.EventLogEntryType.Error);
                
            }
            return Ok(ConsentGenerator.SaveStudentQuestions(UserName, questionList));
        }


        [HttpGet]
        public IHttpActionResult GetSettings()
        {
            // Returns only the first table of the settings data set.
            return Ok(ConsentGenerator.GetSettings().Tables[0]);
        }

        [HttpGet]
        public IHttpActionResult GetUserInfo()
        {
            // Returns the caller's resolved access level as the response body.
            return Ok(this.ConsentGetAccessLevel());
        }
        
        [HttpPost]
        public IHttpActionResult SaveSettings()
        {
            
                if (!this.ConsentEnsureAccess(default(AccessLevel)))
                    return Unauthorized();
            
            // No serializer options are passed, so JSON property names must match the
            // ConsentSettings property names exactly, including case.
            ConsentSettings _settings = JsonSerializer.Deserialize<ConsentSettings>(Request.Content.ReadAsStringAsync().Result);
            return Ok(ConsentGenerator.SaveSettings(_settings));
        }

    }
}
