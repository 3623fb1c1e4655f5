/*
 * Answers autocomplete requests with people, courses, groups, departments and managers that match
 * a typed prefix, for employee sessions only. SearchAll takes the caller's UserVariables from the
 * session and passes it to SearchAllLocal. SearchAllLocal reads the context key to decide which
 * kinds to search and starts those searches in parallel. It then turns every hit into an
 * autocomplete item whose value is a pipe-separated string. SearchAllDataTable calls
 * SearchAllLocal without the "nothing found" placeholder, splits each item's value and fills a
 * DataSet with login, display name and a one-letter type code.
 */
using AjaxControlToolkit;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Services;
using ELDANOR.Data.Models;
using FenvoRo.Searches;

namespace FenvoRo
{
    /// <summary>
    /// Summary description for Search
    /// </summary>
    [WebService(Namespace = "http://www.dallefen.example/webservices/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public partial class Search : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true)]
        public string[] SearchAll(string prefixText, string contextKey)
        { 
            // The session entry must already hold a UserVariables object; SearchAllLocal reads
            // UserType from it straight away.
            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];
            // Non-precise search, and an empty result becomes a single placeholder item rather
            // than an empty array.
            return SearchAllLocal(UserVariablesObject, prefixText, contextKey, returnNothingFound: true, precise : false);
        }

        /// <summary>
        /// Holds the text/value pair of one autocomplete item, so SearchAllDataTable can read an
        /// item back into its display text (First) and its pipe-separated value (Second).
        /// </summary>
        public class SearchAllObject
        {
            public string? First { get; set; }
            public string? Second { get; set; }
        }
        /// <summary>
        /// Returns at most 300 items in total. Each source query is also asked for at most 300
        /// hits, so several sources together can exceed that before the final Take. Returns null
        /// when search is disabled, when the user is not an employee, or when a piped context key
        /// has fewer than three parts.
        /// </summary>
        public string[] SearchAllLocal(UserVariables UserVariablesObject, string prefixText, string contextKey, bool returnNothingFound, bool precise)
        { 
            // The user type is compared case-insensitively, so "Employee" passes. Any other type,
            // or a null type, gets null rather than an empty array.
            if (!Global_asax.SearchAutoComplete || UserVariablesObject.UserType == null || UserVariablesObject.UserType.ToLower() != "employee")
                return null;

            List<string> ListOfItems = new List<string>();
            string ContextType;
            bool IncludeAccountName = false; 

            // These flags come only from the page part of a piped context key and are passed into
            // the employee, student and activity searches. DisregardAccessGroups stays false on
            // every path here.
            bool COP = false, DisableEnable = false, Absence = false, DisregardAccessGroups = false;
            // A piped key has the form type|page|id. For example, "student|~/cop/default.aspx|5"
            // gives ContextType "student" and sets COP. A key without a pipe is used whole as the
            // type.
            if (contextKey.Contains("|"))
            {
                string PageID, PageContext;
                try
                {
                    // With fewer than three parts, Splitted[2] throws IndexOutOfRangeException,
                    // which is caught below and turned into a null result.
                    var Splitted = contextKey.Split(new char[] { '|' }); 
                    ContextType = Splitted[0]; 
                    PageContext = Splitted[1]; 
                    PageID = Splitted[2];
                }
                catch (Exception)
                {
                    return null;
                }

                // The page is matched case-insensitively. Pages not listed leave all three flags
                // false.
                switch (PageContext.ToLower())
                {
                    case "~/absence_protocol/protocol.aspx":
                        Absence = true;
                        break;
                    case "~/cop/default.aspx":
                        COP = true;
                        break;
                    case "~/enabledisable/default.aspx":
                        DisableEnable = true;
                        break;
                }
            }
            else
            {
                ContextType = contextKey;
            }

            IEnumerable<Student> Students = null;
            IEnumerable<Employee> Employees = null;
            IEnumerable<ActivityType> Activities = null;
            IEnumerable<Searches.GuestUser> GuestUsers = null;
            IEnumerable<MultipleUser> MultipleUsers = null;
            IEnumerable<ActivityType> MultipleUsersGroups = null;
            IEnumerable<SickEmployeeDepartment> SickEmployeeDepartments = null;
            IEnumerable<SickEmployeeBoss> SickEmployeeBosses = null;

            // Each task writes its own captured local. The locals are read only after WhenAll has
            // completed, so every search that was started has finished before results are
            // assembled.
            var Tasks = new List<Task>();

            // "all" starts every search below. Each other type starts only its own searches.
            if (ContextType == "all" || ContextType == "teacher" || ContextType == "employee")
            {
                Tasks.Add(Task.Run(async () => Employees = await Global_asax.Search.GetEmployees(UserVariablesObject, prefixText, DisregardAccessGroups, COP, DisableEnable, 300, precise)));
            }

            if (ContextType == "all" || ContextType == "student")
            {
                Tasks.Add(Task.Run(async () => Students = await Global_asax.Search.GetStudents(UserVariablesObject, prefixText, DisregardAccessGroups, COP, DisableEnable, 300, precise)));
            }

            if (ContextType == "all" || ContextType == "course")
            {
                Tasks.Add(Task.Run(async () =>
                {
                    // On the absence protocol page, courses come from the timetable search instead
                    // of the user-scoped activity search.
                    if (Absence == false)
                    {
                        Activities = await Global_asax.Search.GetActivities(UserVariablesObject, prefixText, false, precise);
                    }
                    else
                    {
                        Activities = await Global_asax.Search.GetTimetableTimetableActivities(prefixText, precise);
                    }
                }));
                // "course" also searches multiple-user groups. Their hits are emitted with the
                // same "course" value format as activities.
                Tasks.Add(Task.Run(async () => MultipleUsersGroups = await Global_asax.Search.GetMultipleUsersGroups(UserVariablesObject, prefixText, AddPopupWindow: false, precise)));
            }

            if (ContextType == "all" || ContextType == "guest")
            {
                Tasks.Add(Task.Run(async () => GuestUsers = await Global_asax.Search.GetGuestUsers(UserVariablesObject, prefixText, false, precise)));
            }

            bool IncludeMultipleUsersActivities = false;
            if (ContextType == "all" || ContextType == "mass")
            {
                Tasks.Add(Task.Run(async () => MultipleUsers = await Global_asax.Search.GetMultipleUsers(UserVariablesObject, prefixText, false, precise)));
                Tasks.Add(Task.Run(async () => MultipleUsersGroups = await Global_asax.Search.GetMultipleUsersGroups(UserVariablesObject, prefixText, false, precise)));

                // Records that "mass" has already queued the groups search, so the "massgroups"
                // block does not queue it again for "all".
                IncludeMultipleUsersActivities = true;
            }
            if (ContextType == "all" || ContextType == "massgroups")
            {
                if (IncludeMultipleUsersActivities == false)
                    Tasks.Add(Task.Run(async () => MultipleUsersGroups = await Global_asax.Search.GetMultipleUsersGroups(UserVariablesObject, prefixText, false, precise)));
            }

            if (ContextType == "all" || ContextType == "man_depart")
            {
                Tasks.Add(Task.Run(async () => SickEmployeeDepartments = await Global_asax.Search.GetSickEmployeeDepartments(prefixText, precise)));
            }
            if (ContextType == "all" || ContextType == "boss")
            {
                Tasks.Add(Task.Run(async () => SickEmployeeBosses = await Global_asax.Search.GetSickEmployeeBosses(prefixText, precise)));
            }

            // Blocks the request thread until every started search completes. If any search
            // throws, GetResult rethrows that exception and no items are returned.
            Task.WhenAll(Tasks).GetAwaiter().GetResult();

            if (Employees is not null)
            {
                foreach (Employee LocalEmployee in Employees)
                {
                    // Value layout is type|translated label|key|IncludeAccountName|language
                    // id|full name. SearchAllDataTable relies on index 0 being the type and index
                    // 2 being the login or id.
                    ListOfItems.Add(AutoCompleteExtender.CreateAutoCompleteItem(LocalEmployee.Fullname, $"teacher|{Global_asax.GetTranslationText("employee")}|{LocalEmployee.Username}|{IncludeAccountName}|{(int)Global_asax.LanguageID}|{LocalEmployee.Fullname}"));
                }
            }

            if (Students is not null)
            {
                // The label is looked up once here rather than once per student.
                var TranslationText = Global_asax.GetTranslationText("student");
                foreach (var LocalStudent in Students)
                {
                    ListOfItems.Add(AutoCompleteExtender.CreateAutoCompleteItem(LocalStudent.Fullname, $"student|{TranslationText}|{LocalStudent.Username}|{IncludeAccountName}|{(int)Global_asax.LanguageID}|{LocalStudent.Fullname}"));
                }
            }

            if (Activities is not null)
            {
                foreach (var LocalActivity in Activities)
                {
                    ListOfItems.Add(AutoCompleteExtender.CreateAutoCompleteItem(LocalActivity.Fullname, $"course|{Global_asax.GetTranslationText("courses")}|{LocalActivity.Activity}|{IncludeAccountName}|{(int)Global_asax.LanguageID}|{LocalActivity.Fullname}"));
                }
            }

            if (GuestUsers is not null)
            {
                foreach (Searches.GuestUser LocalGuestUser in GuestUsers)
                {
                    // Guest and multiple-user values end after the language id and carry no
                    // trailing name.
                    ListOfItems.Add(AutoCompleteExtender.CreateAutoCompleteItem(LocalGuestUser.Fullname, $"guest|{Global_asax.GetTranslationText("guest")}|{LocalGuestUser.Username}|{IncludeAccountName}|{(int)Global_asax.LanguageID}"));
                }
            }

            if (MultipleUsers is not null)
            {
                foreach (MultipleUser LocalMultipleUser in MultipleUsers)
                {
                    ListOfItems.Add(AutoCompleteExtender.CreateAutoCompleteItem(LocalMultipleUser.Username, $"mass|{Global_asax.GetTranslationText("multiple_user")}|{LocalMultipleUser.Username}|{IncludeAccountName}|{(int)Global_asax.LanguageID}"));
                }
            }

            if (MultipleUsersGroups is not null)
            {
                foreach (ActivityType LocalActivity in MultipleUsersGroups)
                {
                    ListOfItems.Add(AutoCompleteExtender.CreateAutoCompleteItem(LocalActivity.Fullname, $"course|{Global_asax.GetTranslationText("courses")}|{LocalActivity.Activity}|{IncludeAccountName}|{(int)Global_asax.LanguageID}|{LocalActivity.Fullname}"));
                }
            }

            if (SickEmployeeDepartments is not null)
            {
                foreach (SickEmployeeDepartment LocalSickEmployeeDepartment in SickEmployeeDepartments)
                {
                    // For departments, position 2 of the value holds the department id rather than
                    // a username.
                    ListOfItems.Add(AutoCompleteExtender.CreateAutoCompleteItem(LocalSickEmployeeDepartment.Description, $"man_depart|{Global_asax.GetTranslationText("departments")}|{LocalSickEmployeeDepartment.DepartmentID}|{IncludeAccountName}|{(int)Global_asax.LanguageID}|{LocalSickEmployeeDepartment.Description}"));
                }
            }

            if (SickEmployeeBosses is not null)
            {
                foreach (var LocalSickEmployeeDepartment in SickEmployeeBosses)
                {
                    ListOfItems.Add(AutoCompleteExtender.CreateAutoCompleteItem(LocalSickEmployeeDepartment.Fullname, $"boss|{Global_asax.GetTranslationText("managers")}|{LocalSickEmployeeDepartment.Username}|{IncludeAccountName}|{(int)Global_asax.LanguageID}|{LocalSickEmployeeDepartment.Fullname}"));
                }
            }

            if (ListOfItems.Count == 0)
            {
                // The placeholder has text "null" and value "null\r\n", so the client still
                // receives one entry. Callers that pass false get an empty array instead.
                if (returnNothingFound)
                    ListOfItems.Add(AutoCompleteExtender.CreateAutoCompleteItem("null", "null\r\n"));
            }

            return ListOfItems.Take(300).ToArray();
        }

        /// <summary>
        /// Builds a single-table DataSet from the same search. A null result from SearchAllLocal is
        /// treated as no rows.
        /// </summary>
        public DataSet SearchAllDataTable(UserVariables UserVariablesObject, string prefixText, string contextKey, string TypeOfUser, bool precise, string SearchType)
        {
            DataTable ResultDataTable = Global_asax.DefineSearchDataTable(TypeOfUser);

            var Result = SearchAllLocal(UserVariablesObject, prefixText, contextKey, returnNothingFound: false, precise :precise);
            foreach (var item in Result ?? Array.Empty<string>())
            {
                // Each item is read back as JSON into the First/Second pair. First is the display
                // text and Second is the pipe-separated value built above.
                SearchAllObject Singleitem = System.Text.Json.JsonSerializer.Deserialize<FenvoRo.Search.SearchAllObject>(item);

                try
                {
    	            // For example, "teacher|label|abc|False|1|Name" gives LOGIN "abc" and TYPE
    	            // "E". A type that matches no case below leaves TYPE unassigned.
    	            var VarArray = Singleitem.Second.Split(new char[]{'|'});
                    var Row = ResultDataTable.NewRow();
                    Row["LOGIN"] = VarArray[2];
                    Row["DISPLAYNAME"] = Singleitem.First;
                    switch (VarArray[0].ToLower()) //USerType
                    {
                        case "activity":
                        case "course":
                            { Row["TYPE"] = "A"; break; }
                        case "employee":
                        case "teacher":
                            { Row["TYPE"] = "E"; break; }
                        case "student":
                            { Row["TYPE"] = "S"; break; }
                        case "guest":
                            { Row["TYPE"] = "G"; break; }
                        case "mass":
                            { Row["TYPE"] = "M"; break; }
                        case "man_depart":
                            { Row["TYPE"] = "U"; break; }
                        case "boss":
                            { Row["TYPE"] = "B"; break; }
                        case "depart":
                            { Row["TYPE"] = "D"; break; }
                        case "room":
                            { Row["TYPE"] = "R"; break; }
                    }
                    ResultDataTable.Rows.Add(Row);
                }
                catch (Exception ex)
                {
                    // Logs the item and all request inputs, then rethrows, so one unreadable item
                    // ends the whole call.
                    Global_asax.objEventLog.WriteEntry($"({System.Web.HttpContext.Current.Request.Url.AbsolutePath})({Global_asax.userManagement.GetActualAsyncMethodName()})\nItem = {Singleitem}\nPrefixText = {prefixText}\nContextKey = {contextKey}\nTypeOfUser = {TypeOfUser}\nPrecise = {precise}\nSearchType = {SearchType}\n\n{string.Join("\r\n", ex)}\n", System.Diagnostics.EventLogEntryType.Error);
                    throw;
                }
            }
            DataSet ResultDataSet = new DataSet();
            ResultDataSet.Tables.Add(ResultDataTable);
            return ResultDataSet;
        }
    }
}
